/*
 * Shows the post-battle result window. CreateCalculationWnd spawns it and hands it the battle
 * result, and Start runs the Calculation coroutine. That coroutine lays out rewards, drop chests
 * and the friend panel, then steps through stages held in m_nStep. OnPress moves to the next stage
 * on each press, and the treasure callbacks open the chests one after another. End leaves the
 * window through a Switching transition, and OnDestroy turns the cameras and main-screen music
 * back on.
 */
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.Tasks.Base;
using UnityEngine;

public class CalculationWnd : MonoBehaviour
{
    // Instance
    public static CalculationWnd g_Instance;
    // Main Control
    public GameObject m_PageCalculation;
    public GameObject m_PageFriend;
    public GameObject m_FriendInviteTip;
    public GameObject m_FriendCalBG1;
    public GameObject m_FriendCalBG2;
    public GameObject m_Buttons;
    public GameObject m_Enter;
    public GameObject m_Back;
    public GameObject m_Over;
    public GameObject m_LeveUp;
    public GameObject m_ExActive; //兑换码奖励标记
    public HeroDetail m_HeroDetail;
    /// <summary>
    /// Press target for OnPress; it is turned off while chests open in stage 5 so a press cannot
    /// skip the chain, and turned on again once the last chest is done.
    /// </summary>
    public BoxCollider m_BoxCollider;
    // From Protocol
    public UILabel m_VestigesName;
    public UILabel m_PointName;
    public UILabel m_Money;
    public UILabel m_Exp;
    public UILabel m_NextExp;
    public UILabel m_PVPAddScore;
    /// <summary>
    /// Only the x scale of this sprite changes; it is the starting scale multiplied by the level
    /// progress rate, so the prefab's own scale counts as a full bar.
    /// </summary>
    public UISprite m_ExpBar;
    /// <summary>
    /// Slots that drop chests are parented to, in order; the number of slots caps how many drop
    /// entries are even looked at.
    /// </summary>
    public Transform[] m_DropIcon;
    public MateSelect m_Mate;
    public UILabel m_NowPoint;
    public UILabel m_GetPoint;
    public GameObject m_NewAwardEffect;
    public UISprite m_BigTreasure;
    public GameObject m_NewAward;
    public UISprite m_NewAwardPic;
    public UISpriteAnimation m_NewAwardPicAnime;

    // NewAward
    public float m_BigTreasureSpeed = 0.3f;
    public float m_TreasureSpeed = 0.5f;


    /// <summary>
    /// True when the relic id is 5000; it turns on the PVP score label and keeps the friend page
    /// from opening.
    /// </summary>
    public bool IsPVP=false;


    protected M2C_BattleResult m_Protocol;
    /// <summary>
    /// Stage counter shared by the Calculation coroutine, OnPress and TreasureEndEvent: 1 animates
    /// exp, 3 shows level-up, 4 waits before chests, 5 opens chests, 6 waits after them, 7 leaves;
    /// each stage loop ends as soon as another method changes the value.
    /// </summary>
    public int m_nStep;

    /// <summary>
    /// Chests in display order; m_TreasureOpenCounter is the index of the next one TreasureEndEvent
    /// will open.
    /// </summary>
    protected List<TreasureControl> m_Treasures = new List<TreasureControl>();
    protected int m_TreasureOpenCounter=0;

    /// <summary>
    /// Hero most recently passed to NewAward, used by the reward effect and the hero detail panel;
    /// m_ItemData is only ever cleared here.
    /// </summary>
    protected DB_HERO_DATA m_HeroData;
    protected DB_ITEM_DATA m_ItemData;

    protected MainScreenControll m_MainScreenControll;

    public static void CreateCalculationWnd(M2C_BattleResult protocol,MainScreenControll MainsScreen)
    {
        // Unity calls Awake during Instantiate, before any fields below are set, while Start (and
        // so Calculation) runs later, so m_Protocol is assigned by the time it is read.
        g_Instance =
            ((GameObject)
             Object.Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/BattleWnd/CalculationWnd")))
            .GetComponent<CalculationWnd>();
        g_Instance.transform.parent = GData.m_MainPanel.transform;

        g_Instance.m_PageCalculation.SetActive(true);
        g_Instance.m_VestigesName.text = protocol.VestigesData.pBookName;
        g_Instance.m_PointName.text = protocol.PointData.pName;

        g_Instance.m_Protocol = protocol;
        g_Instance.IsPVP = protocol.VestigesData.id == 5000;//PVP遗迹

        g_Instance.m_MainScreenControll = MainsScreen;
    }
	
    private void Awake()
    {
        GData.m_CameraMain.gameObject.SetActive(false);
        GData.m_CameraBattle.gameObject.SetActive(false);

        // The award popup starts almost invisible; GetNewAwardEffect grows it to full size.
        m_NewAward.transform.localScale = new Vector3(0.01f, 0.01f, 1);
    }
	
    private void Start()
    {
        StartCoroutine(Calculation());
    }
	
    private void OnDestroy()
    {
        GData.m_CameraMain.gameObject.SetActive(true);
        GData.m_CameraList.gameObject.SetActive(true);
        GData.m_CameraBattle.gameObject.SetActive(true);
        MainScreenControll.g_Instance.OnMusic();
    }
	
    public void OnMusic()
    {
        NGUITools.PlayMusic(GData.dataLoadManager.LoadAsAudioClip("Data/mus10"));
    }
	
    private IEnumerator Calculation()
    {
        // Exp before the battle is the new total minus what was gained, e.g. 5200 total with 700
        // gained gives 4500.
        long oldexp = m_Protocol.resources.exp - m_Protocol.exp;
        byte oldlevel = _EXPDATA_.g_PlayerExp.FindLevel(oldexp);
        byte Nowlevel = _EXPDATA_.g_PlayerExp.FindLevel(m_Protocol.resources.exp);
        Vector3 scale = m_ExpBar.transform.localScale;
        // The reward badge for a redeem code is shown only when the protocol carries a non-empty
        // serial number.
        m_ExActive.SetActive(m_Protocol.SerialNumber!=string.Empty);
        m_ExpBar.transform.localScale = Vector3.Scale(scale, new Vector3(_EXPDATA_.g_PlayerExp.GetExpRate(oldlevel, oldexp), 1, 1));
        m_Money.text = "0";
        m_Exp.text = "0";
        // Exp still needed, e.g. 6000 needed for the next level minus 4500 held shows 1500.
        m_NextExp.text = (_EXPDATA_.g_PlayerExp.GetExp((byte)(oldlevel + 1)) - oldexp).ToString();


        // 获取PVP积分

        m_PVPAddScore.gameObject.SetActive(IsPVP);
        // String 1420 is a format template that takes the score gained.
        if (IsPVP)
        {
            m_PVPAddScore.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1420).pString, m_Protocol.PVPAddScore.ToString());
        }


        // drop_heros mixes positive hero ids and item ids stored as negatives (zero falls to the
        // item side); each is looked up in the player's own collections, and ids not found there
        // are left out.
        List<DB_HERO_DATA> DropHeros = new List<DB_HERO_DATA>();
        List<DB_ITEM_DATA> DropItems = new List<DB_ITEM_DATA>();
        foreach (long HeroID in m_Protocol.drop_heros)
            if (HeroID > 0)
            {
                DB_HERO_DATA Hero = new DB_HERO_DATA();
                if (GData.PlayerParams.m_Heros.TryGetValue(HeroID, out Hero))
                    DropHeros.Add(Hero);
            }
            else
            {
                DB_ITEM_DATA Item = new DB_ITEM_DATA();
                if (GData.PlayerParams.m_Items.TryGetValue(-HeroID, out Item))
                    DropItems.Add(Item);
            }

        List<uint> ShowHeros = new List<uint>();
        List<uint> ShowItems = new List<uint>();
        var herocount = 0;
        int itemcount = 0;
        int TreasureCount = 0;
        // Second pass over the raw list: herocount and itemcount follow the position in the
        // resolved lists, while TreasureCount only grows when a chest is made, so it never passes
        // i and always points at a valid slot.
        for (var i = 0; i < m_Protocol.drop_heros.Length && i < m_DropIcon.Length; ++i)
            if (m_Protocol.drop_heros[i] > 0)
            {
                // Duplicates share one chest: a hero type already shown is skipped, but the
                // counter still moves on.
                if (herocount < DropHeros.Count && !ShowHeros.Contains(DropHeros[herocount].heroID))
                {
                    TreasureControl go =
                        ((GameObject)
                         Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/BattleWnd/Treasure")))
                        .GetComponent<TreasureControl>();
                    go.gameObject.transform.parent = m_DropIcon[TreasureCount];
                    go.transform.localPosition = Vector3.zero;
                    go.m_EndEventFunc = TreasureEndEvent;
                    go.m_HeroDetailFunc = NewAward;
                    go.m_Hero = DropHeros[herocount];
                    go.m_Type = TreasureControl.Type.hero;
                    // The count is every resolved drop with the same type; e.g. two hero entries
                    // with the same heroID plus one item give a hero chest marked 2 and an item
                    // chest marked 1.
                    go.m_Number.text =DropHeros.FindAll(x => x.heroID == DropHeros[herocount].heroID).Count.ToString();
                    TreasureCount++;
                    ShowHeros.Add(DropHeros[herocount].heroID);
                    m_Treasures.Add(go);
                }
                herocount++;
            }
            else
            {
                // Item chests get no hero-detail callback, so they only take part in the open
                // chain.
                if (itemcount < DropItems.Count && !ShowItems.Contains(DropItems[itemcount].ItemID))
                {
                    TreasureControl go =
                        ((GameObject)
                         Instantiate(GData.dataLoadManager.LoadObject("THSGUIEx/BattleWnd/Treasure")))
                        .GetComponent<TreasureControl>();
                    go.gameObject.transform.parent = m_DropIcon[TreasureCount];
                    go.transform.localPosition = Vector3.zero;
                    go.m_EndEventFunc = TreasureEndEvent;
                    go.m_Item = DropItems[itemcount];
                    go.m_Type = TreasureControl.Type.item;
                    go.m_Number.text =DropItems.FindAll(x => x.ItemID == DropItems[itemcount].ItemID).Count.ToString();
                    TreasureCount++;
                    ShowItems.Add(DropItems[itemcount].ItemID);
                    m_Treasures.Add(go);
                }
                itemcount++;
            }
        // With no friend data the friend widgets keep their prefab layout.
        if (m_Protocol.Friend == null)
        {
        }
        else
            if (m_Protocol.Friend.pUserID != string.Empty)
            {
                // A non-empty user id sets the compact layout: buttons at y -200, backgrounds 550
                // high, reputation gain 10, and only the finish button.
                m_Mate.SetData(m_Protocol.Friend);
                m_FriendInviteTip.SetActive(false);
                m_Buttons.transform.localPosition = new Vector3(m_Buttons.transform.localPosition.x, -200,
                    m_Buttons.transform.localPosition.z);
                m_NowPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(178).pString, GData.PlayerParams.GetReputation());
                m_GetPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(177).pString, 10);
                m_FriendCalBG1.transform.localScale = new Vector3(m_FriendCalBG1.transform.localScale.x, 550,
                    m_FriendCalBG1.transform.localScale.z);
                m_FriendCalBG2.transform.localScale = new Vector3(m_FriendCalBG2.transform.localScale.x, 550,
                    m_FriendCalBG2.transform.localScale.z);
                m_Back.SetActive(false);
                m_Enter.SetActive(false);
                m_Over.SetActive(true);
            }
            else
            {
                // An empty user id sets the taller layout: buttons at y -255, backgrounds 605
                // high, reputation gain 5, with the back and enter buttons instead of finish.
                m_Mate.SetData(m_Protocol.Friend);
                m_Buttons.transform.localPosition = new Vector3(m_Buttons.transform.localPosition.x, -255,
                    m_Buttons.transform.localPosition.z);
                m_NowPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(178).pString, GData.PlayerParams.GetReputation());
                m_GetPoint.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(177).pString, 5);
                m_FriendCalBG1.transform.localScale = new Vector3(m_FriendCalBG1.transform.localScale.x, 605,
                    m_FriendCalBG1.transform.localScale.z);
                m_FriendCalBG2.transform.localScale = new Vector3(m_FriendCalBG2.transform.localScale.x, 605,
                    m_FriendCalBG2.transform.localScale.z);
                m_Back.SetActive(true);
                m_Enter.SetActive(true);
                m_Over.SetActive(false);
            }
        // Animations wait until the scene transition object is gone, so they play while visible.
        while (Switching.g_Instance != null)
        {
            yield return null;
        }
        // From here a press moves m_nStep to 2, which ends the exp animation early and jumps to
        // the final values.
        m_nStep = 1;

        float cost;
        // Duration grows with the share of the old level gained: gaining 3000 where the level
        // spans 1000 gives 1.5 s, gaining 200 gives 0.1 but is raised to 0.5 s; if the next
        // threshold is not above the current one the animation is skipped.
        if (_EXPDATA_.g_PlayerExp.GetExp((byte)(oldlevel + 1)) > _EXPDATA_.g_PlayerExp.GetExp(oldlevel))
            cost =
                Mathf.Max(
                    0.5f,
                    (m_Protocol.exp*0.5f/
                    ((float)
                     (_EXPDATA_.g_PlayerExp.GetExp((byte) (oldlevel + 1)) - _EXPDATA_.g_PlayerExp.GetExp(oldlevel)))));
        else
            cost = 0;
        float Start = Time.time;
        while ((Time.time - Start < cost) && m_nStep == 1)
        {
            float time = (Time.time - Start)/cost;
            // Interpolates total exp and finds its level again each frame, so the bar can wrap
            // past a level boundary while it fills.
            long exp = (long) Mathf.Lerp(oldexp, m_Protocol.resources.exp, time);
            var level = _EXPDATA_.g_PlayerExp.FindLevel(exp);
            m_ExpBar.transform.localScale = Vector3.Scale(scale,
                new Vector3(_EXPDATA_.g_PlayerExp.GetExpRate(level, exp), 1, 1));
            m_Money.text = (m_Protocol.money * time).ToString("F0");
            m_Exp.text = (m_Protocol.exp*time).ToString("F0");
            m_NextExp.text = (_EXPDATA_.g_PlayerExp.GetExp((byte) (level + 1)) - exp).ToString();
            yield return null;
        }
        {
            // Always writes the exact final values, because the loop stops on the last frame
            // before t reaches 1 or on an early press.
            byte level = _EXPDATA_.g_PlayerExp.FindLevel(m_Protocol.resources.exp);
            m_ExpBar.transform.localScale = Vector3.Scale(scale,
                new Vector3(_EXPDATA_.g_PlayerExp.GetExpRate(level, m_Protocol.resources.exp), 1, 1));
            m_Money.text = m_Protocol.money.ToString();
            m_Exp.text = m_Protocol.exp.ToString();
            m_NextExp.text = (_EXPDATA_.g_PlayerExp.GetExp((byte) (level + 1)) - m_Protocol.resources.exp).ToString();
        }
        m_nStep = 2;

        // Chooses the next stage: a level change shows the level-up banner, otherwise any chests
        // wait for a press, otherwise the window waits for the final press.
        if (oldlevel != Nowlevel)
            m_nStep = 3;
        else
            if (m_Treasures.Count > 0)
                m_nStep = 4;
            else
                m_nStep = 6;

        // Turned on even when there is no level-up; the loops below are skipped then, and the
        // banner is turned off again before the chest stage.
        m_LeveUp.SetActive(true);
        Start = Time.time;
        // Banner grows from 0.01 to full size over 0.5 s, then waits for a press that moves the
        // stage on to 4.
        while (((Time.time - Start) < 0.5f) && m_nStep == 3)
        {
            float time = (Time.time - Start)/0.5f;
            m_LeveUp.transform.localScale = Vector3.Lerp(new Vector3(0.01f, 0.01f, 1), new Vector3(1, 1, 1), time);
            yield return null;
        }
        m_LeveUp.transform.localScale = new Vector3(1, 1, 1);
        while (m_nStep == 3)
        {
            yield return null;
        }
        m_LeveUp.SetActive(false);

        // Leaving level-up with no chests goes straight to the final wait.
        if (m_Treasures.Count <= 0)
            m_nStep = 6;
        while (m_nStep == 4)
        {
            yield return null;
        }
        // A press in stage 4 gives 5; the collider is turned off and the chain starts by opening
        // the first chest.
        if (m_nStep == 5)
        {
            m_BoxCollider.enabled = false;
            m_TreasureOpenCounter = 0;
            TreasureEndEvent();
        }
        // Stage 5 ends only when TreasureEndEvent runs out of chests and sets 6.
        while (m_nStep == 5)
        {
            yield return null;
        }
        while (m_nStep == 6)
        {
            yield return null;
        }
        // Reached after the press in stage 6; friends outside PVP get the friend page, where
        // SendInvite or End closes the window.
        if (m_nStep == 7)
        {
            m_PageCalculation.SetActive(false);
            if (m_Protocol.Friend != null && (m_Protocol.Friend.lUniqueID != 0 && !IsPVP))
                m_PageFriend.SetActive(true);
            else
                End();
        }
    }
	
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Each press moves one stage, capped at 7.
            if (m_nStep >= 7)
                m_nStep = 7;
            else
                m_nStep = m_nStep + 1;
        }
    }
	
    private void End()
    {
        // The transition is created before this object is destroyed; the main screen gets the
        // point results from the protocol.
        Switching.CreateSwitching();
        m_MainScreenControll.CalculationOver(m_Protocol.point, m_Protocol.point_record);
        Destroy(gameObject);
        // Asset unloading and garbage collection happen here, so the main screen is told not to do
        // its own unload.
        m_MainScreenControll.m_bNeedUnloadAssets = false;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
	
    private void SendInvite()
    {
        // Message 20006 carries the player's invite id, name, leader and level to the friend id;
        // the window closes whether or not anything was sent.
        if (m_Protocol.Friend.pFriendID != string.Empty)
        {
            C2M_AddFriendApply Protocol = new C2M_AddFriendApply();
            Protocol.invitee_id = m_Protocol.Friend.pFriendID;
            Protocol.invite_id = GData.PlayerParams.m_pInviteId;
            Protocol.invite_name = GData.PlayerParams.m_pName;
            Protocol.invite_leader = GData.PlayerParams.m_lLeader;
            Protocol.invite_level = GData.PlayerParams.m_cLevel;
            GData.PostMessage(TaskType.NetworkTask, 20006, Protocol);
        }
        End();
    }
	

    private void TreasureEndEvent()
    {
        // Each chest calls this back when it finishes, so chests open one at a time; after the
        // last one the final wait starts and presses work again.
        if (m_TreasureOpenCounter < m_Treasures.Count)
        {
            m_Treasures[m_TreasureOpenCounter].SendMessage("Open");
            m_TreasureOpenCounter++;
        }
        else
        {
            m_nStep = 6;
            m_BoxCollider.enabled = true;
        }
    }
	
    private void NewAward(DB_HERO_DATA Hero)
    {
        // Chests call this through m_HeroDetailFunc; with no hero the chain simply goes on.
        if (Hero != null)
        {
            m_HeroData = Hero;
            m_ItemData = null;
            m_NewAwardEffect.SetActive(true);
            // Started by name so HeroDetailOpen can stop it with StopCoroutine by the same name.
            StartCoroutine("GetNewAwardEffect");
        }
        else
            TreasureEndEvent();
    }
	
    private void HeroDetailOpen()
    {
        // Stops the reward effect wherever it is and hides it; the detail panel's close callback
        // goes back into the chest chain.
        StopCoroutine("GetNewAwardEffect");
        m_NewAwardEffect.SetActive(false);
        if (m_HeroData != null)
        {
            GData.m_CameraForeground.gameObject.SetActive(false);
            m_HeroDetail.gameObject.SetActive(true);
            m_HeroDetail.m_Close = HeroDetailClose;
            m_HeroDetail.SetData(m_HeroData);
            m_HeroDetail.StartTextRun();
        }
    }
	
    private void HeroDetailClose()
    {
        // The foreground camera hidden for the detail panel comes back, then the next chest opens.
        GData.m_CameraForeground.gameObject.SetActive(true);
        TreasureEndEvent();
    }
	
    private IEnumerator GetNewAwardEffect()
    {
        // Every pose is reset first, since the effect can run again for each hero chest.
        float Start = Time.time;
        m_BigTreasure.spriteName = "0152";
        m_BigTreasure.gameObject.transform.localPosition = new Vector3(0, 800, 0);
        m_NewAward.SetActive(false);
        m_NewAward.transform.localPosition = new Vector3(0, 0, 0);
        m_NewAward.transform.localScale = new Vector3(0.01f, 0.01f, 1);

        if (m_HeroData != null)
        {
            var pAtlas = m_HeroData.HeroData.pAtlas;
            var pSprite = m_HeroData.HeroData.pSprite;
            
            // A color entry matching hero, element and rank replaces the default atlas and sprite.
            var color = _COLORDATA_.Range(m_HeroData.heroID, m_HeroData.element, m_HeroData.rank);
            if (color != null)
            {
                pAtlas = color.pAtlas;
                pSprite = color.pSprite;
            }
            m_NewAwardPic.atlas =
                GData.dataLoadManager.LoadObject(pAtlas).GetComponent<UIAtlas>();
        m_NewAwardPicAnime.namePrefix = pSprite + "fight";
        }
        // The big chest drops from y 800 to -143, then runs three scale phases and ends at its
        // starting size, 4 × m_BigTreasureSpeed in total (1.2 s at 0.3).
        while ((Time.time - Start) < m_BigTreasureSpeed)
        {
            m_BigTreasure.gameObject.transform.localPosition = Vector3.Lerp(new Vector3(25, 800, -1),
                new Vector3(25, -143, -1), (Time.time - Start)/m_BigTreasureSpeed);
            yield return null;
        }
        // Each phase snaps to its end value, because the last frame inside the loop is always
        // short of 1.
        m_BigTreasure.gameObject.transform.localPosition = new Vector3(25, -143, -1);
        Start = Time.time;
        while ((Time.time - Start) < m_BigTreasureSpeed)
        {
            m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(270, 221, 1),
                new Vector3(380, 155, 1), (Time.time - Start)/m_BigTreasureSpeed);
            yield return null;
        }
        m_BigTreasure.gameObject.transform.localScale = new Vector3(380, 155, 1);
        Start = Time.time;
        while ((Time.time - Start) < m_BigTreasureSpeed)
        {
            m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(380, 155, 1),
                new Vector3(215, 320, 1), (Time.time - Start)/m_BigTreasureSpeed);
            yield return null;
        }
        m_BigTreasure.gameObject.transform.localScale = new Vector3(215, 320, 1);
        Start = Time.time;
        while ((Time.time - Start) < m_BigTreasureSpeed)
        {
            m_BigTreasure.gameObject.transform.localScale = Vector3.Lerp(new Vector3(215, 320, 1),
                new Vector3(270, 221, 1), (Time.time - Start)/m_BigTreasureSpeed);
            yield return null;
        }
        m_BigTreasure.gameObject.transform.localScale = new Vector3(270, 221, 1);
        // After the chest sprite changes to its second form it is resized to its pixel size, then
        // the sound and burst particle play.
        m_BigTreasure.spriteName = "0152_2";
        m_BigTreasure.MakePixelPerfect();
        NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd910"));
        ParticleEmitter par2 =
            ((GameObject)
             Instantiate(GData.dataLoadManager.LoadObject("Data/par0163/par0163"))).GetComponent
                <ParticleEmitter>();
        ParticleAnimator parAnime = par2.gameObject.GetComponent<ParticleAnimator>();
        // The burst removes itself when its particles end; it is parented to the effect and uses
        // its layer so the same camera draws it.
        parAnime.autodestruct = true;
        par2.gameObject.AddComponent<ParticleScaler>();
        par2.transform.parent = m_NewAwardEffect.transform;
        par2.gameObject.layer = m_NewAwardEffect.layer;
        par2.transform.localPosition = new Vector3(0, 0, -10);
        m_NewAward.SetActive(true);
        Start = Time.time;
        // The award rises from y 0 to 250 and grows from 0.01 to 1 over m_TreasureSpeed, while the
        // picture's parent grows from 1 to 1.5.
        while ((Time.time - Start) < m_TreasureSpeed)
        {
            m_NewAward.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(0, 250, 0),
                (Time.time - Start)/m_TreasureSpeed);
            m_NewAward.transform.localScale = Vector3.Lerp(new Vector3(0.01f, 0.01f, 1), new Vector3(1, 1, 1),
                (Time.time - Start)/m_TreasureSpeed);
            m_NewAwardPic.transform.parent.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(1.5f, 1.5f, 1.5f)
                , (Time.time - Start)/m_TreasureSpeed);
            yield return null;
        }
        // A second particle is attached to the award with no auto-destroy, so it stays until its
        // parent goes.
        m_NewAward.transform.localPosition = new Vector3(0, 250, 0);
        m_NewAward.transform.localScale = new Vector3(1, 1, 1);
        ParticleEmitter par =
            ((GameObject)
             Instantiate(GData.dataLoadManager.LoadObject("Data/par0110/par0110"))).GetComponent
                <ParticleEmitter>();
        par.gameObject.AddComponent<ParticleScaler>();
        par.transform.parent = m_NewAward.transform;
        par.gameObject.layer = m_NewAward.layer;
        par.transform.localPosition = new Vector3(0, 0, -1);
        par.transform.localScale = new Vector3(1, 1, 1);
    }
}
