/*
 * Runs a window where the player enters a card number and is shown the rewards it grants. Open
 * resets the scene to MAIN, records the panels' resting positions, fills the input with string 721
 * and slides the panels in. OnInputVItemNo either shows a prompt when the input is unchanged or
 * posts C2M_GetVItemForCardNo. GetVItemResponse builds a reward summary, adds a hero book for a
 * newly granted hero, and collects the vestige ids that hero opens. GetItemClose then shows those
 * ids through m_OpenPointControl. m_NowScene gates navigation, and Leave and LeaveEffect slide the
 * panels out and hand off to the next window under a lock.
 */
using UnityEngine;
using System;
using System.Collections;
using FY.GameData;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class VItemControll : MonoBehaviour {
    /// <summary>
    /// TIP blocks both ChangeScene and TouchBack, while MSG blocks only TouchBack.
    /// </summary>
    public enum Scene {
        MAIN,
        MSG,
        TIP,
    }

    public GameObject m_Title;
    public GameObject m_Menu;
    public UIInput m_Input;

    [HideInInspector]
    public SetWndControll m_SetWndControll;
    /// <summary>
    /// m_GetItem shows the reward summary text, and m_OpenPointControl shows the vestige ids
    /// gathered in m_ShowNewBooks.
    /// </summary>
    public OpenPointControl m_OpenPointControl;
    public OpenPointControl m_GetItem;

    private Vector3 m_IDSearchTitleStartPos;
    private Vector3 m_IDSearchMenuStartPos;
    public float m_MoveTimeDelta = 0.05f;
    public float m_MoveSpeed = 0.1f;

    private bool m_MenuLock;
    public Scene m_NowScene = Scene.MAIN;

    /// <summary>
    /// Refilled by each response without duplicates and read by GetItemClose.
    /// </summary>
    List<uint> m_ShowNewBooks = new List<uint> ();

    public void ChangeScene(string NextWnd) {
        switch (m_NowScene) {
            case Scene.MAIN: Leave(NextWnd); break;
            case Scene.MSG: Leave(NextWnd); break;
            case Scene.TIP: break;
        }
    }

    public void TouchBack() {
        switch (m_NowScene) {
            case Scene.MAIN: Back(); break;
            case Scene.MSG: break;
            case Scene.TIP: break;
        }
    }

    /// <summary>
    /// Records the current positions as the resting ones, so it must run while the panels are at
    /// rest. Resume restores them after a completed leave, which keeps a later Open correct.
    /// </summary>
    void Init() {
        m_IDSearchTitleStartPos = m_Title.transform.position;
        m_IDSearchMenuStartPos = m_Menu.transform.position;

        m_Title.transform.position += new Vector3(-750, 0, 0);
        m_Menu.transform.position += new Vector3(750, 0, 0);

        m_Title.SetActive(true);
        m_Menu.SetActive(true);
    }

    void Resume() {
        m_Title.SetActive(false);
        m_Menu.SetActive(false);

        m_Title.transform.position = m_IDSearchTitleStartPos;
        m_Menu.transform.position = m_IDSearchMenuStartPos;
    }

    public void Open() {
        m_NowScene = Scene.MAIN;
        Init();

        // Text and default text are set to the same string, so input the player has not changed
        // still equals defaultText, which OnInputVItemNo treats as no entry.
        m_Input.defaultText = _GAMEDATA_<uint, _STRINGDATA_>.GetData(721u).pString;
        m_Input.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(721u).pString;

        StartCoroutine(OpenEffect());
    }

    void Leave(string NextWnd) {
        if (m_MenuLock) return;
        m_MenuLock = true;

        StartCoroutine(LeaveEffect(NextWnd));
    }

    void Back() {
        Leave("Back");
    }

	void OnInputVItemNo() {
		if (m_Input.text == m_Input.defaultText) {
			// TIP stays in place while the prompt is up. Both prompt callbacks are IsOK, which
			// returns the window to MAIN.
			m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011u).pString, 
                _GAMEDATA_<uint, _STRINGDATA_>.GetData(722u).pString, IsOK, IsOK);
            return;
        }

		// The input text is sent unchanged as the card number. GetVItemResponse takes the matching
		// M2C_GetVItemForCardNo reply.
		NetworkTask.PostPacket(new C2M_GetVItemForCardNo() {
			pCardno = m_Input.text,
		});
    }

    /// <summary>
    /// Resets the scene and clears the menu lock. It returns true to the ask window.
    /// </summary>
    bool IsOK() {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    public void GetVItemResponse(M2C_GetVItemForCardNo Protocol) {
		MainScreenControll.g_Instance.LoadingView (false);

		// Each positive amount appends one line formatted from string ids 191 to 195, with a
		// newline only when text already exists. For example, Reputation 0, Money 100 and Point 5
		// give "<192 line>\n<193 line>".
		string pString = string.Empty;
        if (Protocol.Reputation > 0) {
            pString = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(191u).pString, Protocol.Reputation);
        }

		if (Protocol.Money > 0) {
			if (pString == string.Empty) {
				pString += string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (192u).pString, Protocol.Money);
			} else {
				pString += "\n" + string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (192u).pString, Protocol.Money);
			}
		}

		if (Protocol.Point > 0) {
			if (pString == string.Empty) {
				pString += string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (193u).pString, Protocol.Point);
			} else {
				pString += "\n" + string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (193u).pString, Protocol.Point);
			}
		}

		if (Protocol.AP > 0) {
			if (pString == string.Empty) {
				pString += string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (194u).pString, Protocol.AP);
			} else {
				pString += "\n" + string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (194u).pString, Protocol.AP);
			}
		}

		if (Protocol.EXP > 0) {
			if (pString == string.Empty) {
				pString += string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (195u).pString, Protocol.EXP);
			} else {
				pString += "\n" + string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (195u).pString, Protocol.EXP);
			}
		}

		// Only the first item's name is shown, however many items arrive. Items and the hero share
		// format string 196.
		if (Protocol.Items.Length > 0) {
			if (pString == string.Empty) {
				pString += string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (196u).pString, Protocol.Items [0].ItemData.pName);
			} else {
				pString += "\n" + string.Format (_GAMEDATA_<uint, _STRINGDATA_>.GetData (196u).pString, Protocol.Items [0].ItemData.pName);
			}
		}

        // Cleared before the hero check so that ids from an earlier response do not carry over.
        m_ShowNewBooks.Clear();
        if (Protocol.Hero.HeroData != null) {
            if (pString == string.Empty) {
                pString += string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196u).pString, Protocol.Hero.HeroData.pName);
            }
            else {
                pString += "\n" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(196u).pString, Protocol.Hero.HeroData.pName);
            }

            // Only a hero not already in m_HeroBookList gets a book entry and triggers the scan. A
            // vestige is collected when its uOpenHero array contains the hero id.
            if (!GData.PlayerParams.m_HeroBookList.ContainsKey(Protocol.Hero.heroID)) {
                GData.PlayerParams.m_HeroBookList.Add(Protocol.Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Protocol.Hero.heroID));

                List<_VESTIGESDATA_> pVestige = GData.PlayerParams.GetBook();
                foreach (_VESTIGESDATA_ vestige in pVestige) {
                    if (Array.Exists(vestige.uOpenHero, x => { return x == Protocol.Hero.heroID; }) &&
                        !m_ShowNewBooks.Contains(vestige.id)) {
                        m_ShowNewBooks.Add(vestige.id);
                    }
                }
            }
        }

        // The summary panel opens even when pString is still empty.
        m_GetItem.gameObject.SetActive(true);
        m_GetItem.SetString(pString);
    }

    /// <summary>
    /// Hides the summary. If the last response opened any vestiges, it shows their ids.
    /// </summary>
    void GetItemClose() {
        m_GetItem.gameObject.SetActive(false);

        if (m_ShowNewBooks.Count > 0) {
            m_OpenPointControl.gameObject.SetActive(true);
            m_OpenPointControl.SetData(m_ShowNewBooks.ToArray());
        }
    }

    /// <summary>
    /// Hides the vestige panel without changing m_ShowNewBooks, which the next response clears.
    /// </summary>
    void OpenPointClose() {
        m_OpenPointControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Slides the panels from the offset positions to rest over m_MoveSpeed seconds, then snaps
    /// them exactly to rest.
    /// </summary>
    IEnumerator OpenEffect() {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

            m_Title.transform.position = Vector3.Lerp(m_IDSearchTitleStartPos + TitleMoveDis, m_IDSearchTitleStartPos, fFactor);
            m_Menu.transform.position = Vector3.Lerp(m_IDSearchMenuStartPos + MenuMoveDis, m_IDSearchMenuStartPos, fFactor);

            yield return new WaitForEndOfFrame();
        }

        m_Title.transform.position = m_IDSearchTitleStartPos;
        m_Menu.transform.position = m_IDSearchMenuStartPos;
    }

    /// <summary>
    /// The reverse of OpenEffect. Resume then hides the panels and puts them back at rest, so a
    /// later Open can record correct positions.
    /// </summary>
    IEnumerator LeaveEffect(string NextWnd) {
        Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
        Vector3 MenuMoveDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_MoveSpeed) {
            float fFactor = (Time.time - fStartTime) / m_MoveSpeed;

            m_Title.transform.position = Vector3.Lerp(m_IDSearchTitleStartPos, m_IDSearchTitleStartPos + TitleMoveDis, fFactor);
            m_Menu.transform.position = Vector3.Lerp(m_IDSearchMenuStartPos, m_IDSearchMenuStartPos + MenuMoveDis, fFactor);

            yield return new WaitForEndOfFrame();
        }

        m_Title.transform.position = m_IDSearchTitleStartPos + TitleMoveDis;
        m_Menu.transform.position = m_IDSearchMenuStartPos + MenuMoveDis;

        Resume();

        // The lock is released before navigating. "Back" reopens the settings window and destroys
        // this object. Any other name is loaded by the main screen controller, and the
        // SetWndControll GameObject is destroyed.
        m_MenuLock = false;
        switch (NextWnd) {
            case "Back":
                m_SetWndControll.Open();
                Destroy(gameObject);
                break;
            default:
                m_SetWndControll.m_MainScreenControll.LoadNextWnd(NextWnd);
                Destroy(m_SetWndControll.gameObject);
                break;
        }
    }
}
