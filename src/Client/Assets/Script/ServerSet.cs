/*
 * Server list entry: on selection it copies its name and connection data into the title screen,
 * remembers the server id, then calls OpenServerMenu.
 */
using UnityEngine;
using FY.GameData;

public class ServerSet : MonoBehaviour
{
    public UILabel m_ServerName;
    public TitleControll m_TitleControll;
    public TELRELIN.GameData._CONNECTION_ m_ConnectionData;

    //選擇伺服器
	void ServerSelect()
    {
        if(m_TitleControll != null)
        {
            m_TitleControll.m_ServerNow.text = m_ServerName.text;
            TitleControll.m_ConnectionData = m_ConnectionData;
            // Stores the chosen server id under "SelectServer".
            PlayerPrefs.SetInt("SelectServer", (int)m_ConnectionData.id);
            m_TitleControll.OpenServerMenu();
        }
    }
}
