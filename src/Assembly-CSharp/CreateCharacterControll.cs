/*
 * Runs a three-page character creation screen: page 1 for the name, page 2 for the type and page 3
 * for the servant. Start loads the atlases, records the three carousel slots and works out which
 * servant is highlighted from its z depth and brightness, then opens page 1. The name is checked
 * locally, then CheckNameRepeat connects and sends C2A_NameRepeat, and the A2C_NameRepeat reply
 * either opens page 2 or shows a message. Page 2 rotates the type carousel through OnTypeNext and
 * OnTypeLast, which switch off the main camera while they run so that only one step happens at a
 * time. OnServant swaps the servant highlight, and OnSelectServantOK asks for confirmation before
 * CreateCharacterEnd connects and sends C2A_CreateCharacter.
 */
using System.Collections;
using System.Collections.Generic;
using FY;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.Tasks.Base;
using UnityEngine;
public class CreateCharacterControll : MonoBehaviour
{
    /// <summary>
    /// Root objects of pages 1, 2 and 3; SetPage keeps at most one of them active.
    /// </summary>
    public GameObject m_PageName;
    public GameObject m_PageSelectType;
    public GameObject m_PageSelectServant;
    public UILabel m_CreateName;

    /// <summary>
    /// Index 0..2 of the type in the front carousel slot. It is sent to the server plus one, and it
    /// changes only when a carousel coroutine finishes.
    /// </summary>
    int m_SelectType;
    public UISprite m_TypeIcon;
    public UILabel m_TypeText;
    public UILabel m_TypeComment;
    public Transform m_TypeLeft;
    public Transform m_TypeRight;
    /// <summary>
    /// The carousel slots recorded in Start. Slot k keeps the position and color that sprite k had
    /// at start, so sprite i sits in slot (i - m_SelectType) mod 3.
    /// </summary>
    Vector3[] m_TypeSpritePos = new Vector3[3];
    Color[] m_TypeSpriteColor = new Color[3];
    public UISprite[] m_TypeSprites = new UISprite[3];
    /// <summary>
    /// Element 1 is only shown when type 2 is selected (see SetTypeSD).
    /// </summary>
    public UISpriteAnimation[] m_TypeSD = new UISpriteAnimation[2];

    public UILabel m_ServantText;
    public UILabel m_ServantComment;
    public UISprite[] m_Servant = new UISprite[2];
    public UISprite[] m_ServantBack = new UISprite[2];
    public UISpriteAnimation[] m_ServantSD = new UISpriteAnimation[2];
    /// <summary>
    /// Index 0 or 1 of the highlighted servant; the other one is always (m_SelectServant + 1) % 2.
    /// </summary>
    int m_SelectServant;
    /// <summary>
    /// Two depths taken from the servants' start positions. OnServant moves the selected servant to
    /// the smaller z and the other to the larger z.
    /// </summary>
    float m_CheckServantZ;
    float m_UncheckServantZ;
    /// <summary>
    /// Highlight colors taken from the servants' start colors: the brighter one by grayscale
    /// becomes the checked color.
    /// </summary>
    Color m_CheckServantColor;
    Color m_UnchekServantColor;
    void Start()
    {
        // The atlas paths match those in SetTypeSD, so sprite i and the animation for type i share
        // an atlas.
        m_TypeSprites[0].atlas = GData.dataLoadManager.LoadObject("Data/mon1100/mon1100").GetComponent<UIAtlas>();
        m_TypeSprites[1].atlas = GData.dataLoadManager.LoadObject("Data/mon1101/mon1101").GetComponent<UIAtlas>();
        m_TypeSprites[2].atlas = GData.dataLoadManager.LoadObject("Data/mon1103/mon1103").GetComponent<UIAtlas>();
        m_ServantBack[0].atlas = m_Servant[0].atlas = GData.dataLoadManager.LoadObject("Data/mon1018/mon1018").GetComponent<UIAtlas>();
        m_ServantBack[1].atlas = m_Servant[1].atlas = GData.dataLoadManager.LoadObject("Data/mon1019/mon1019").GetComponent<UIAtlas>();
        // m_SelectType is still its default of 0 at this point, so this sets up the case 0
        // animation.
        SetTypeSD();
        m_SelectType = 0;
        // These slots must be filled before any carousel coroutine runs, because the coroutines
        // only lerp between these three entries.
        for (int i = 0; i < m_TypeSprites.Length; i++)
        {
            m_TypeSpritePos[i] = m_TypeSprites[i].transform.position;
            m_TypeSpriteColor[i] = m_TypeSprites[i].color;
        }
        // If both z values are equal, servant 1's depth is used for both.
        if (m_Servant[0].transform.position.z > m_Servant[1].transform.position.z)
        {
            m_UncheckServantZ = m_Servant[0].transform.position.z;
            m_CheckServantZ = m_Servant[1].transform.position.z;
        }
        else
        {
            m_UncheckServantZ = m_Servant[1].transform.position.z;
            m_CheckServantZ = m_Servant[0].transform.position.z;
        }
        // If the two grayscales are equal, servant 1 is taken as selected.
        if (m_Servant[0].color.grayscale > m_Servant[1].color.grayscale)
        {
            m_SelectServant = 0;
            m_UnchekServantColor = m_Servant[1].color;
            m_CheckServantColor = m_Servant[0].color;
        }
        else
        {
            m_SelectServant = 1;
            m_UnchekServantColor = m_Servant[0].color;
            m_CheckServantColor = m_Servant[1].color;
        }

        m_ServantSD[0].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1018/mon1018").GetComponent<UIAtlas>();
        m_ServantSD[0].namePrefix = "1018fight";
        m_ServantSD[1].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1019/mon1019").GetComponent<UIAtlas>();
        m_ServantSD[1].namePrefix = "1019fight";
        // Only the selected servant's animation plays; the other is switched off and given the
        // unchecked tint.
        m_ServantSD[m_SelectServant].enabled = true;
        m_ServantSD[m_SelectServant].GetComponent<UISprite>().color = m_CheckServantColor;
        m_ServantSD[(m_SelectServant + 1) % 2].enabled = false;
        m_ServantSD[(m_SelectServant + 1) % 2].GetComponent<UISprite>().color = m_UnchekServantColor;

        // Servant labels come from string entries 604 + index and 610 + index. OnServant and
        // OnSelectServantOK use the same formulas.
        m_ServantText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(604 + m_SelectServant)).pString;
        m_ServantComment.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(610 + m_SelectServant)).pString;

        SetPage(1);
    }
    void Update()
    {
        if (m_PageSelectType.gameObject.activeInHierarchy == true)
        {
            // The sine has a period of 0.6 s, because Time.time / 0.3 * PI completes 2π every 0.6
            // s. The two arrows swing 10 local units in opposite directions.
            float t = Mathf.Sin(Time.time / 0.3f * Mathf.PI);
            m_TypeLeft.transform.localPosition = Vector3.left * t * 10.0f;
            m_TypeRight.transform.localPosition = Vector3.right * t * 10.0f;
        }
    }
    void SetPage(int page)
    {
        // Values other than 1, 2 or 3 hide all three pages.
        m_PageName.SetActive(page == 1);
        m_PageSelectType.SetActive(page == 2);
        m_PageSelectServant.SetActive(page == 3);
    }
    /////////////////////////////////////////////////<< Button
    void OnExit()
    {
        if (m_PageSelectServant.activeInHierarchy == true)
        {
            SetPage(2);
        }
        else if (m_PageSelectType.activeInHierarchy == true)
        {
            SetPage(1);
        }
        else
        {
            GData.PostMessage(TELRELIN.Tasks.Base.TaskType.TitleTask, 20001, null);
        }
    }
    /// <summary>
    /// Handles the server's reply to the name check sent by CheckNameRepeat. If bIsRepeat is true
    /// it shows string entries 1011 and 608 and stays on page 1; otherwise it opens page 2.
    /// </summary>
    public void A2C_NameRepeat(A2C_NameRepeat protocol)
    {
        if (protocol.bIsRepeat == true)
        {
            CommonAskWnd.CreateCommonAskWnd(
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(608).pString);
        }
        else
        {
            SetPage(2);
        }
    }
    /// <summary>
    /// Rejects the name locally before going to the network. The name must be 1 to 8 characters
    /// long, the label must be exactly opaque white, and the text must differ from string entry
    /// 602. The result only arrives later through A2C_NameRepeat.
    /// </summary>
    IEnumerator CheckNameRepeat()
    {
        if (m_CreateName.text.Length > 8 ||
            m_CreateName.text.Length < 1 ||
            m_CreateName.color != new Color(1, 1, 1, 1) ||
            m_CreateName.text == _GAMEDATA_<uint, _STRINGDATA_>.GetData(602).pString)
        {
            CommonAskWnd.CreateCommonAskWnd(
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(607).pString);
            yield break;
        }
        // After the format checks, the name is also tested against the filter word list and the
        // ban word list.
        if (_STRINGDATA_.IsFilterWord(m_CreateName.text) == true ||
            _BANDATA_.IsBanWord(m_CreateName.text) == true)
        {
            CommonAskWnd.CreateCommonAskWnd(
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(613).pString);
            yield break;
        }
        // A 5 second loading overlay covers the wait. While patching with a patcher object
        // present, its timeout text is replaced with string entry 252.
        NowLoading.CreateNowLoading(5.0f, GData.gameMainObject);
        if (GData.m_PatcherMainObject != null && TitleControll.m_ConnectionData.state == _CONNECTION_.State.PATCHING)
        {
            NowLoading.g_Instance.m_TimeoutMsg = _GAMEDATA_<uint, _STRINGDATA_>.GetData(252).pString;
        }
        // Message 20001 to the network task starts a connection to the address saved by
        // TitleControll, passing 3.0f as the last argument.
        GData.PostMessage(TaskType.NetworkTask, 20001, new MessageObject_ConnectServer(
            TitleControll.m_ConnectionData.pIP,
            TitleControll.m_ConnectionData.wPort,
            3.0f));
        TELRELIN.NetworkTasks.NetworkTask nettask = (TELRELIN.NetworkTasks.NetworkTask)GData.GetTask(TaskType.NetworkTask);
        // Polls once per frame until one of these three statuses appears. There is no time limit
        // of its own here.
        while (nettask.ConnectStatus != ConnectStatus.Connected &&
                nettask.ConnectStatus != ConnectStatus.FailedConnect &&
                nettask.ConnectStatus != ConnectStatus.DisConnected)
        {
            yield return null;
        }
        // The name request (message 20005) is only sent when the connection succeeds; a failed or
        // lost connection sends nothing.
        if (nettask.ConnectStatus == ConnectStatus.Connected)
        {
            C2A_NameRepeat send = new C2A_NameRepeat();
            send.pName = m_CreateName.text;
            GData.PostMessage(TaskType.NetworkTask, 20005, send);
        }
    }



    /// <summary>
    /// Uses the accumulated totalDelta of the current touch rather than this frame's delta. Once it
    /// passes 100 units either way, one step runs and the total is reset, so a long drag steps once
    /// per 100 units. A rightward drag calls OnTypeNext and a leftward drag calls OnTypeLast.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (UICamera.currentTouch.totalDelta.x > 100.0f)
        {
            StartCoroutine(OnTypeNext());
            UICamera.currentTouch.totalDelta = Vector2.zero;
        }
        if (UICamera.currentTouch.totalDelta.x < -100.0f)
        {
            StartCoroutine(OnTypeLast());
            UICamera.currentTouch.totalDelta = Vector2.zero;
        }
    }
    /// <summary>
    /// Points the type animation at the atlas and frame prefix for m_SelectType. Only type 2 also
    /// shows the second animation. Any value outside 0..2 falls back to the case 0 setup.
    /// </summary>
    void SetTypeSD()
    {
        switch (m_SelectType)
        {
            case 0:
                m_TypeSD[0].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1100/mon1100").GetComponent<UIAtlas>();
                m_TypeSD[0].namePrefix = "1100fight";
                m_TypeSD[1].gameObject.SetActive(false);
                break;
            case 1:
                m_TypeSD[0].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1101/mon1101").GetComponent<UIAtlas>();
                m_TypeSD[0].namePrefix = "1101fight";
                m_TypeSD[1].gameObject.SetActive(false);
                break;
            case 2:
                m_TypeSD[0].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1103/mon1103").GetComponent<UIAtlas>();
                m_TypeSD[0].namePrefix = "1103fight";
                m_TypeSD[1].gameObject.SetActive(true);
                m_TypeSD[1].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1102/mon1102").GetComponent<UIAtlas>();
                m_TypeSD[1].namePrefix = "1102fight";
                break;
            default:
                m_TypeSD[0].GetComponent<UISprite>().atlas = GData.dataLoadManager.LoadObject("Data/mon1100/mon1100").GetComponent<UIAtlas>();
                m_TypeSD[0].namePrefix = "1100fight";
                m_TypeSD[1].gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Rotates the carousel one step so that the type with index (m_SelectType + 1) % 3 ends up in
    /// front. A disabled main camera acts as a busy flag, so a second call made while a step is
    /// running returns at once.
    /// </summary>
    IEnumerator OnTypeNext()
    {
        if (GData.m_CameraMain.enabled == false)
        {
            yield break;
        }
        GData.m_CameraMain.enabled = false;
        
        float now = Time.time;
        // The step lasts 0.3 s. The first half fades the labels out and the second half fades them
        // back in.
        float timer = 0.3f;
        while (Time.time - now < timer * 0.5f)
        {
            // The square root eases the motion out. For example, 0.075 s elapsed gives t = 0.5,
            // and the midpoint at 0.15 s gives about 0.71.
            float t = Mathf.Pow((Time.time - now) / timer, 0.5f);
            for (int i = 0; i < m_TypeSprites.Length; i++)
            {
                // Each sprite moves from slot (i - sel) mod 3 to the slot one below it. With sel
                // 0, sprite 1 goes from slot 1 to slot 0, which is the front slot, and sprite 0
                // goes to slot 2.
                m_TypeSprites[i].transform.position = Vector3.Lerp(m_TypeSpritePos[(i + 3 - m_SelectType) % 3], m_TypeSpritePos[(i + 3 - m_SelectType + 2) % 3], t);
                m_TypeSprites[i].color = Color.Lerp(m_TypeSpriteColor[(i + 3 - m_SelectType) % 3], m_TypeSpriteColor[(i + 3 - m_SelectType + 2) % 3], t);
            }
            // Label alpha falls from 1 to 0 over the first half.
            t = 1.0f - (Time.time - now) / (timer * 0.5f);
            m_TypeIcon.alpha = t;
            m_TypeText.alpha = t;
            m_TypeComment.alpha = t;
            yield return null;
        }

        // The labels are swapped at the midpoint, while they are invisible. The icon name is 37
        // plus the new index padded to four digits, so new index 1 gives "0038". The texts come
        // from entries 614 + index and 617 + index.
        m_TypeIcon.spriteName = (37+ (m_SelectType + 1) % 3).ToString("0000");
        m_TypeText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(614 + ((m_SelectType + 1) % 3))).pString;
        m_TypeComment.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(617 + ((m_SelectType + 1) % 3))).pString;
        while (Time.time - now < timer)
        {
            float t = Mathf.Pow((Time.time - now) / timer, 0.5f);
            for (int i = 0; i < m_TypeSprites.Length; i++)
            {
                m_TypeSprites[i].transform.position = Vector3.Lerp(m_TypeSpritePos[(i + 3 - m_SelectType) % 3], m_TypeSpritePos[(i + 3 - m_SelectType + 2) % 3], t);
                m_TypeSprites[i].color = Color.Lerp(m_TypeSpriteColor[(i + 3 - m_SelectType) % 3], m_TypeSpriteColor[(i + 3 - m_SelectType + 2) % 3], t);
            }
            // Label alpha rises from 0 to 1 over the second half.
            t = ((Time.time - now) - (timer * 0.5f)) / (timer * 0.5f);
            m_TypeIcon.alpha = t;
            m_TypeText.alpha = t;
            m_TypeComment.alpha = t;
            yield return null;
        }
        // Snaps every sprite to its target, because the last frame can end before t reaches 1.
        for (int i = 0; i < m_TypeSprites.Length; i++)
        {
            m_TypeSprites[i].transform.position = m_TypeSpritePos[(i + 3 - m_SelectType + 2) % 3];
            m_TypeSprites[i].color = m_TypeSpriteColor[(i + 3 - m_SelectType + 2) % 3];
        }
        m_TypeIcon.alpha = 1;
        m_TypeText.alpha = 1;
        m_TypeComment.alpha = 1;

        // The index is updated only now, since every lerp above works out its slots from the old
        // value.
        m_SelectType = (m_SelectType + 1) % 3;
        SetTypeSD();
        
        GData.m_CameraMain.enabled = true;
        // The drag total is cleared again so that leftover movement does not start another step.
        // currentTouch is null when no touch is active.
        if (UICamera.currentTouch != null)
        {
            UICamera.currentTouch.totalDelta = Vector2.zero;
        }
    }
    /// <summary>
    /// Mirror of OnTypeNext that rotates the other way. The new index is (m_SelectType + 2) % 3, so
    /// index 0 becomes 2.
    /// </summary>
    IEnumerator OnTypeLast()
    {
        if (GData.m_CameraMain.enabled == false)
        {
            yield break;
        }
        GData.m_CameraMain.enabled = false;

        float now = Time.time;
        float timer = 0.3f;
        while (Time.time - now < timer * 0.5f)
        {
            float t = Mathf.Pow((Time.time - now) / timer, 0.5f);
            for (int i = 0; i < m_TypeSprites.Length; i++)
            {
                // Each sprite moves one slot up. With sel 0, sprite 2 goes from slot 2 to the
                // front slot 0.
                m_TypeSprites[i].transform.position = Vector3.Lerp(m_TypeSpritePos[(i + 3 - m_SelectType) % 3], m_TypeSpritePos[(i + 3 - m_SelectType + 1) % 3], t);
                m_TypeSprites[i].color = Color.Lerp(m_TypeSpriteColor[(i + 3 - m_SelectType) % 3], m_TypeSpriteColor[(i + 3 - m_SelectType + 1) % 3], t);
            }
            t = 1.0f - (Time.time - now) / (timer * 0.5f);
            m_TypeIcon.alpha = t;
            m_TypeText.alpha = t;
            m_TypeComment.alpha = t;
            yield return null;
        }

        m_TypeIcon.spriteName = (37+ (m_SelectType + 2) % 3).ToString("0000");
        m_TypeText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(614 + ((m_SelectType + 2) % 3))).pString;
        m_TypeComment.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(617 + ((m_SelectType + 2) % 3))).pString;
        while (Time.time - now < timer)
        {
            float t = Mathf.Pow((Time.time - now) / timer, 0.5f);
            for (int i = 0; i < m_TypeSprites.Length; i++)
            {
                m_TypeSprites[i].transform.position = Vector3.Lerp(m_TypeSpritePos[(i + 3 - m_SelectType) % 3], m_TypeSpritePos[(i + 3 - m_SelectType + 1) % 3], t);
                m_TypeSprites[i].color = Color.Lerp(m_TypeSpriteColor[(i + 3 - m_SelectType) % 3], m_TypeSpriteColor[(i + 3 - m_SelectType + 1) % 3], t);
            }
            t = ((Time.time - now) - (timer * 0.5f)) / (timer * 0.5f);
            m_TypeIcon.alpha = t;
            m_TypeText.alpha = t;
            m_TypeComment.alpha = t;
            yield return null;
        }
        for (int i = 0; i < m_TypeSprites.Length; i++)
        {
            m_TypeSprites[i].transform.position = m_TypeSpritePos[(i + 3 - m_SelectType + 1) % 3];
            m_TypeSprites[i].color = m_TypeSpriteColor[(i + 3 - m_SelectType + 1) % 3];
        }
        m_TypeIcon.alpha = 1;
        m_TypeText.alpha = 1;
        m_TypeComment.alpha = 1;

        m_SelectType = (m_SelectType + 2) % 3;
        SetTypeSD();

        GData.m_CameraMain.enabled = true;
        if (UICamera.currentTouch != null)
        {
            UICamera.currentTouch.totalDelta = Vector2.zero;
        }
    }
    void OnSelectTypeOK()
    {
        // Confirms the type and opens the servant page.
        SetPage(3);
    }




    /// <summary>
    /// Moves the highlight to the servant that was clicked. Clicking the servant that is already
    /// selected does nothing. Because there are only two servants, any other object flips the
    /// index. The sprites swap depths, and only the new selection's animation is switched on before
    /// the colors cross-fade over 0.3 s.
    /// </summary>
    IEnumerator OnServant(GameObject go)
    {
        if (go == m_Servant[m_SelectServant].gameObject)
        {
            yield break;
        }
        m_SelectServant = (m_SelectServant + 1) % 2;
        m_Servant[m_SelectServant].transform.position = new Vector3(m_Servant[m_SelectServant].transform.position.x,
            m_Servant[m_SelectServant].transform.position.y, m_CheckServantZ);
        m_Servant[(m_SelectServant + 1) % 2].transform.position = new Vector3(m_Servant[(m_SelectServant + 1) % 2].transform.position.x,
            m_Servant[(m_SelectServant + 1) % 2].transform.position.y, m_UncheckServantZ);
        
        m_ServantSD[m_SelectServant].enabled = true;
        m_ServantSD[(m_SelectServant + 1) % 2].enabled = false;
        
        float now = Time.time;
        float timer = 0.3f;
        
        float t;
        // Moves the start time back by how far the new selection's grayscale already sits between
        // the unchecked and checked shades. For example, halfway subtracts 0.15 s, so the fade
        // continues from its current shade. A sprite at the unchecked shade subtracts nothing.
        now -= timer * Mathf.InverseLerp(m_UnchekServantColor.grayscale, m_CheckServantColor.grayscale, m_Servant[m_SelectServant].color.grayscale);
        while (Time.time - now < timer * 0.5f)
        {
            // t is linear, 0 to 1 over 0.3 s. The new selection blends toward the checked color
            // and the other toward the unchecked color.
            t = (Time.time - now) / timer;
            m_Servant[m_SelectServant].color = Color.Lerp(m_UnchekServantColor, m_CheckServantColor, t);
            m_ServantSD[m_SelectServant].GetComponent<UISprite>().color = Color.Lerp(m_UnchekServantColor, m_CheckServantColor, t);

            m_Servant[(m_SelectServant + 1) % 2].color = Color.Lerp(m_CheckServantColor, m_UnchekServantColor, t);
            m_ServantSD[(m_SelectServant + 1) % 2].GetComponent<UISprite>().color = Color.Lerp(m_CheckServantColor, m_UnchekServantColor, t);
            m_ServantText.alpha = m_ServantComment.alpha = 1.0f - (Time.time - now) / (timer * 0.5f);
            yield return null;
        }

        // The servant labels are swapped at the midpoint, while their alpha is near 0.
        m_ServantText.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(604 + m_SelectServant)).pString;
        m_ServantComment.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(610 + m_SelectServant)).pString;
        while (Time.time - now < timer)
        {
            t = (Time.time - now) / timer;
            m_Servant[m_SelectServant].color = Color.Lerp(m_UnchekServantColor, m_CheckServantColor, t);
            m_ServantSD[m_SelectServant].GetComponent<UISprite>().color = Color.Lerp(m_UnchekServantColor, m_CheckServantColor, t);

            m_Servant[(m_SelectServant + 1) % 2].color = Color.Lerp(m_CheckServantColor, m_UnchekServantColor, t);
            m_ServantSD[(m_SelectServant + 1) % 2].GetComponent<UISprite>().color = Color.Lerp(m_CheckServantColor, m_UnchekServantColor, t);
            // The labels fade back in over the second half.
            m_ServantText.alpha = m_ServantComment.alpha = (Time.time - now - (timer * 0.5f)) / (timer * 0.5f);
            yield return null;
        }
        // Sets the servant sprites' final colors exactly, since the loop can stop short of t = 1.
        m_Servant[m_SelectServant].color = m_CheckServantColor;
        m_Servant[(m_SelectServant + 1) % 2].color = m_UnchekServantColor;
        m_ServantText.alpha = m_ServantComment.alpha = 1;
    }
    /// <summary>
    /// Shows a yes/no window. Its text is string entry 621 formatted with the name, the type label
    /// and the servant label. Yes starts CreateCharacterEnd and returns true; no callback is given
    /// for the other answer.
    /// </summary>
    void OnSelectServantOK()
    {
        string message = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(621).pString,
            m_CreateName.text,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(614 + m_SelectType)).pString,
            _GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(604 + m_SelectServant)).pString);
        CommonAskWnd.CreateCommonYesNoWnd(
            _GAMEDATA_<uint, _STRINGDATA_>.GetData(620).pString,
            message,
            delegate()
            {
                StartCoroutine(CreateCharacterEnd());
                return true;
            },
            null);
    }
    /// <summary>
    /// Connects the same way as CheckNameRepeat, but posts the connect request before setting the
    /// patching timeout text. It then sends the creation request only if the connection succeeds.
    /// </summary>
    public IEnumerator CreateCharacterEnd()
    {
        NowLoading.CreateNowLoading(5.0f, GData.gameMainObject);
        GData.PostMessage(TaskType.NetworkTask, 20001, new MessageObject_ConnectServer(
            TitleControll.m_ConnectionData.pIP,
            TitleControll.m_ConnectionData.wPort,
            3.0f));
        if (GData.m_PatcherMainObject != null && TitleControll.m_ConnectionData.state == _CONNECTION_.State.PATCHING)
        {
            NowLoading.g_Instance.m_TimeoutMsg = _GAMEDATA_<uint, _STRINGDATA_>.GetData(252).pString;
        }
        TELRELIN.NetworkTasks.NetworkTask nettask = (TELRELIN.NetworkTasks.NetworkTask)GData.GetTask(TaskType.NetworkTask);
        while (nettask.ConnectStatus != ConnectStatus.Connected &&
                nettask.ConnectStatus != ConnectStatus.FailedConnect &&
                nettask.ConnectStatus != ConnectStatus.DisConnected)
        {
            yield return null;
        }
        if (nettask.ConnectStatus == ConnectStatus.Connected)
        {
            C2A_CreateCharacter send = new C2A_CreateCharacter();
            send.pName = m_CreateName.text;
            // Type (1..3) and servant (1..2) are sent one-based. The account comes from GData, and
            // uVersion is a fixed constant.
            send.cType = (byte)(m_SelectType + 1);
            send.cServant = (byte)(m_SelectServant + 1);
            send.pAccount = GData.g_pAccount;
            send.uVersion = 301652490u;
            GData.PostMessage(TaskType.NetworkTask, 20005, send);
        }
    }
}
