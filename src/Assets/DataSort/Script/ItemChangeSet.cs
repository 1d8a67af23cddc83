/*
 * Button that shows an item's name through a stored format string and, when clicked, hands that
 * item's data to an assigned callback.
 */
using UnityEngine;
using TELRELIN.Data;
using FY.GameData;

public class ItemChangeSet : MonoBehaviour
{
	public UILabel m_BtnTitle;
	
	public delegate void Click(_ITEMDATA_ ItemData);
	public Click m_ClickFun;
	
	_ITEMDATA_ m_ItemData;
	
	public void SetData(uint ItemID)
	{
		m_ItemData = _GAMEDATA_<uint, _ITEMDATA_>.GetData(ItemID);
		
		if(m_ItemData == null || m_ItemData.Valid == false)
			return;
		
		m_BtnTitle.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2527).pString, m_ItemData.pName);
	}
	
	void OnClick()
	{
		// Skipped until SetData has stored an item and a callback exists.
		if(m_ClickFun != null && m_ItemData != null)
		{
			m_ClickFun(m_ItemData);
		}
	}
}
