/*
 * Instantiates a UI prefab loaded from Resources at folder path plus name; each T gets its own
 * static Self.
 */
using UnityEngine;

public class UIBase<T> : MonoBehaviour
	{
	
	// self獨立於各UI，以便在Inspector上看不到，間接讓別人不會有影響
	protected static T m_Self;
	public static T Self
	{
		get { return m_Self; }
	}
	
	protected static GameObject Create(Transform parentTransForm, string pFolderPath, string pUIName)
	{
		GameObject pUIObj = Instantiate(Resources.Load<GameObject>(string.Format("{0}{1}", pFolderPath, pUIName))) as GameObject;

		// Only with a parent is the new object attached at local origin and deactivated; without
		// one it is returned active where created.
		if(pUIObj != null && parentTransForm != null)
		{
			pUIObj.transform.parent        = parentTransForm;
			pUIObj.transform.localPosition = Vector3.zero;
			pUIObj.SetActive(false);
		}

		return pUIObj;
	}

}
