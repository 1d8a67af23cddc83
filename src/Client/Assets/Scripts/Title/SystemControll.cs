/*
 * Slides a title panel and a menu panel on and off screen and keeps a set of on/off toggle buttons
 * in step with PlayerPrefs. Awake records the panels' resting positions, pushes them 750 units off
 * to the sides, and restores each toggle pair from a saved int keyed by the setting name. Open
 * slides the panels in. Leave and Back slide them out under a lock, then either reopen the
 * SetWndControll window or ask the main screen controller to load another window. OnSystemOn and
 * OnSystemOff find the tapped sprite's index, save 1 or 0 under its GameObject name, and swap the
 * two sprites so only the opposite button accepts taps.
 */
using UnityEngine;
using System.Collections;
using FY.GameData;

public class SystemControll : MonoBehaviour {
    /// <summary>
    /// On and off sprites are paired by index. Awake gives both sprites of a pair the setting key
    /// as their name, so the toggle handlers can use go.name as the PlayerPrefs key.
    /// </summary>
    public UISprite[] m_SystemOn = new UISprite[6];
    public UISprite[] m_SystemOff = new UISprite[6];

    public GameObject m_Title;
    public GameObject m_Menu;

    [HideInInspector]
    public SetWndControll m_SetWndControll;

    /// <summary>
    /// These are the on-screen resting positions. The slide coroutines interpolate between them and
    /// the same point shifted 750 units on x.
    /// </summary>
    private Vector3 m_IDSearchTitleStartPos;
    private Vector3 m_IDSearchMenuStartPos;
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// This acts as the slide duration in seconds. The Lerp factor is elapsed / m_MoveSpeed, so
    /// 0.05 s into a 0.1 s slide the factor is 0.5 and the panels are halfway.
    /// </summary>
    public float m_MoveSpeed = 0.1f;

    /// <summary>
    /// Leave sets this and LeaveEffect clears it, so taps made during a slide-out are ignored.
    /// </summary>
    private bool m_MenuLock;

    /// <summary>
    /// Positions are captured before the offset is applied, so the stored values are the on-screen
    /// ones. The title then moves 750 left and the menu 750 right, ready for OpenEffect to slide
    /// them in.
    /// </summary>
    void Awake() {
        m_IDSearchTitleStartPos = m_Title.transform.position;
        m_IDSearchMenuStartPos = m_Menu.transform.position;

        m_Title.transform.position += new Vector3(-750, 0, 0);
        m_Menu.transform.position += new Vector3(750, 0, 0);

		m_Title.SetActive (true);
		m_Menu.SetActive (true);

			string key;
			string colliderName = "SystemMusic";
			m_SystemOff[0].name = colliderName;
			m_SystemOn[0].name = colliderName;
			key = colliderName;
			// The default of 1 treats a missing key as on. When on, the On sprite gets "0063" with
			// its collider off and the Off sprite gets "0064" with its collider on, so only the
			// button that would change the state can be tapped.
			bool bOn = PlayerPrefs.GetInt (key, 1) != 0;
			m_SystemOn [0].spriteName = bOn ? "0063" : "0064";
			m_SystemOff [0].spriteName = bOn ? "0064" : "0063";
			m_SystemOn [0].collider.enabled = !bOn;
			m_SystemOff [0].collider.enabled = bOn;

		// This repeats the same restore step for the next setting key and sprite index.
		colliderName = "SystemSound";
		m_SystemOff[1].name = colliderName;
		m_SystemOn[1].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [1].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [1].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [1].collider.enabled = !bOn;
		m_SystemOff [1].collider.enabled = bOn;

		colliderName = "SystemElement";
		m_SystemOff[2].name = colliderName;
		m_SystemOn[2].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [2].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [2].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [2].collider.enabled = !bOn;
		m_SystemOff [2].collider.enabled = bOn;

		colliderName = "SystemType";
		m_SystemOff[3].name = colliderName;
		m_SystemOn[3].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [3].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [3].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [3].collider.enabled = !bOn;
		m_SystemOff [3].collider.enabled = bOn;

		colliderName = "SystemEffect";
		m_SystemOff[4].name = colliderName;
		m_SystemOn[4].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [4].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [4].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [4].collider.enabled = !bOn;
		m_SystemOff [4].collider.enabled = bOn;

		colliderName = "SystemCast";
		m_SystemOff[5].name = colliderName;
		m_SystemOn[5].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [5].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [5].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [5].collider.enabled = !bOn;
		m_SystemOff [5].collider.enabled = bOn;

		colliderName = "SystemPuzzle";
		m_SystemOff[6].name = colliderName;
		m_SystemOn[6].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [6].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [6].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [6].collider.enabled = !bOn;
		m_SystemOff [6].collider.enabled = bOn;

		colliderName = "SystemBattleTip";
		m_SystemOff[7].name = colliderName;
		m_SystemOn[7].name = colliderName;
		key = colliderName;
		bOn = PlayerPrefs.GetInt (key, 1) != 0;
		m_SystemOn [7].spriteName = bOn ? "0063" : "0064";
		m_SystemOff [7].spriteName = bOn ? "0064" : "0063";
		m_SystemOn [7].collider.enabled = !bOn;
		m_SystemOff [7].collider.enabled = bOn;
    }
    
    /// <summary>
    /// This is the public entry point for moving to a named window. It goes through Leave, so it is
    /// ignored while a slide-out is running.
    /// </summary>
    public void ChangeScene(string NextWnd) {
        Leave(NextWnd);
    }

    public void TouchBack() {
        Back();
    }

    /// <summary>
    /// Runs after a slide-out. It hides both panels and puts them back at their resting positions.
    /// </summary>
    void Resume() {
        m_Title.SetActive(false);
        m_Menu.SetActive(false);

        m_Title.transform.position = m_IDSearchTitleStartPos;
        m_Menu.transform.position = m_IDSearchMenuStartPos;
    }

    /// <summary>
    /// The panels must already be offset, which Awake does, for the slide-in to start off screen.
    /// </summary>
    public void Open() {
        StartCoroutine(OpenEffect());
    }

    void Leave(string NextWnd) {
        if (m_MenuLock) return;
        m_MenuLock = true;

        StartCoroutine(LeaveEffect(NextWnd));
    }

    void Back() {
        // "Back" is a reserved value that LeaveEffect handles itself, so a window with that name
        // could not be loaded through Leave.
        Leave("Back");
    }

    /// <summary>
    /// The loop runs while elapsed time is under m_MoveSpeed, and the final assignment snaps the
    /// panels exactly to rest. If m_MoveSpeed is 0, the loop never runs and the panels snap at
    /// once.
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
    /// This is the reverse of OpenEffect. It interpolates from rest to the offset positions over
    /// m_MoveSpeed seconds.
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

        // Resume runs before navigation, so the panels end up hidden at their resting positions
        // and not offset.
        Resume();

        // The lock is released before the switch. "Back" reopens the settings window and destroys
        // this object. Any other name is passed to LoadNextWnd, and the SetWndControll GameObject
        // is destroyed.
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

	/// <summary>
	/// Searches m_SystemOn linearly for the tapped object. A GameObject that is not one of the On
	/// sprites leaves idx at Length and the call does nothing.
	/// </summary>
	void OnSystemOn(GameObject go) {
		int idx = 0;
		for (; idx < m_SystemOn.Length; idx++) {
			if (m_SystemOn[idx].gameObject == go) break;
		}

		if (idx >= m_SystemOn.Length) return;

		// go.name is the setting key that Awake assigned, so this writes the same key that Awake
		// reads.
		PlayerPrefs.SetInt (go.name, 1);

		// The On sprite stops accepting taps and the Off sprite becomes tappable, matching the
		// state that was just saved.
		m_SystemOn [idx].collider.enabled = false;
		m_SystemOn [idx].spriteName = "0063";
		m_SystemOff [idx].collider.enabled = true;
		m_SystemOff [idx].spriteName = "0064";
	}

	/// <summary>
	/// Mirrors OnSystemOn. It matches against m_SystemOff, saves 0, and makes only the On sprite
	/// tappable.
	/// </summary>
	void OnSystemOff(GameObject go) {
		int idx = 0;
		for (; idx < m_SystemOff.Length; idx++) {
			if (m_SystemOff[idx].gameObject == go) break;
		}

		if (idx >= m_SystemOff.Length) return;

		PlayerPrefs.SetInt (go.name, 0);

		m_SystemOff [idx].collider.enabled = false;
		m_SystemOff [idx].spriteName = "0063";
		m_SystemOn [idx].collider.enabled = true;
		m_SystemOn [idx].spriteName = "0064";
	}

	/// <summary>
	/// Forwards to the main screen controller singleton's OnMusic.
	/// </summary>
	void OnSystemMusic() {
		MainScreenControll.g_Instance.OnMusic ();
	}
}
