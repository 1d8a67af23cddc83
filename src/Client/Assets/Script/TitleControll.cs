/*
 * Lists every connection-table server as a ServerSet row in the grid, each row holding this
 * controller, and keeps the chosen connection in the static m_ConnectionData. Taps reach TitleTask
 * only when a connection is set. TitleClick also waits for the agreement window, which stays open
 * until AgreeOK stores Agree=1 in PlayerPrefs. ContinueCodeOK also needs both code fields filled.
 */
using UnityEngine;
using TELRELIN.GameData;
using Oblefen.Tasks;

/// <summary>
/// タイトル画面 (サーバー選択・同意書・引き継ぎコード)
/// </summary>
public class TitleControll : MonoBehaviour
{
    public static _CONNECTION_ m_ConnectionData = null;

    [HideInInspector]
    public TitleTask m_TitleTask;

    public UILabel m_ServerNow;         // 選択中のサーバー名
    public GameObject m_ServerMenu;     // サーバー一覧
    public UIGrid m_ServerGrid;
    public GameObject m_AgreeWnd;       // 同意書 (AgreeControl)
    public GameObject m_ContinueCodeWnd;
    public UIInput m_ContinueID;
    public UIInput m_ContinuePassword;

    void Start()
    {
        int select = PlayerPrefs.GetInt("SelectServer", -1);
        for (int i = 0; i < _GAMEDATA_<uint, _CONNECTION_>.GetMaxCount(); i++)
        {
            _CONNECTION_ data = _GAMEDATA_<uint, _CONNECTION_>.GetByIndex(i);
            ServerSet set = NGUITools.AddChild(m_ServerGrid.gameObject, Resources.Load("THSGUIEx/TitleWnd/ServerSet") as GameObject).GetComponent<ServerSet>();
            set.name = string.Format("Server{0:D2}", i);
            set.m_ServerName.text = data.pName;
            set.m_ConnectionData = data;
            set.m_TitleControll = this;
            // The first row fills an empty choice, and a row whose id equals the saved
            // SelectServer then overrides it: with ids 1..3 and 2 saved, the label ends on server
            // 2; with nothing saved (-1), the first row stays.
            if (m_ConnectionData == null || data.id == select)
            {
                m_ConnectionData = data;
                m_ServerNow.text = data.pName;
            }
        }
        m_ServerGrid.Reposition();
        m_ServerMenu.SetActive(false);
        m_ContinueCodeWnd.SetActive(false);
        m_AgreeWnd.SetActive(PlayerPrefs.GetInt("Agree", 0) == 0);
    }

    public void OpenServerMenu()
    {
        m_ServerMenu.SetActive(!m_ServerMenu.activeSelf);
    }

    void TitleClick()
    {
        if (m_ConnectionData == null || m_AgreeWnd.activeSelf)
            return;
        m_TitleTask.TitleClick();
    }

    void AgreeOK()
    {
        PlayerPrefs.SetInt("Agree", 1);
        PlayerPrefs.Save();
        m_AgreeWnd.SetActive(false);
    }

    void OpenContinueCode()
    {
        m_ContinueCodeWnd.SetActive(true);
    }

    void ContinueCodeCancel()
    {
        m_ContinueCodeWnd.SetActive(false);
    }

    void ContinueCodeOK()
    {
        // With no server or an empty field, the window stays open and nothing is sent.
        if (m_ConnectionData == null || m_ContinueID.text == string.Empty || m_ContinuePassword.text == string.Empty)
            return;
        m_ContinueCodeWnd.SetActive(false);
        m_TitleTask.SendContinueCode(m_ContinueID.text, m_ContinuePassword.text);
    }
}
