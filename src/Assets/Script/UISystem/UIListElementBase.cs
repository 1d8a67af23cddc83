/*
 * Holds per-T static accessors for an element list and the current selection, plus a helper that
 * instantiates an element prefab from Resources by folder and name, with no parenting or
 * positioning.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIListElementBase<T> : MonoBehaviour
	{
	
	////////////////////////////////////////////////////////////////////
	///
	///
	///
	///	UIListElementBase 行為列
	///
	///
	///
	////////////////////////////////////////////////////////////////////
	
	protected static List<T> m_SelfList;
	public static List<T> SelfList
	{
		get { return m_SelfList; }
	}
	
	protected static T m_CurrentSelect;
	public static T CurrentSelect
	{
		get { return m_CurrentSelect; }
	}
	
	/// <summary>
	/// 單純Clone Element
	/// </summary>
	
	protected static GameObject ElementCreate(string pFolderName, string pUIName)
	{
		GameObject pUIObj = Instantiate(Resources.Load(pFolderName + pUIName)) as GameObject;
		
		return pUIObj;
	}
}
