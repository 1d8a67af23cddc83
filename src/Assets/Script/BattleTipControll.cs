/*
 * Writes a map name and point name into two labels that must be assigned before SetName.
 */
using UnityEngine;

public class BattleTipControll : MonoBehaviour {

	public UILabel m_MapName;
	public UILabel m_PointName;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void SetName(string MapName,string PointName)
	{
		m_MapName.text = MapName;
		m_PointName.text = PointName;
	}
}
