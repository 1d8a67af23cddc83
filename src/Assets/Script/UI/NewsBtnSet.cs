/*
 * Fills one news button from a server record with text, a date range, an atlas picture and a "new"
 * marker, and keeps its URL for ShowMessage to pass to the news control.
 */
using UnityEngine;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;


public class NewsBtnSet : MonoBehaviour 
{
	public UISprite m_Picture;
	public UILabel m_Date;
	public UILabel m_Content;
    public GameObject m_NewIcon;
    public NewsControl m_NewsControl;
	string m_Url = string.Empty;
	
	public void SetData(M2C_DB_GOVERNMENT_DATA data)
    {
        m_Url = data.pUrl;
        m_Content.text = data.content;
        // Both times are read as DateTime ticks.
        System.DateTime tStart = new System.DateTime(data.lStartTime);
        System.DateTime tEnd = new System.DateTime(data.lEndTime);
        // String entry 501 is formatted with start month, start day, end month and end day, each
        // padded to two digits (for example, March 5 becomes "03" and "05").
        m_Date.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(501).pString, tStart.Month.ToString("00"), tStart.Day.ToString("00"), tEnd.Month.ToString("00"), tEnd.Day.ToString("00"));
        m_Picture.atlas = GData.dataLoadManager.LoadObject("Data/government/government").GetComponent<UIAtlas>();
        // Falls back to sprite "1" when the atlas has no sprite named after uPic.
        if(m_Picture.atlas.GetSprite(data.uPic.ToString())!=null)
            m_Picture.spriteName = data.uPic.ToString();
        else
            m_Picture.spriteName = "1";
        // The marker shows only when the record id exceeds the player's m_lgovernment value.
        if (data.id>GData.PlayerParams.m_lgovernment)
        {
            m_NewIcon.SetActive(true);
        }else{
            m_NewIcon.SetActive(false);
        }
    }
    void ShowMessage()
    {
        // Does nothing until SetData has stored a non-empty URL.
        if(m_NewsControl!=null && m_Url!=string.Empty)
            m_NewsControl.NewsTouch(m_Url);
    }
}
