/*
 * Drives one hero tile in a scrolling hero list. SetData fills the tile's sprites and labels from
 * a DB_HERO_DATA, loading shared atlases once into static fields, and runs caller-supplied filter
 * delegates to decide whether the tile is marked (dimmed, button feedback off) or click-marked.
 * LateUpdate hides the tile's widgets when its frame lies outside the panel, alternates the level
 * label between two strings, and pulses the mark message. NGUI input events are forwarded to the
 * delegates, and a long press sets m_IsDetail, which then suppresses the drag, click and release
 * callbacks. SetSelect and SetMark change the selection and mark state, then SetColor recolors the
 * tile.
 */
using UnityEngine;

using System.Collections;

using TELRELIN;
using GameData = TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class HeroSet : MonoBehaviour
{
    public UISprite m_HeroHeadPhoto;

    public UISprite m_HeroType;

    public UISprite m_HeroElement;

    public UISprite m_HeroFrame;

    public UIDragPanelContents m_EventBox;

    public UILabel m_HeroLevel;

    public UILabel m_HeroRank;

    public UILabel m_MarkMsg;

    /// <summary>
    /// Seconds of real time a press must be held before m_PressFunc fires.
    /// </summary>
    public float m_PressWaitTime = 1.5f;

    /// <summary>
    /// Full period in seconds of the flicker cycles in LateUpdate: the sine is positive for the
    /// first half and negative for the second.
    /// </summary>
    public float m_FlickerSpeed = 5f;

    /// <summary>
    /// Seconds the mark message stays almost invisible before each pulse.
    /// </summary>
    public float m_MarkMsgFlickerSpacing = 3f;

    /// <summary>
    /// Set when m_FilterFunc returns true, and by SetMark once the limit is reached; it blocks
    /// m_ClickFunc and gives the dimmest-priority color in SetColor.
    /// </summary>
    public bool m_Mark = false;

    public bool m_ClickMark = false;

    public bool m_SelectMark = false;

    /// <summary>
    /// Turns on the panel visibility culling at the start of LateUpdate.
    /// </summary>
    public bool m_Update = true;

    public GameObject m_HeroLock = null;

    public GameObject m_Rare = null;

    public UIButtonOffset m_BtnOffset = null;

    public UIButtonScale m_BtnScale = null;

    public UIButtonSound m_BtnSound = null;

    public GameObject m_HeroInParty = null;

    [HideInInspector]
    public Click m_ClickFunc = null;

    [HideInInspector]
    public Drag m_DragFunc = null;

    [HideInInspector]
    public Release m_ReleaseFunc = null;

    [HideInInspector]
    public Press m_PressFunc = null;

    [HideInInspector]
    public Filter m_FilterFunc = null;

    [HideInInspector]
    public ClickFilter m_ClickFilterFunc = null;

    /// <summary>
    /// Set by a completed long press. While true, the drag, click and release callbacks are
    /// skipped; nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool m_IsDetail = false;

    /// <summary>
    /// Shown in m_MarkMsg while selected. A value of 0 means unselected, which SetMark relies on
    /// when the limit is reached.
    /// </summary>
    [HideInInspector]
    public int m_SelectNumber = 0;

    public DB_HERO_DATA m_HeroData = null;

    public Vector3 Center
    {
        get { return m_LocalCenter; }
        set { m_LocalCenter = value; }
    }

    

    private static UIAtlas m_Element = null;

    private static UIAtlas m_Type = null;

    /// <summary>
    /// Static, so every tile's mark message pulses in the same phase, and any Awake or SetMark call
    /// resets that phase for all tiles.
    /// </summary>
    private static float m_MarkStartTime = 0;

    private static UIAtlas m_HeadPhoto = null;

    /// <summary>
    /// Shown in white during the positive half of the flicker; m_EffectString2 is shown in green
    /// during the negative half.
    /// </summary>
    private string m_EffectString1 = string.Empty;

    private string m_EffectString2 = string.Empty;

    public bool m_OpenEffect = false;

    private bool m_IsEffect = false;

    /// <summary>
    /// Found from the transform and needed for the visibility test in LateUpdate; while it is null,
    /// no culling happens.
    /// </summary>
    private UIPanel m_Panel = null;

    public Vector3 m_LocalCenter;

    /// <summary>
    /// Adds a second HeroSet to the same GameObject that shares the same widget references and
    /// settings; delegates, hero data and flags are not copied. It is disabled, so Start never runs
    /// for it, and CreatePanel is therefore called here directly.
    /// </summary>
    public HeroSet Clone()
    {
        HeroSet temp = gameObject.AddComponent<HeroSet>();
        temp.m_HeroHeadPhoto = m_HeroHeadPhoto;
        temp.m_HeroType = m_HeroType;
        temp.m_HeroElement = m_HeroElement;
        temp.m_HeroFrame = m_HeroFrame;
        temp.m_EventBox = m_EventBox;
        temp.m_HeroLevel = m_HeroLevel;
        temp.m_HeroRank = m_HeroRank;
        temp.m_MarkMsg = m_MarkMsg;
        temp.m_HeroLock = m_HeroLock;
        temp.m_Rare = m_Rare;
        temp.m_BtnOffset = m_BtnOffset;
        temp.m_BtnScale = m_BtnScale;
        temp.m_BtnSound = m_BtnSound;
        temp.m_PressWaitTime = m_PressWaitTime;
        temp.m_OpenEffect = m_OpenEffect;
        temp.m_FlickerSpeed = m_FlickerSpeed;
        temp.m_MarkMsgFlickerSpacing = m_MarkMsgFlickerSpacing;
        temp.m_HeroInParty = m_HeroInParty;
        temp.enabled = false;
        temp.CreatePanel();
        return temp;
    }

    private void CreatePanel()
    {
        if (m_Panel == null)
        {
            m_Panel = UIPanel.Find(transform);
        }
    }

    private void Start()
    {
        CreatePanel();
    }

    private void Awake()
    {
        // Backdates the shared start time by one spacing, so a mark message begins pulsing at once
        // instead of waiting a full spacing first.
        m_MarkStartTime = Time.realtimeSinceStartup - m_MarkMsgFlickerSpacing;
    }

    private void LateUpdate()
    {
        if (m_Update && m_HeroFrame != null && m_Panel != null && m_Panel.CheckVisibility)
        {
            // The frame is the reference widget: it is made opaque before the test, then every
            // part, the frame included, gets alpha 1 or 0 depending on whether the frame lies
            // inside the panel.
            m_HeroFrame.alpha = 1f;
            float temp = m_Panel.IsVisible(m_HeroFrame) ? 1 : 0;
            if (m_HeroHeadPhoto != null)
            {
                m_HeroHeadPhoto.alpha = temp;
            }
            if (m_HeroType != null)
            {
                m_HeroType.alpha = temp;
            }
            if (m_HeroElement != null)
            {
                m_HeroElement.alpha = temp;
            }
            if (m_HeroFrame != null)
            {
                m_HeroFrame.alpha = temp;
            }
            if (m_HeroRank != null)
            {
                m_HeroRank.alpha = temp;
            }
            if (collider != null)
            {
                // Off-panel tiles lose their collider so they take no input, and the return skips
                // the flicker work for them.
                collider.enabled = temp > 0f;
                if (!collider.enabled)
                {
                    return;
                }
            }
        }
        if (m_OpenEffect && m_IsEffect)
        {
            // Phase = elapsed time mod speed, divided by half the speed, times PI, which gives a
            // value in [0, 2PI). The timing is based on the shared global time, so all tiles
            // flicker together. With speed 5 and 6 s elapsed, the phase is 0.4PI and sin is about
            // 0.95, so string 1 shows in white at alpha 0.95. At 8.75 s the phase is 1.5PI, so
            // string 2 shows in green at alpha 1.
            if (Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % m_FlickerSpeed / (m_FlickerSpeed * 0.5f) * Mathf.PI) > 0)
            {
                m_HeroLevel.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % m_FlickerSpeed / (m_FlickerSpeed * 0.5f) * Mathf.PI)));
                m_HeroLevel.text = m_EffectString1;
            }
            else
            {
                m_HeroLevel.color = new Color(0f, 1f, 0f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - GData.PlayerParams.m_GlobalTime) % m_FlickerSpeed / (m_FlickerSpeed * 0.5f) * Mathf.PI)));
                m_HeroLevel.text = m_EffectString2;
            }
        }
        // Pulses only when the tile is unselected and the message has text. For the first spacing
        // the message is nearly invisible, then it fades in and out over half a period. Once the
        // sine turns non-positive, the start time is reset and the wait begins again. With spacing
        // 3 and speed 5, that is 3 s hidden and then a 2.5 s pulse.
        if (m_OpenEffect && !m_SelectMark && m_MarkMsg != null && m_MarkMsg.text != string.Empty)
        {
            if (Time.realtimeSinceStartup - m_MarkStartTime >= m_MarkMsgFlickerSpacing)
            {
                if (Mathf.Sin((Time.realtimeSinceStartup - (m_MarkStartTime + m_MarkMsgFlickerSpacing)) % m_FlickerSpeed / (m_FlickerSpeed * 0.5f) * Mathf.PI) > 0)
                {
                    m_MarkMsg.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup - (m_MarkStartTime + m_MarkMsgFlickerSpacing)) % m_FlickerSpeed / (m_FlickerSpeed * 0.5f) * Mathf.PI)));
                }
                else
                {
                    m_MarkMsg.color = new Color(1f, 1f, 1f, 0.01f);
                    m_MarkStartTime = Time.realtimeSinceStartup;
                }
            }
            else
            {
                m_MarkMsg.color = new Color(1f, 1f, 1f, 0.01f);
            }
        }
    }

    /// <summary>
    /// 更新Hero列表系统对应的数据
    /// </summary>
    /// <param name="Hero">Hero数据</param>
    public void SetData(DB_HERO_DATA Hero)
    {
        // Null hero data, or hero data without HeroData, leaves the tile completely unchanged.
        if (Hero == null || Hero.HeroData == null)
        {
            return;
        }
        // Atlases are loaded on the first SetData of any tile and then reused by all tiles; the
        // type and element atlases are loaded from the same path.
        if (m_HeadPhoto == null)
        {
            m_HeadPhoto = GData.dataLoadManager.LoadObject("Data/icon1/icon1").GetComponent<UIAtlas>();
        }
        m_HeroData = Hero;
        m_HeroHeadPhoto.atlas = m_HeadPhoto;
        m_HeroHeadPhoto.spriteName = Hero.HeroData.pSprite;
        m_HeroHeadPhoto.MakePixelPerfect();
        if (m_Type == null)
        {
            m_Type = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
        }
        m_HeroType.atlas = m_Type;
        m_HeroType.spriteName = GameData._HERODATA_.GetHeroType(Hero.type);
        m_HeroType.MakePixelPerfect();
        if (m_Element == null)
        {
            m_Element = GData.dataLoadManager.LoadObject("Atlas/atlas2").GetComponent<UIAtlas>();
        }
        m_HeroFrame.atlas = m_HeadPhoto;
        m_HeroFrame.spriteName = GameData._HERODATA_.GetHeroRankFrame(Hero.rank);
        m_HeroFrame.MakePixelPerfect();
        m_HeroElement.atlas = m_Element;
        m_HeroElement.spriteName = GameData._HERODATA_.GetHeroElement(Hero.element);
        m_HeroElement.MakePixelPerfect();
        // Has to run after m_HeroData is assigned, because SetLVEffect reads it.
        SetLVEffect();
        m_HeroRank.text = Hero.rank.ToString();
        if (m_Rare != null)
        {
            // Rank 5 and above shows the "0521" badge at 90x33, rank 4 shows "0525" at 68x46, and
            // lower ranks hide the badge.
            if(Hero.rank >= 5)
            {
                m_Rare.SetActive(true);
                m_Rare.GetComponent<UISprite>().spriteName = "0521";
                m_Rare.GetComponent<UISprite>().transform.localScale = new Vector3(90, 33, 1);
            }
            else if(Hero.rank >= 4)
            {
                m_Rare.SetActive(true);
                m_Rare.GetComponent<UISprite>().spriteName = "0525";
                m_Rare.GetComponent<UISprite>().transform.localScale = new Vector3(68, 46, 1);
            }
            else
            {
                m_Rare.SetActive(false);
            }
        }
        if (m_HeroLock != null)
        {
           m_HeroLock.SetActive(Hero.IsLock());
        }
        // With no filter, the tile is never marked and its button feedback stays on; otherwise a
        // true result marks it and turns off offset, scale and sound feedback. The filter is
        // called once per assignment.
        m_Mark = m_FilterFunc == null ? false : m_FilterFunc(m_HeroData, this);
        if (m_BtnOffset != null)
        {
            m_BtnOffset.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
        }
        if (m_BtnScale != null)
        {
            m_BtnScale.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
        }
        if (m_BtnSound != null)
        {
            m_BtnSound.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
        }
        // The click filter is consulted only for unmarked tiles, so a tile is never both marked
        // and click-marked.
        m_ClickMark = !m_Mark && m_ClickFilterFunc != null && m_ClickFilterFunc(m_HeroData, this);
        // Runs after all flags are computed; it replaces the level label color that SetLVEffect
        // may have set.
        SetColor();
        if (m_HeroInParty != null)
        {
            if(Hero.IsOrganize())
            {
                m_HeroInParty.SetActive(true);
            }
            else
            {
                m_HeroInParty.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads the "HeroOrder" preference, default 1. Values 4, 5, 6 and 9 turn on the flicker, with
    /// level text as string 1 and max HP, ATK, nResume or Cost as string 2. Any other value, or
    /// m_OpenEffect off, writes static level text. Level text is "LV MAX" when level reaches
    /// GetLevelLimit(), otherwise "LV." plus the level, so level 12 gives "LV.12".
    /// </summary>
    private void SetLVEffect()
    {
        if (m_OpenEffect)
        {
            int temp = PlayerPrefs.GetInt("HeroOrder", 1);
            switch (temp)
            {
                case 4:
                    m_IsEffect = true;
                    if (m_HeroData.level >= m_HeroData.GetLevelLimit())
                    {
                        m_EffectString1 = "LV MAX";
                    }
                    else
                    {
                        m_EffectString1 = "LV." + m_HeroData.level;
                    }
                    m_EffectString2 = m_HeroData.Attr.nMaxHP.ToString();
                    break;
                case 5:
                    m_IsEffect = true;
                        if(m_HeroData.level >= m_HeroData.GetLevelLimit())
                        {
                            m_EffectString1 = "LV MAX";
                        }
                        else
                        {
                            m_EffectString1 = "LV." + m_HeroData.level;
                        }
                    m_EffectString2 = m_HeroData.Attr.nATK.ToString();
                    break;
                case 6:
                    m_IsEffect = true;
                    if (m_HeroData.level >= m_HeroData.GetLevelLimit())
                    {
                        m_EffectString1 = "LV MAX";
                    }
                    else
                    {
                        m_EffectString1 = "LV." + m_HeroData.level;
                    }
                    m_EffectString2 = m_HeroData.Attr.nResume.ToString();
                    break;
                case 9:
                    m_IsEffect = true;
                    if (m_HeroData.level >= m_HeroData.GetLevelLimit())
                    {
                        m_EffectString1 = "LV MAX";
                    }
                    else
                    {
                        m_EffectString1 = "LV." + m_HeroData.level;
                    }
                    m_EffectString2 = m_HeroData.Cost.ToString();
                    break;
                default:
                    m_IsEffect = false;
                    if (m_HeroData.level >= m_HeroData.GetLevelLimit())
                    {
                        m_HeroLevel.text = "LV MAX";
                    }
                    else
                    {
                        m_HeroLevel.text = "LV." + m_HeroData.level;
                    }
                    // LateUpdate writes no level color while m_IsEffect is false, so this color
                    // stays until SetColor runs.
                    m_HeroLevel.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    break;
            }
        }
        else
        {
            m_IsEffect = false;
            if (m_HeroData.level >= m_HeroData.GetLevelLimit())
            {
                m_HeroLevel.text = "LV MAX";
            }
            else
            {
                m_HeroLevel.text = "LV." + m_HeroData.level;
            }
            m_HeroLevel.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

    

    /// <summary>
    /// 不更新Hero列表系统对应的数据
    /// </summary>
    /// <param name="Hero">Hero数据</param>
    public void SetHeroData(DB_HERO_DATA Hero)
    {
        if (Hero == null || Hero.HeroData == null)
        {
            return;
        }
        m_HeroData = Hero;
    }

    /// <summary>
    /// Does nothing for marked or disabled tiles. It shows the selection number in orange, or
    /// clears the text when unselected, and recolors only when m_MarkMsg exists.
    /// </summary>
    public void SetSelect()
    {
        if (!m_Mark && enabled)
        {
            if (m_MarkMsg != null)
            {
                m_MarkMsg.text = m_SelectMark ? m_SelectNumber.ToString() : string.Empty;
                m_MarkMsg.color = new Color32(255, 185, 0, 255);
                SetColor();
            }
        }
    }

    /// <summary>
    /// The number is stored only when selecting; deselecting resets it to 0.
    /// </summary>
    public void SetSelect(bool IsSelect, int Number)
    {
        m_SelectMark = IsSelect;
        if (IsSelect)
        {
            m_SelectNumber = Number;
        }
        else
        {
            m_SelectNumber = 0;
        }
        SetSelect();
    }

    /// <summary>
    /// Number is the current count and Limit is the maximum. Below the limit, the pulse phase is
    /// reset and the filter re-decides the mark and button feedback. At or above the limit, every
    /// tile that is still unmarked and unselected becomes marked. With Limit 5 and Number 5, tiles
    /// with m_SelectNumber 0 are dimmed, and selected tiles keep their state.
    /// </summary>
    public void SetMark(int Number, int Limit)
    {
        if (Number < Limit)
        {
            m_MarkStartTime = Time.realtimeSinceStartup - m_MarkMsgFlickerSpacing;
            if (enabled)
            {
                m_Mark = m_FilterFunc == null ? false : m_FilterFunc(m_HeroData, this);
            }
            if (enabled && m_BtnOffset != null)
            {
                m_BtnOffset.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
            }
            if (enabled && m_BtnScale != null)
            {
                m_BtnScale.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
            }
            if (enabled && m_BtnSound != null)
            {
                m_BtnSound.enabled = m_FilterFunc == null ? true : !m_FilterFunc(m_HeroData, this);
            }
        }
        else
        {
            if (!m_Mark && m_SelectNumber == 0)
            {
                // Set even on disabled tiles, although their text, buttons and color are left
                // alone.
                m_Mark = true;
                if (enabled)
                {
                    m_MarkMsg.text = string.Empty;
                }
                if (enabled && m_BtnOffset != null)
                {
                    m_BtnOffset.enabled = false;
                }
                if (enabled && m_BtnScale != null)
                {
                    m_BtnScale.enabled = false;
                }
                if (enabled && m_BtnSound != null)
                {
                    m_BtnSound.enabled = false;
                }
            }
        }
        if (enabled)
        {
            SetColor();
        }
    }

    /// <summary>
    /// Priority is marked (76 gray), then selected (56 gray), then click-marked (176 gray), then
    /// white. All six widgets are dereferenced without a check, so each one must be assigned.
    /// </summary>
    private void SetColor()
    {
        Color NewColor;
        if (m_Mark)
        {
            NewColor = new Color32(76, 76, 76, 255);
        }
        else if (m_SelectMark)
        {
            NewColor = new Color32(56, 56, 56, 255);
        }
        else if (m_ClickMark)
        {
            NewColor = new Color32(176, 176, 176, 255);
        }
        else
        {
            NewColor = Color.white;
        }
        m_HeroHeadPhoto.color = NewColor;
        m_HeroType.color = NewColor;
        m_HeroElement.color = NewColor;
        m_HeroFrame.color = NewColor;
        m_HeroRank.color = NewColor;
        m_HeroLevel.color = NewColor;
    }

    /// <summary>
    /// Uses 120 gray on every part except the head photo and leaves the flags alone, so the next
    /// SetColor overrides it.
    /// </summary>
    public void SetGray()
    {
        Color NewColor = new Color32(120, 120, 120, 255);
        if (m_HeroType != null)
        {
            m_HeroType.color = NewColor;
        }
        if (m_HeroElement != null)
        {
            m_HeroElement.color = NewColor;
        }
        if (m_HeroFrame != null)
        {
            m_HeroFrame.color = NewColor;
        }
        if (m_HeroRank != null)
        {
            m_HeroRank.color = NewColor;
        }
        if (m_HeroLevel != null)
        {
            m_HeroLevel.color = NewColor;
        }
    }

    private void OnDrag(Vector2 Delta)
    {
        if (m_DragFunc != null && !m_IsDetail)
        {
            m_DragFunc(Delta);
        }
        if (m_PressFunc != null && !m_IsDetail)
        {
            // Cancels a pending long-press coroutine, so dragging never turns into a detail press.
            StopAllCoroutines();
            m_IsDetail = false;
        }
    }

    private void OnClick() 
    {
        if(!enabled)
        {
            return;
        }
        // Marked tiles and tiles in detail mode do not fire the click callback.
        if (m_ClickFunc != null && m_HeroData != null && !m_IsDetail && !m_Mark)
        {
            m_ClickFunc(m_HeroData, this);
        }
        if (m_PressFunc != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_IsDetail = false;
        }
    }

    private void OnRelease()
    {
        if (m_ReleaseFunc != null && !m_IsDetail)
        {
            m_ReleaseFunc();
        }
        if (m_PressFunc != null && !m_IsDetail)
        {
            StopAllCoroutines();
            m_IsDetail = false;
        }
    }

    /// <summary>
    /// Runs as a coroutine that waits m_PressWaitTime of real time, which timeScale does not
    /// affect. If it is not cancelled by a drag, click or release, it disables the drag contents,
    /// enters detail mode and calls m_PressFunc. A release call with IsPress false does nothing
    /// here.
    /// </summary>
    private IEnumerator OnPress(bool IsPress)
    {
        if (m_PressFunc != null && IsPress && enabled)
        {
            float StartTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - StartTime < m_PressWaitTime)
            {
                yield return null;
            }
            if (m_EventBox != null)
            {
                m_EventBox.enabled = false;
            }
            m_IsDetail = true;
            m_PressFunc(m_HeroData, this);
        }
    }

    [HideInInspector]
    public delegate void Click(DB_HERO_DATA Hero, HeroSet NowHero);

    [HideInInspector]
    public delegate void Drag(Vector2 Delta);

    [HideInInspector]
    public delegate void Release();

    [HideInInspector]
    public delegate void Press(DB_HERO_DATA Hero, HeroSet NowHero);

    /// <summary>
    /// Returning true marks the tile: it is dimmed, its click is blocked and its button feedback is
    /// turned off.
    /// </summary>
    [HideInInspector]
    public delegate bool Filter(DB_HERO_DATA Hero, HeroSet Heroset);

    /// <summary>
    /// Returning true, for an unmarked tile, gives it the light gray click-mark color.
    /// </summary>
    public delegate bool ClickFilter(DB_HERO_DATA Hero, HeroSet Heroset);
}
