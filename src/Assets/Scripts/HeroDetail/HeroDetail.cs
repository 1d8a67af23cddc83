/*
 * Drives a hero detail panel built from a player's hero record or from base hero data. The static
 * Create replaces any earlier instance, fills it with SetData and starts marquee scrolling of long
 * explanation labels. The page state in m_NowScene and the m_MenuLock flag are shared by the drag
 * and click handlers and by the DragEffect coroutine, which slides the introduction page in or out
 * and then releases the lock. Other handlers ask before talking and then post a talk packet, show
 * dialog lines with voice, open the gift list, flip the lock state through a callback and show the
 * rarity stamp once. Back runs the close callback and deactivates the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.GameData;
using TELRELIN.NetworkTasks;
using TELRELIN;

public partial class HeroDetail : UIBase<HeroDetail> {

    /// <summary>
    /// Page the panel is on. Open and DragEffect set DATA or INTRODUCTION, SetData may set NEWPOINT
    /// and OnGift sets GIFT; OnDrag reacts only in DATA and INTRODUCTION.
    /// </summary>
    public enum Scene
    {
        DATA = 0,
        INTRODUCTION = 1,
        TALK = 2,
        NEWPOINT = 3,
        GIFT = 4
    };

    public UnityEngine.GameObject m_DetailLeftBtn;
    public UnityEngine.GameObject m_DetailRightBtn;

    public UnityEngine.GameObject m_DetailData;
    public UnityEngine.GameObject m_DetailIntroduction;
    public UnityEngine.GameObject m_ShareBtn;

    public OpenPointControl m_OpenPointControl;

    public TweenScale m_RareStamp;
    public TweenScale m_WhiteLight;
    public UISprite m_Rare;

    public SDWalk m_SDWalk;
    public UISprite m_Lock;

    /// <summary>
    /// Small puzzle view filled by SetData; m_PuzzleDetail is the larger view filled by PuzzleOpen.
    /// </summary>
    public PuzzleSet m_PuzzleSet;
    public PuzzleSet m_PuzzleDetail;
    public UILabel m_PuzzleName;

    [HideInInspector]
    public ItemListControl m_ItemListControl;

    /// <summary>
    /// Index into the hero's dialog lines for dialog type 1; the same value plus 9 selects the
    /// voice clip.
    /// </summary>
    public int m_Dialog = 0;

    public delegate void CloseEvent();
    [HideInInspector]
    public CloseEvent m_Close;

    public delegate void MsgHeroLock(DB_HERO_DATA Data, bool IsLock);
    [HideInInspector]
    public MsgHeroLock m_LockFunc;

    public delegate void CombineHero(DB_HERO_DATA Data);
    public CombineHero m_CombineHeroFunc;

    [HideInInspector]
    public DB_HERO_DATA m_HeroData;

    /// <summary>
    /// Minimum horizontal drag delta, in either direction, before OnDrag turns a page.
    /// </summary>
    public float m_DragSpacing = 10f;
    /// <summary>
    /// Distance the marquee label moves each frame, not per second.
    /// </summary>
    public float m_MarqueeSpeed = 0.5f;
    /// <summary>
    /// Duration in seconds of the page slide in DragEffect, despite the name; at 0 the slide snaps
    /// at once.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;

    public UILabel m_DetailName;

    public UILabel m_DetailHPTitle;
    public UILabel m_DetailHP;

    public UILabel m_DetailATKTitle;
    public UILabel m_DetailATK;

    public UILabel m_DetailWISTitle;
    public UILabel m_DetailWIS;

    public UILabel m_DetailCost;
    public UILabel m_DetailLevel;
    public UILabel m_DetailFeeling;

    public UILabel m_DetailPeculiarityName;
    public UILabel m_DetailPeculiarityExplain;

    public UILabel m_DetailSkillName;
    public UILabel m_DetailSkillExplain;
    public UILabel m_DetailSkillLevel;

    public UILabel m_DetailHeroIntroduction;

    public UISprite m_DetailHead;
    public UISprite m_DetailShadow;
    public HeroSet m_DetailHeroIcon;

    public UISprite m_Background;

    /// <summary>
    /// Set by Leave, LeftClick and RightClick to block other menu actions; cleared when Leave
    /// finishes or at the end of DragEffect.
    /// </summary>
    private bool m_MenuLock;
    /// <summary>
    /// Makes CheckRare show its stamp and particles only once per panel instance.
    /// </summary>
    private bool m_IsRead;

    /// <summary>
    /// Rest positions of the two explanation labels, captured in Awake and restored by
    /// TextRunEffect and OnDisable.
    /// </summary>
    private Vector3 m_PeculiarityExplainStartPos;
    private Vector3 m_SkillExplainStartPos;

    /// <summary>
    /// Rank and element particle instance created by SetData; it is destroyed before a new one is
    /// made, so repeated SetData calls do not stack effects.
    /// </summary>
    private GameObject m_Par;
    public UILabel m_PowerCost;

    void Awake()
    {
        // Positions are captured before any marquee moves the labels, so later resets return to
        // the layout position.
        if (m_DetailPeculiarityExplain != null && m_DetailSkillExplain != null)
        {
            m_PeculiarityExplainStartPos = m_DetailPeculiarityExplain.gameObject.transform.localPosition;
            m_SkillExplainStartPos = m_DetailSkillExplain.gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Called after the label texts are set, because each coroutine measures its label's text to
    /// decide whether to scroll.
    /// </summary>
    public void StartTextRun()
    {
        if (m_DetailPeculiarityExplain != null && m_DetailSkillExplain != null)
        {
            StartCoroutine(TextRunEffect(m_DetailSkillExplain, m_SkillExplainStartPos));
            StartCoroutine(TextRunEffect(m_DetailPeculiarityExplain, m_PeculiarityExplainStartPos));
        }
    }

    void OnDisable()
    {
        // 重置走马灯相关文本的起始位置
        if (m_DetailPeculiarityExplain != null && m_DetailSkillExplain != null)
        {
            m_DetailPeculiarityExplain.gameObject.transform.localPosition = m_PeculiarityExplainStartPos;
            m_DetailSkillExplain.gameObject.transform.localPosition = m_SkillExplainStartPos;
        }
    }

    /// <summary>
    /// Puts the panel on its data page: the left arrow is hidden, the right arrow is shown and the
    /// introduction is parked at x=720, the same off-page position DragEffect slides from.
    /// </summary>
    void Init()
    {
        if (m_DetailLeftBtn != null)
        {
            m_DetailLeftBtn.SetActive(false);
        }

        if (m_DetailRightBtn != null)
        {
            m_DetailRightBtn.SetActive(true);
        }

        if (m_DetailData != null)
        {
            m_DetailData.SetActive(true);
        }

        if (m_DetailIntroduction != null)
        {
            m_DetailIntroduction.SetActive(false);
            m_DetailIntroduction.transform.localPosition = new Vector3(720, m_DetailIntroduction.transform.localPosition.y, m_DetailIntroduction.transform.localPosition.z);
        }
    }

    public Scene m_NowScene;

    public void Open()
    {
        m_NowScene = Scene.DATA;
        Init();
    }

    /// <summary>
    /// Fills every widget from a player's hero record. Returns without change when the record or
    /// its base HeroData is null.
    /// </summary>
    public void SetData(DB_HERO_DATA Hero)
    {
        if (Hero == null || Hero.HeroData == null)
        {
            return;
        }
        m_HeroData = Hero;

        DB_HEROBOOK_DATA HeroBook = new DB_HEROBOOK_DATA();
        // The book entry supplies the feeling value for stat bonuses. When the lookup misses and
        // m_Lock is set, an empty entry is used instead; when m_Lock is missing, TryGetValue's out
        // default is kept and the null checks below cover it.
        if (!GData.PlayerParams.m_HeroBookList.TryGetValue(m_HeroData.heroID, out HeroBook) && m_Lock != null)
        {
            Debug.Log("herobook error");
            HeroBook = new DB_HEROBOOK_DATA();
        }

        if (m_DetailName != null)
        {
            m_DetailName.text = Hero.HeroData.pName;
        }

        string SpriteName = "bg01";
        if (m_Background != null)
        {
            // Rank chooses the backdrop: 9 and up gives bg05, 7–8 bg04, 5–6 bg03, 3–4 bg02, lower
            // bg01; for rank 6 the atlas loads from "Data/bg03/bg03".
            if (Hero.rank >= 9)
            {
                SpriteName = "bg05";
            }
            else if (Hero.rank >= 7)
            {
                SpriteName = "bg04";
            }
            else if (Hero.rank >= 5)
            {
                SpriteName = "bg03";
            }
            else if (Hero.rank >= 3)
            {
                SpriteName = "bg02";
            }
            else
            {
                SpriteName = "bg01";
            }

            GameObject obj = GData.dataLoadManager.LoadObject("Data/" + SpriteName + "/" + SpriteName);
            if (obj != null)
            {
                UIAtlas atlas = obj.GetComponent<UIAtlas>();
                if (atlas != null)
                {
                    m_Background.atlas = atlas;
                    m_Background.spriteName = SpriteName;
                    m_Background.MakePixelPerfect();
                }
            }
        }

        string CombineIconAtlas = Hero.HeroData.pAtlas;
        string CombineIconName = Hero.HeroData.pSprite;
        // A colour variant for this hero, element and rank, when one exists, replaces the base
        // atlas and sprite; the head, the shadow and the walking figure all use the chosen pair.
        _COLORDATA_ ColorDate = _COLORDATA_.Range(Hero.heroID, Hero.element, Hero.rank);
        if (ColorDate != null)
        {
            CombineIconAtlas = ColorDate.pAtlas;
            CombineIconName = ColorDate.pSprite;
        }
		
        if(m_DetailHead != null)
        {
            m_DetailHead.atlas = GData.dataLoadManager.LoadObject(CombineIconAtlas).GetComponent<UIAtlas>();
            m_DetailHead.spriteName = CombineIconName + "head";
            m_DetailHead.MakePixelPerfect();
        }

        if (m_DetailShadow != null)
        {
            // The shadow copies the head's atlas and sprite, so it always shows the same portrait.
            m_DetailShadow.atlas = m_DetailHead.atlas;
            m_DetailShadow.spriteName = m_DetailHead.spriteName;
            m_DetailShadow.MakePixelPerfect();
        }

        if (m_Par != null)
        {
            Destroy(m_Par);
        }

        int ParNo;
        // Rank is capped at 6 before it picks the particle prefab, so every rank from 6 up shares
        // an effect.
        if (Hero.rank > 6)
        {
            ParNo = 6;
        }
        else
        {
            ParNo = Hero.rank;
        }

        // Example: rank 8 and element 2 give 590 + 6 + 20 = 616, loaded as "Data/par0616/par0616";
        // the "0000" format pads the index to four digits.
        int ParIndex = 590 + ParNo + Hero.element * 10;
        m_Par = GData.dataLoadManager.LoadObject("Data/par" + ParIndex.ToString("0000") + "/par" + ParIndex.ToString("0000"));
        if (m_Par != null)
        {
            m_Par = Instantiate(m_Par) as GameObject;
            m_Par.transform.parent = m_DetailHead.transform.parent;
            NGUITools.SetLayer(m_Par, m_DetailHead.gameObject.layer);
            // Offsets the effect by the negated x and y of the head's parent, which cancels the
            // parent's own offset within its container.
            m_Par.transform.localPosition = new Vector3(-m_DetailHead.transform.parent.localPosition.x, -m_DetailHead.transform.parent.localPosition.y, 0);
            foreach(ParticleSystem Ps in m_Par.GetComponentsInChildren<ParticleSystem>(true))
            {
                // Every child ParticleSystem, inactive ones included, gets a ParticleScaler.
                Ps.gameObject.AddComponent<ParticleScaler>();
            }
        }

        if(m_ShareBtn != null)
        {
            // The share button needs sharing to be open for the player, the global share flag and
            // a hero of rank 4 or more.
            m_ShareBtn.SetActive(GData.PlayerParams.FBShareIsOpen() && GData.g_bFBShare && (Hero.rank >= 4));
        }

        long AddMaxHP = 0;
        long AddAtk = 0;
        long AddResume = 0;
        if (HeroBook != null)
        {
            // Bonus percent is feeling / 300 in integer division, then applied to the stat:
            // feeling 900 and 1000 HP give 1000 * 3 / 100 = 30, shown as "1000(+30)"; any feeling
            // under 300 adds nothing.
            AddMaxHP = Hero.Attr.nMaxHP * (HeroBook.feeling / 300) / 100;
            AddAtk = Hero.Attr.nATK * (HeroBook.feeling / 300) / 100;
            AddResume = Hero.Attr.nResume * (HeroBook.feeling / 300) / 100;
        }

        m_DetailHeroIcon.SetData(Hero);
        // Stat titles come from string table entries with a colon added.
        m_DetailHPTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(484).pString + ":";
        m_DetailATKTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(485).pString + ":";
        m_DetailWISTitle.text = _GAMEDATA_<uint, _STRINGDATA_>.GetData(486).pString + ":";
        m_DetailCost.text = Hero.Cost.ToString();
        m_DetailLevel.text = Hero.level.ToString();
        if (HeroBook != null)
        {
            m_DetailFeeling.text = HeroBook.feeling.ToString();
            // A bonus is appended only when it is positive, so a zero bonus shows the plain stat.
            if(AddMaxHP > 0)
            {
                m_DetailHP.text = Hero.Attr.nMaxHP.ToString() + "(+" + AddMaxHP + ")";
            }
            else
            {
                m_DetailHP.text = Hero.Attr.nMaxHP.ToString();
            }
            if (AddAtk > 0)
            {
                m_DetailATK.text = Hero.Attr.nATK.ToString() + "(+" + AddAtk + ")";
            }
            else
            {
                m_DetailATK.text = Hero.Attr.nATK.ToString();
            }
            if (AddResume > 0)
            {
                m_DetailWIS.text = Hero.Attr.nResume.ToString() + "(+" + AddResume + ")";
            }
            else
            {
                m_DetailWIS.text = Hero.Attr.nResume.ToString();
            }
        }
        else
        {
            m_DetailFeeling.text = "0";
            m_DetailHP.text = Hero.Attr.nMaxHP.ToString();
            m_DetailATK.text = Hero.Attr.nATK.ToString();
            m_DetailWIS.text = Hero.Attr.nResume.ToString();
        }
		
        if(m_DetailHeroIntroduction != null)
        {
            m_DetailHeroIntroduction.text = Hero.HeroData.pComment;
        }

        if (Hero.PeculiarityData != null)
        {
            m_DetailPeculiarityName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(490).pString, Hero.PeculiarityData.pName);
            m_DetailPeculiarityExplain.text = Hero.PeculiarityData.pCommon;
        }
        else
        {
            m_DetailPeculiarityName.text = string.Empty;
            m_DetailPeculiarityExplain.text = string.Empty;
        }

        if (Hero.MagicData != null)
        {
            m_DetailSkillName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(491).pString, Hero.MagicData.pName);
            m_DetailSkillExplain.text = Hero.MagicData.pComment;
            m_DetailSkillLevel.text = "LV." + Hero.MagicData.cLevel.ToString();
        }
        else
        {
            m_DetailSkillName.text = string.Empty;
            m_DetailSkillExplain.text = string.Empty;
            m_DetailSkillLevel.text = string.Empty;
        }

        // On the first view of a hero with no book entry, a new entry is added, and each book
        // whose uOpenHero list contains this hero adds its id to the list. If any match, the panel
        // switches to the NEWPOINT page and shows those points. The feeling lookup above ran
        // before this add, so this first view has no bonus.
        if (m_OpenPointControl != null && !GData.PlayerParams.m_HeroBookList.ContainsKey(Hero.heroID))
        {
            GData.PlayerParams.m_HeroBookList.Add(Hero.heroID, DB_HEROBOOK_DATA.CreateHeroBook(Hero.heroID));

            List<uint> PointIDList = new List<uint>();

            List<_VESTIGESDATA_> BookList = GData.PlayerParams.GetBook();
            foreach (var Book in BookList)
            {
                if (System.Array.Exists(Book.uOpenHero, x => x == Hero.heroID))
                {
                    PointIDList.Add(Book.id);
                }
            }
            if (PointIDList.Count > 0)
            {
                m_NowScene = Scene.NEWPOINT;
                m_OpenPointControl.SetData(PointIDList.ToArray());
                m_OpenPointControl.gameObject.SetActive(true);
            }
        }

        if (m_SDWalk != null)
        {
            m_SDWalk.gameObject.SetActive(true);
            // The last argument is false only for hero id 1109.
            m_SDWalk.SetData(CombineIconAtlas, CombineIconName, Hero.heroID != 1109);
        }

        if (m_Lock != null)
        {
            // Locked heroes show sprite "0160" at the origin, unlocked ones "0161" offset by (15,
            // 5).
            if (Hero.IsLock())
            {
                m_Lock.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                m_Lock.spriteName = "0160";
                m_Lock.MakePixelPerfect();
            }
            else
            {
                m_Lock.gameObject.transform.localPosition = new Vector3(15f, 5f, 0f);
                m_Lock.spriteName = "0161";
                m_Lock.MakePixelPerfect();
            }
        }

        if (m_PuzzleSet != null)
        {
            m_PuzzleSet.SetData(Hero.HeroData.nPuzzle, Hero.type, true);
        }

        if (m_PowerCost != null)
        {
            m_PowerCost.gameObject.SetActive(true);
            // Formats string entry 268 with the hero's power cost; the base data overload hides
            // this label instead.
            m_PowerCost.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(268).pString, Hero.GetPowerCost());
        }
    }

    /// <summary>
    /// Fills only the name, portrait, shadow, introduction and walking figure from base hero data,
    /// with a fixed bg03 backdrop. Stats, skills and m_HeroData are left as they were, so handlers
    /// that read m_HeroData still see the previous record or null.
    /// </summary>
    public void SetData(_HERODATA_ HeroData)
    {
        if (HeroData == null)
        {
            return;
        }

        if (m_DetailName != null)
        {
            m_DetailName.text = HeroData.pName;
        }

        m_DetailHead.atlas = GData.dataLoadManager.LoadObject(HeroData.pAtlas).GetComponent<UIAtlas>();
        m_DetailHead.spriteName = HeroData.pSprite + "head";
        m_DetailHead.MakePixelPerfect();

        if (m_DetailShadow != null)
        {
            m_DetailShadow.atlas = m_DetailHead.atlas;
            m_DetailShadow.spriteName = m_DetailHead.spriteName;
            m_DetailShadow.MakePixelPerfect();
        }

        if (m_DetailHeroIntroduction != null)
        {
            m_DetailHeroIntroduction.text = HeroData.pComment;
        }

        if (m_SDWalk != null)
        {
            m_SDWalk.gameObject.SetActive(true);
            m_SDWalk.SetData(HeroData.pAtlas, HeroData.pSprite, HeroData.id != 1109);
        }

        if (m_Background != null)
        {
            string SpriteName = "bg03";
            GameObject obj = GData.dataLoadManager.LoadObject("Data/" + SpriteName + "/" + SpriteName);
            if (obj != null)
            {
                UIAtlas atlas = obj.GetComponent<UIAtlas>();
                if (atlas != null)
                {
                    m_Background.atlas = atlas;
                    m_Background.spriteName = SpriteName;
                    m_Background.MakePixelPerfect();
                }
            }
        }

        if (m_PowerCost != null)
        {
            m_PowerCost.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gated by m_MenuLock. "Talk" only releases the lock; "Back" runs and clears the close
    /// callback, hides the walking figure and deactivates the panel. Only these two names are
    /// handled.
    /// </summary>
    private void Leave(string NextWnd)
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;
        switch (NextWnd)
        {
            case "Talk":
                m_MenuLock = false;
                break;
            case "Back":
                if (m_Close != null)
                {
                    m_Close();
                }
                if (m_SDWalk != null)
                {
                    m_SDWalk.gameObject.SetActive(false);
                }
                m_Close = null;
                m_MenuLock = false;
                gameObject.SetActive(false);
                break;
        }
    }

    public void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Builds the confirmation from price entry 5, giving the action point cost and the feeling
    /// gain, with string entry 2701 as the template.
    /// </summary>
    public void TalkCheck()
    {
        if (m_HeroData == null)
        {
            return;
        }

        string Msg = string.Empty;

        _PRICEDATA_ PriceData = _GAMEDATA_<uint, _PRICEDATA_>.GetData(5);
        int CostAP = PriceData.GetCostAP();
        int AddValue = PriceData.GetFeelingIncrease();

        Msg = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2701).pString, CostAP.ToString(), AddValue.ToString());
        CommonAskWnd.CreateCommonYesNoWndWithNoTitle(Msg, TalkCheckOk, ChoseCancel);
    }

    /// <summary>
    /// Checks energy against the cost again at confirm time. When it is short, a notice window
    /// opens and nothing is sent; otherwise a talk request for the current hero is posted. True is
    /// returned in both cases.
    /// </summary>
    bool TalkCheckOk()
    {
        _PRICEDATA_ PriceData = _GAMEDATA_<uint, _PRICEDATA_>.GetData(5);
        if(PriceData.GetCostAP() > (int)GData.PlayerParams.GetEnergy())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(141).pString, ChoseCancel, ChoseCancel);
            return true;
        }

        NetworkTask.PostPacket(new C2M_TalkToHero() { hero = m_HeroData.heroID }, this);
        return true;
    }

    bool ChoseCancel()
    {
        return true;
    }

    private void Talk()
    {
        Leave("Talk");
    }

    /// <summary>
    /// Drag handler: a rightward drag beyond m_DragSpacing goes back from the introduction to the
    /// data page, and a leftward one goes the other way. Small drags and other pages are ignored.
    /// </summary>
    void OnDrag(Vector2 Delta)
    {
        if (Delta.x > m_DragSpacing && (m_NowScene == Scene.INTRODUCTION))
        {
            LeftClick();
        }
        else if (Delta.x < -m_DragSpacing && (m_NowScene == Scene.DATA))
        {
            RightClick();
        }
    }

    /// <summary>
    /// Activates the data page first so it is visible while the introduction slides out; DragEffect
    /// then hides the introduction.
    /// </summary>
    private void LeftClick()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        if (m_NowScene == Scene.INTRODUCTION)
        {
            m_DetailData.SetActive(true);
            StartCoroutine(DragEffect());
        }
    }

    /// <summary>
    /// Activates the introduction before it slides in from x=720; DragEffect hides the data page
    /// when the slide ends.
    /// </summary>
    private void RightClick()
    {
        if (m_MenuLock)
        {
            return;
        }
        m_MenuLock = true;

        if (m_NowScene == Scene.DATA)
        {
            m_DetailIntroduction.SetActive(true);
            StartCoroutine(DragEffect());
        }
    }

    /// <summary>
    /// Returns to the data page and hides the new point panel shown by SetData.
    /// </summary>
    void OpenPointClose()
    {
        m_NowScene = Scene.DATA;
        if (m_OpenPointControl != null)
        {
            m_OpenPointControl.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Works on m_HeroData: rank 5 and up gets stamp sprite "0520", rank 4 gets "0523", both with a
    /// par0110 burst under this panel and the stamp tween; lower ranks hide the stamp. m_IsRead is
    /// set even when there is no stamp widget.
    /// </summary>
    public void CheckRare()
    {
        if (m_IsRead)
        {
            return;
        }

        if (m_RareStamp != null)
        {
            if (m_HeroData.rank >= 5)
            {
                m_RareStamp.gameObject.SetActive(true);
                m_WhiteLight.gameObject.SetActive(true);

                // The effect sits at z -4 so it draws in front of the panel, scaled 1.5 in x and
                // y.
                ParticleEmitter Par = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0110/par0110"))).GetComponent<ParticleEmitter>();
                Par.gameObject.AddComponent<ParticleScaler>();
                Par.transform.parent = gameObject.transform;
                Par.gameObject.layer = gameObject.layer;
                Par.transform.localPosition = new Vector3(0f, 0f, -4f);
                Par.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

                m_Rare.spriteName = "0520";

                StartCoroutine(StampEffect());
            }
            else if (m_HeroData.rank >= 4)
            {
                m_RareStamp.gameObject.SetActive(true);
                m_WhiteLight.gameObject.SetActive(true);

                ParticleEmitter Par = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0110/par0110"))).GetComponent<ParticleEmitter>();
                Par.gameObject.AddComponent<ParticleScaler>();
                Par.transform.parent = gameObject.transform;
                Par.gameObject.layer = gameObject.layer;
                Par.transform.localPosition = new Vector3(0f, 0f, -4f);
                Par.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

                m_Rare.spriteName = "0523";

                StartCoroutine(StampEffect());
            }
            else
            {
                m_RareStamp.gameObject.SetActive(false);
                m_WhiteLight.gameObject.SetActive(false);
            }
        }

        m_IsRead = true;
    }

    /// <summary>
    /// Asks the owner to flip the lock state through m_LockFunc.
    /// </summary>
    private void Lock()
    {
        if (m_LockFunc != null)
        {
            m_LockFunc(m_HeroData, !m_HeroData.IsLock());
        }
    }

    /// <summary>
    /// Fills the large puzzle view with the hero's puzzle and type, and labels it with the comment
    /// of the hero's puzzle skill, or an empty string when that skill has no entry.
    /// </summary>
    void PuzzleOpen()
    {
        if (m_PuzzleDetail != null)
        {
            m_PuzzleDetail.SetData(m_HeroData.HeroData.nPuzzle, m_HeroData.type, false);
            m_PuzzleDetail.SetType(m_HeroData.type);
            _MAGICDATA_ MagicData = _GAMEDATA_<uint, _MAGICDATA_>.GetData(m_HeroData.puzzle_skill);
            m_PuzzleName.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(139).pString, MagicData != null ? MagicData.pComment : string.Empty);
        }
    }

    void PuzzleClose()
    {
        if (m_PuzzleDetail != null)
        {
            m_PuzzleDetail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Type 1 shows the line at m_Dialog with voice m_Dialog + 9; type 2 a random line from string
    /// entries 2601–2699 with voice 1; type 3 the gift line with voice 1. When the hero has no
    /// dialog entry, or the type is another value, an empty dialog is still opened.
    /// </summary>
    public void OnDialog(byte DialogType)
    {
        _DIALOGDATA_ DialogData = new _DIALOGDATA_();

        _FDIALOGDATA_ FDialogData = _GAMEDATA_<uint, _FDIALOGDATA_>.GetData(m_HeroData.heroID);
        if (FDialogData != null)
        {
            string CombineIconAtlas = m_HeroData.HeroData.pAtlas;
            string CombineIconName = m_HeroData.HeroData.pSprite;
            _COLORDATA_ ColorDate = _COLORDATA_.Range(m_HeroData.heroID, m_HeroData.element, m_HeroData.rank);
            if (ColorDate != null)
            {
                CombineIconAtlas = ColorDate.pAtlas;
                CombineIconName = ColorDate.pSprite;
            }

            AudioClip VoiceClip = null;
            switch (DialogType)
            {
                case 1:

                    DialogData.pName = FDialogData.pName;
                    DialogData.pText = FDialogData.pDialog[m_Dialog];
                    DialogData.nPos = 3;
                    DialogData.pAtlas = CombineIconAtlas;
                    DialogData.pSprite = CombineIconName;

                    VoiceClip = GData.PlayerParams.GetHeroVoiceClip(m_HeroData.HeroData.id, m_Dialog + 9);
                    if (VoiceClip != null)
                    {
                        NGUITools.PlaySound(VoiceClip);
                    }
                    break;

                case 2:

                    DialogData.pName = FDialogData.pName;
                    DialogData.nPos = 3;
                    DialogData.pAtlas = CombineIconAtlas;
                    DialogData.pSprite = CombineIconName;

                    List<_STRINGDATA_> Touch = _GAMEDATA_<uint, _STRINGDATA_>.RangeData(2601, 2699);
                    // Picks an index from 0 to Count - 1 of the touch lines found in that id
                    // range.
                    int Index = Utility.GetRandomInt(0, Touch.Count - 1);
                    DialogData.pText = Touch[Index].pString;

                    VoiceClip = GData.PlayerParams.GetHeroVoiceClip(m_HeroData.HeroData.id, 1);
                    if (VoiceClip != null)
                    {
                        NGUITools.PlaySound(VoiceClip);
                    }
                    break;

                case 3:

                    DialogData.pName = FDialogData.pName;
                    DialogData.nPos = 3;
                    DialogData.pAtlas = CombineIconAtlas;
                    DialogData.pSprite = CombineIconName;
                    DialogData.pText = FDialogData.pGift;

                    VoiceClip = GData.PlayerParams.GetHeroVoiceClip(m_HeroData.HeroData.id, 1);
                    if (VoiceClip != null)
                    {
                        NGUITools.PlaySound(VoiceClip);
                    }
                    break;
            }
        }

        DialogWnd.CreateDialogWnd(new List<_DIALOGDATA_>(new _DIALOGDATA_[1] { DialogData }), false);
    }

    /// <summary>
    /// The item list prefab is instantiated once, parented here and linked back to this panel;
    /// later calls reuse it.
    /// </summary>
    public void OnGift()
    {
        m_NowScene = Scene.GIFT;
        if (m_ItemListControl == null)
        {
            m_ItemListControl = (Instantiate(Resources.Load("THSGUIEx/HeroWnd/06_ItemList")) as GameObject).GetComponent<ItemListControl>();
            m_ItemListControl.gameObject.transform.parent = transform;
            m_ItemListControl.m_HeroDetail = this;
        }
        m_ItemListControl.GiftOpen();
    }

    public void Combine()
    {
        if (m_CombineHeroFunc != null)
        {
            m_CombineHeroFunc(m_HeroData);
        }
    }

    /// <summary>
    /// Builds a tagged message from string entries 670 and 672, filled with the player's name and
    /// the hero's rank and name, then captures the screen and calls FaceBookInterface.Share. It
    /// ends before its first yield, so all the work happens on the first step.
    /// </summary>
    public IEnumerator ShareToFB()
    {
        string message = "#" + _GAMEDATA_<uint, _STRINGDATA_>.GetData(670).pString + "#" + string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(672).pString, GData.PlayerParams.m_pName, m_HeroData.rank, m_HeroData.HeroData.pName);
        SocialInterface.CaptureScreenAndShare(message);
        FaceBookInterface.Share();
        yield break;
    }

    /// <summary>
    /// Slides the introduction between x=720 and x=0 over m_fMoveSpeed seconds: from the data page
    /// it slides in, otherwise out. With a duration of 0.1, at 0.05 s the factor is 0.5 and x is
    /// 360. It then snaps to the end point, swaps page visibility and arrows, flips m_NowScene and
    /// releases m_MenuLock.
    /// </summary>
    private IEnumerator DragEffect()
    {
        Vector3 MoveDis = new Vector3(720, m_DetailIntroduction.transform.localPosition.y, m_DetailIntroduction.transform.localPosition.z);
        Vector3 StartPos = new Vector3(0, m_DetailIntroduction.transform.localPosition.y, m_DetailIntroduction.transform.localPosition.z);
        float fStartTime = Time.time;
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
            m_DetailIntroduction.transform.localPosition = Vector3.Lerp(m_NowScene == Scene.DATA ? MoveDis : StartPos, m_NowScene == Scene.DATA ? StartPos : MoveDis, fFactor);
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact end point, since the last frame of the loop stops short of factor 1.
        m_DetailIntroduction.transform.localPosition = (m_NowScene == Scene.DATA) ? StartPos : MoveDis;

        if (m_NowScene == Scene.DATA)
        {
            m_NowScene = Scene.INTRODUCTION;
            m_DetailData.SetActive(false);
            m_DetailLeftBtn.SetActive(true);
            m_DetailRightBtn.SetActive(false);
        }
        else
        {
            m_NowScene = Scene.DATA;
            m_DetailIntroduction.SetActive(false);
            m_DetailLeftBtn.SetActive(false);
            m_DetailRightBtn.SetActive(true);
        }
        m_MenuLock = false;
    }

    /// <summary>
    /// 取文本实际长度
    /// </summary>
    /// <param name="Text"></param>
    /// <returns></returns>
    private int GetTextLength(string Text)
    {
        // Counts ASCII characters as 1 and all others as 2, so "AB中" gives 4; TextRunEffect
        // compares this width against 42.
        char[] CharList = Text.ToCharArray();
        int Len = 0;
        foreach (char ch in CharList)
        {
            if (ch <= 127)//表示是英文；
                Len += 1;
            else
                Len += 2;
        }

        return Len;
    }

    /// <summary>
    /// 文本走马灯效果
    /// </summary>
    /// <param name="Text">文本显示对象</param>
    /// <param name="StartPos">文本移动起始位置</param>
    /// <returns></returns>
    private IEnumerator TextRunEffect(UILabel Text, Vector3 StartPos)
    {
        // Scrolls only labels wider than 42 units by that measure, repeating while the panel stays
        // active. Each cycle waits 3 s, slides left until the overflow is gone, waits 3 s, then
        // sweeps from x=330 to x=-240 over 1 s before returning to the rest position.
        while (this.gameObject.activeSelf && GetTextLength(Text.text) > 42)
        {
            float StartTime = Time.time;
            while (Time.time - StartTime < 3f && this.gameObject.activeSelf)
            {
                yield return null;
            }

            int StringLength = GetTextLength(Text.text);
            // Slide distance is half the label's x scale per unit of overflow: a width of 62 at
            // scale 20 gives (62 - 42) * 20 * 0.5 = 200, taking 400 frames at speed 0.5.
            float AddDistance = ((StringLength - 42) * Text.transform.localScale.x * 0.5f);
            float StartDistance = m_MarqueeSpeed;
            while (StartDistance < AddDistance && this.gameObject.activeSelf)
            {
                Text.gameObject.transform.localPosition = StartPos - new Vector3(StartDistance, 0f, 0f);
                StartDistance += m_MarqueeSpeed;
                // Clamping keeps the last step from passing the end point.
                if (StartDistance > AddDistance)
                {
                    StartDistance = AddDistance;
                }
                yield return null;
            }
            Text.gameObject.transform.localPosition = StartPos - new Vector3(AddDistance, 0f, 0f);

            StartTime = Time.time;
            while (Time.time - StartTime < 3f && this.gameObject.activeSelf)
            {
                yield return null;
            }
            Text.gameObject.transform.localPosition = new Vector3(330f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z);
            StartTime = Time.time;
            while (Time.time - StartTime < 1f && this.gameObject.activeSelf)
            {
                Text.gameObject.transform.localPosition = Vector3.Lerp(new Vector3(330f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z), new Vector3(-240f, Text.gameObject.transform.localPosition.y, Text.gameObject.transform.localPosition.z), (Time.time - StartTime) / 1f);
                yield return null;
            }
            Text.gameObject.transform.localPosition = StartPos;
        }

        // Also reached at once for short text, so short labels stay at their rest position.
        Text.gameObject.transform.localPosition = StartPos;
    }

    /// <summary>
    /// Turning the tweens on plays them; the loop waits until both have turned their enabled flag
    /// off, then hides the white light while the stamp stays visible.
    /// </summary>
    private IEnumerator StampEffect()
    {
        m_WhiteLight.enabled = true;
        m_RareStamp.enabled = true;

        while (m_WhiteLight.enabled || m_RareStamp.enabled)
        {
            yield return null;
        }
        
        m_WhiteLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys any existing panel immediately, then returns null when the parent or hero is null.
    /// Otherwise it loads the "THSGUIEx/HeroWnd/HeroDetail" prefab; when that has no HeroDetail
    /// component, the object is destroyed and null is returned.
    /// </summary>
    public static HeroDetail Create(Transform parentTransform, DB_HERO_DATA hero, CloseEvent closFun)
    {
        if (m_Self != null)
        {
            if (m_Self.gameObject != null)
            {
                DestroyImmediate(m_Self.gameObject);
            }
            m_Self = null;
        }

        if (parentTransform == null || hero == null)
        {
            return null;
        }

        GameObject go = Create(parentTransform, "THSGUIEx/HeroWnd/", typeof(HeroDetail).Name);
        if (go != null)
        {
            m_Self = go.GetComponent<HeroDetail>();
            if (m_Self == null)
            {
                Destroy(go);
            }
            else
            {
                // The object is activated before StartTextRun because Unity starts coroutines only
                // on active objects, and SetData runs first so the marquee measures the final
                // texts.
                go.SetActive(true);
                m_Self.SetData(hero);
                m_Self.StartTextRun();
                m_Self.m_Close = closFun;
                //隐藏可视角色
                GData.m_CameraMain.gameObject.SetActive(false);
            }
        }
        return m_Self;
    }
}
