/*
 * A component whose constructor, Start and Update have empty bodies, so it adds no behaviour.
 */
using UnityEngine;

using FY;
using FY.GameData;

using Oblefen;

public class ListControll : MonoBehaviour {

	public ListControll()
	{

	}

	void Start () 
	{

	}

	void Update()
	{

	}
}
