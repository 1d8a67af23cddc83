/*
 * Runs a Unity UI panel that shows the player's continue ID, checks a typed password and posts its
 * MD5 hash to the server to produce a continue code. Open shifts the title and menu off screen and
 * OpenEffect slides them back in. Leave runs LeaveEffect, which slides them out and then either
 * reopens the settings window or loads a named window. m_MenuLock stops repeated actions while a
 * request, dialog or slide is in progress, and m_NowScene makes ChangeScene and TouchBack do
 * nothing while a dialog is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using TELRELIN;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using GameData = TELRELIN.GameData;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

public class ContinueCodeControl : MonoBehaviour
{
    /// <summary>
    /// MAIN means the panel accepts navigation. TIP means a dialog is showing, so ChangeScene and
    /// TouchBack are ignored until IsCancel sets MAIN again.
    /// </summary>
    public enum Scene
    {
        MAIN,
        TIP,
    }

    public GameObject m_ContinueCodeTitle;
    public GameObject m_ContinueCodeMenu;
    public UIInput m_Password;
    public UILabel m_ContinueID;

    /// <summary>
    /// Init records the resting positions, both effects use them as slide targets, and Resume
    /// restores them.
    /// </summary>
    private Vector3 m_ContinueCodeTitleStartPos;
    private Vector3 m_ContinueCodeMenuStartPos;
    public float m_MoveTimeDelta = 0.05f;
    /// <summary>
    /// Used as the slide duration in seconds, not as a speed: with 0.1 each slide finishes 0.1 s
    /// after it starts.
    /// </summary>
    public float m_MoveSpeed = 0.1f;

    [HideInInspector]
    public SetWndControll m_SetWndControll;
    /// <summary>
    /// Set by Leave and Produce before any work. It is cleared by IsCancel, OnTimeout or the end of
    /// LeaveEffect.
    /// </summary>
    bool m_MenuLock = false;

    public Scene m_NowScene = Scene.MAIN;

    public void ChangeScene(string NextWnd)
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Leave(NextWnd);
                break;
            case Scene.TIP:
                break;
        }
    }

    public void TouchBack()
    {
        switch (m_NowScene)
        {
            case Scene.MAIN:
                Back();
                break;
            case Scene.TIP:
                break;
        }
    }

    /// <summary>
    /// The positions must be saved before the 750-unit shifts, or OpenEffect would slide toward the
    /// shifted spot.
    /// </summary>
    void Init()
    {
        m_ContinueCodeTitleStartPos = m_ContinueCodeTitle.transform.position;
        m_ContinueCodeMenuStartPos = m_ContinueCodeMenu.transform.position;

        m_ContinueCodeTitle.transform.position += new Vector3(-750, 0, 0);
        m_ContinueCodeMenu.transform.position += new Vector3(750, 0, 0);
        m_ContinueCodeTitle.SetActive(true);
        m_ContinueCodeMenu.SetActive(true);
    }

    /// <summary>
    /// Resetting the positions here means the next Init records the true resting places rather than
    /// off-screen ones.
    /// </summary>
    void Resume()
    {
        m_ContinueCodeTitle.SetActive(false);
        m_ContinueCodeMenu.SetActive(false);
        m_ContinueCodeTitle.transform.position = m_ContinueCodeTitleStartPos;
        m_ContinueCodeMenu.transform.position = m_ContinueCodeMenuStartPos;
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        Init();
        m_ContinueID.text = String.Format(GameData._STRINGDATA_.GetData(738).pString, GData.PlayerParams.AddStringPoint(GData.PlayerParams.m_pInviteId));
        m_Password.defaultText = GameData._STRINGDATA_.GetData(742).pString;
        // The text is set to the same hint string as defaultText, so pressing produce without
        // editing sends that hint through validation.
        m_Password.text = GameData._STRINGDATA_.GetData(742).pString;
        StartCoroutine(OpenEffect());
    }

    void Leave(string NextWnd)
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;
        StartCoroutine(LeaveEffect(NextWnd));
    }

    void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// The lock is taken before validation. Every rejection opens a dialog whose callbacks run
    /// IsCancel, which releases it. A posted request keeps it until the response dialog closes or
    /// OnTimeout runs.
    /// </summary>
    void Produce()
    {
        if (m_MenuLock)
            return;
        m_MenuLock = true;

        // A password of 12 characters is accepted and one of 13 is rejected.
        if (m_Password.text.Length > 12)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(GameData._STRINGDATA_.GetData(1059).pString, GameData._STRINGDATA_.GetData(743).pString, IsCancel, IsCancel);
            return;
        }

        // Counts only ASCII letters and digits, so any other character makes the count fall short.
        // For example, "ab#1" gives 3 matches against a length of 4. An empty string passes, since
        // 0 equals 0.
        if (Regex.Matches(m_Password.text, "[a-zA-Z0-9]").Count != m_Password.text.Length)
        {
            m_NowScene = Scene.TIP;
            CommonAskWnd.CreateCommonAskWnd(GameData._STRINGDATA_.GetData(1011).pString, GameData._STRINGDATA_.GetData(778).pString, IsCancel, IsCancel);
            return;
        }

        foreach (char c in m_Password.text)
        {
            if (!Char.IsNumber(c) && !Char.IsLetter(c))
            {
                m_NowScene = Scene.TIP;
                CommonAskWnd.CreateCommonAskWnd(GameData._STRINGDATA_.GetData(1059).pString, GameData._STRINGDATA_.GetData(743).pString, IsCancel, IsCancel);
                return;
            }
        }

        // Only the MD5 hash of the password bytes is sent, never the plain text.
        NetworkTask.PostPacket(new C2M_ProduceContinueCode
        {
            Password = TELRELIN.Utility.MD5(Encoding.Default.GetBytes(m_Password.text)),
        }, this);
    }

    public void ProduceResponse(long Deadline)
    {
        m_NowScene = Scene.TIP;
        // new DateTime(long) reads Deadline as ticks of 100 ns counted from year 1.
        CommonAskWnd.CreateCommonAskWnd(GameData._STRINGDATA_.GetData(1035).pString, String.Format(GameData._STRINGDATA_.GetData(734).pString, new DateTime(Deadline).ToString("yyyy/MM/dd HH:mm:ss")), IsCancel, IsCancel);
    }

    bool IsCancel()
    {
        m_NowScene = Scene.MAIN;
        m_MenuLock = false;
        return true;
    }

    void OnTimeout()
    {
        m_MenuLock = false;
    }

    IEnumerator OpenEffect()
    {
        Vector3 titleOffset = new Vector3(-750, 0, 0);
        Vector3 menuOffset = new Vector3(750, 0, 0);
        float startTime = Time.time;

        // The loop ends before t reaches 1, so the assignments after it snap to the exact targets.
        // With 0.1 s and a frame at 0.06 s, t is 0.6.
        while (Time.time - startTime < m_MoveSpeed)
        {
            float t = (Time.time - startTime) / m_MoveSpeed;
            m_ContinueCodeTitle.transform.position = Vector3.Lerp(m_ContinueCodeTitleStartPos + titleOffset, m_ContinueCodeTitleStartPos, t);
            m_ContinueCodeMenu.transform.position = Vector3.Lerp(m_ContinueCodeMenuStartPos + menuOffset, m_ContinueCodeMenuStartPos, t);
            yield return new WaitForEndOfFrame();
        }

        m_ContinueCodeTitle.transform.position = m_ContinueCodeTitleStartPos;
        m_ContinueCodeMenu.transform.position = m_ContinueCodeMenuStartPos;
    }

    IEnumerator LeaveEffect(string NextWnd)
    {
        Vector3 titleOffset = new Vector3(-750, 0, 0);
        Vector3 menuOffset = new Vector3(750, 0, 0);
        float startTime = Time.time;

        while (Time.time - startTime < m_MoveSpeed)
        {
            float t = (Time.time - startTime) / m_MoveSpeed;
            m_ContinueCodeTitle.transform.position = Vector3.Lerp(m_ContinueCodeTitleStartPos, m_ContinueCodeTitleStartPos + titleOffset, t);
            m_ContinueCodeMenu.transform.position = Vector3.Lerp(m_ContinueCodeMenuStartPos, m_ContinueCodeMenuStartPos + menuOffset, t);
            yield return new WaitForEndOfFrame();
        }

        m_ContinueCodeTitle.transform.position = m_ContinueCodeTitleStartPos + titleOffset;
        m_ContinueCodeMenu.transform.position = m_ContinueCodeMenuStartPos + menuOffset;
        // The panel is hidden and reset before the next window is chosen. The lock is released so
        // a reopened panel starts unlocked.
        Resume();
        m_MenuLock = false;

        switch (NextWnd)
        {
            // "Back" reopens the settings window and destroys only this panel. Any other name is
            // loaded through the main screen controller, and the settings window object is
            // destroyed.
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

    static Dictionary<string, int> xp;
}
