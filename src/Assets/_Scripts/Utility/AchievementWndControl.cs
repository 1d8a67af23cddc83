/*
 * Runs a daily achievement window with ten achievements. On Open it resets the stamps, reads the
 * player's ten achievement records, adds up points for those completed today, fills four 250-point
 * progress bars, shows already claimed bonus stamps, and slides the title and menu rows in from
 * the left with coroutines. Leaving slides the rows out, and the coroutine for row 0 then slides
 * the title out, restores the layout, and either reopens the vestiges map or passes the next
 * window name on. m_MenuLock is shared by Leave, Battle, Record, their response handlers and
 * OnTimeout, so a second click is ignored until the animation or reply clears it. Bonus claims,
 * item use and energy refills are sent as network packets, and claim results come back through
 * GetBonusResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Oblefen.Tasks;
using TELRELIN.NetworkTasks;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using FY.GameData;
using System.Linq;

public class AchievementWndControl : MonoBehaviour
{
	/// <summary>
	/// MAIN is the only value, so ChangeScene and TouchBack do nothing unless m_NowScene is MAIN.
	/// </summary>
	public enum Scene
	{
		MAIN = 0,
	}

    public GameObject m_AchievementTitle;               //成就標題物件
    public GameObject m_AchievementMenu;                //成就清單物件
    public GameObject m_SelfPVPData;
    public Transform m_PVPGrid;
    public UIPanel m_PVPPanel;
    public float m_fMoveTimeDelta = 0.05f;              //重設位移時間間隔
    /// <summary>
    /// Used as the length in seconds of every slide in the coroutines below, so a larger value
    /// makes the slide slower.
    /// </summary>
    public float m_fMoveSpeed = 0.1f;                   //移動速度
    public List<GameObject> m_Menus = new List<GameObject>();   //成就清單物件
    /// <summary>
    /// One bar per 250-point tier, and SetAchievementBar fills them in order from index 0 to 3.
    /// </summary>
    public UISprite[] m_PointBar = new UISprite[4];     //成就分數條
    public UISprite[] m_PointPoint = new UISprite[4];   //成就注視點
    /// <summary>
    /// Indexed by achievement id minus one, like m_AchiMark, m_GoBtn and m_PointInfo.
    /// </summary>
    public UISprite[] m_AchiDone = new UISprite[10];    //成就達成印章
    public UISprite[] m_AchiMark = new UISprite[10];    //成就達成進度red mark
    /// <summary>
    /// Hidden two at a time as each tier fills: tier 1 hides 0-1, tier 2 hides up to 3, and so on
    /// up to 7.
    /// </summary>
    public UISprite[] m_Railing = new UISprite[8];      //成就欄杆
    public GameObject[] m_GoBtn = new GameObject[10];   //前往某面板按鈕
    /// <summary>
    /// Index 0 to 3 matches bonus tier 1 to 4 and the claim bits 0x02, 0x04, 0x08 and 0x10.
    /// </summary>
    public UISprite[] m_GetBonusMark = new UISprite[4]; //領取獎勵成功印章
    [HideInInspector]
    public VestigesMapControll m_VestigesMapControll = null;
    /// <summary>
    /// Saved by Init before the title is pushed off screen, used as the end point of TitleOpen and
    /// the start of TitleLeavel, and put back by Resume.
    /// </summary>
    private Vector3 m_AchievementTitleStartPos;         //成就標題位移初始設定
    /// <summary>
    /// Only ever added to in this class, so SetAchievementData adds onto whatever total it already
    /// holds.
    /// </summary>
    public int m_AchievementPoint = 0;                  //成就點數
    public UILabel[] m_PointInfo = new UILabel[10];     //成就進度資料
    /// <summary>
    /// Set by Leave, Battle and Record, and cleared by TitleLeavel, BattleResponse, RecordResponse
    /// and OnTimeout.
    /// </summary>
    private bool m_MenuLock = false;                    //防呆用按鈕點擊鎖
    public Scene m_NowScene = Scene.MAIN;

    /// <summary>
    /// Any window change goes through Leave, so the slide-out runs before the next window is
    /// chosen.
    /// </summary>
    public void ChangeScene(string NextWnd)
	{
		switch (m_NowScene)
		{
		case Scene.MAIN:
			Leave(NextWnd);
			break;
		}
	}

    /// <summary>
    /// Touchs the back.
    /// </summary>
    public void TouchBack()
    {
        // Leads to Back, which calls Leave("Back"), so after the slide-out the vestiges map opens
        // and this object is destroyed.
        switch (m_NowScene)
		{
		case Scene.MAIN:
			Back();
            break;
		}
    }

    private void Init()
    {
        // The start position must be read before the offset below, or TitleOpen would slide to the
        // off-screen spot.
        m_AchievementTitleStartPos = m_AchievementTitle.transform.position;
        // Moves the title 750 units left so that TitleOpen can slide it back to its saved place.
        m_AchievementTitle.transform.position += new Vector3(-750.0f, 0.0f, 0.0f);
        m_AchievementTitle.SetActive(true);
        m_AchievementMenu.SetActive(true);

        for (int i = 0; i < m_AchiDone.Length; i++)
        {
            m_AchiDone[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < m_GetBonusMark.Length; i++)
        {
            m_GetBonusMark[i].gameObject.SetActive(false);
        }

        // Slot 0 has no go button action; OnClickGoBtn(0) does nothing.
        m_GoBtn[0].SetActive(false);
    }

    /// <summary>
    /// Undoes Init: hides both objects, puts every row back at x = 0 with its y and z kept, and
    /// returns the title to its start so the next Init saves the right position.
    /// </summary>
    private void Resume()
    {
        m_AchievementTitle.SetActive(false);
        m_AchievementMenu.SetActive(false);
        foreach (GameObject Menu in m_Menus)
        {
            Menu.transform.localPosition = new Vector3(0.0f, Menu.transform.localPosition.y, Menu.transform.localPosition.z);
        }
        m_AchievementTitle.transform.position = m_AchievementTitleStartPos;
    }

    public void Open()
    {
        m_NowScene = Scene.MAIN;
        // Init must run before SetAchievementData, because Init hides every done stamp and
        // AddAchievementPoint then shows the earned ones again.
        Init();
        SetAchievementData();
        foreach (GameObject Menu in m_Menus)
        {
            // Keeps every row off screen while its MenuOpen coroutine waits out its delay.
            Menu.transform.localPosition = new Vector3(-750.0f, Menu.transform.localPosition.y, Menu.transform.localPosition.z);
        }
        StartCoroutine(TitleOpen());
        // The delay is never raised, so all rows start sliding together.
        float DelayTime = 0.0f;
        for (int i = 0; i < m_Menus.Count; i++)
        {
            StartCoroutine(MenuOpen(i, DelayTime));
        }
    }

    /// <summary>
    /// For ids 1 to 10 it reads the player's record and the target, then writes the row text from
    /// string entry 1605 + slot with a count and a target. With no record, or a record not updated
    /// today, the row shows count 0 and adds no points.
    /// </summary>
    public void SetAchievementData()
    {
        DB_ACHIEVEMENT_DATA pData = null;  //成就資料
        int nTargetValue = 0;         //成就完成標準值
        for (int i = 0; i < 10; i++)
        {
            pData = null;
            // Achievement ids start at 1 while the UI arrays start at 0.
            pData = GData.PlayerParams.FindAchievement((uint)i + 1);
            nTargetValue = _PRICEDATA_.GetAchievementTarget((uint)i + 1);
            if (pData == null)
            {
                //set achievement panel text to default
                m_PointInfo[i].text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(1605 + i)).pString, 0, _PRICEDATA_.GetAchievementTarget((uint)i + 1));
            }
            else
            {
                // lUpdateTime is read as DateTime ticks, and its date is compared with today's
                // local date, so yesterday's progress counts as zero.
                if (new System.DateTime(pData.lUpdateTime).Date != System.DateTime.Today.Date) //not the same day
                {
                    m_PointInfo[i].text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(1605 + i)).pString, 0, _PRICEDATA_.GetAchievementTarget((uint)i + 1));
                }
                else
                {
                    // Id 1 scores as soon as a record from today exists, whatever its count is.
                    if (i == 0)
                    {
                        AddAchievementPoint((uint)i + 1, pData.nFincnt1, nTargetValue);
                    }
                    else
                    {
                        // Other ids score only when the count reaches the target, for example 5 of
                        // 5 scores and 3 of 5 does not.
                        if (pData.nFincnt1 >= nTargetValue)
                        {
                            AddAchievementPoint((uint)i + 1, pData.nFincnt1, nTargetValue);
                        }
                    }

                    // Id 1 always shows 1 as its target, and the rest show the target from the
                    // price data.
                    m_PointInfo[i].text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData((uint)(1605 + i)).pString, pData.nFincnt1, i == 0 ? 1 : _PRICEDATA_.GetAchievementTarget((uint)i + 1));
                }
            }
        }
        // Must come after the loop, since the bars depend on the full point total.
        SetAchievementBar();    //set achievement bar UI
    }

    /// <summary>
    /// Weights are 50 for ids 1-4, 100 for 5-7, 150 for 8-9 and 200 for 10, which add up to 4×50 +
    /// 3×100 + 2×150 + 200 = 1000, exactly the top tier. The matching slot then shows its done
    /// stamp and loses its red mark and go button.
    /// </summary>
    private void AddAchievementPoint(uint uType , int nFincnt, int nTarget)
    {
        switch (uType)
        {
            case 1:
            case 2:
            case 3:
            case 4:
                m_AchievementPoint += 50;
                break;
            case 5:
            case 6:
            case 7:
                m_AchievementPoint += 100;
                break;
            case 8:
            case 9:
                m_AchievementPoint += 150;
                break;
            case 10:
                m_AchievementPoint += 200;
                break;
        }

        int nIndex = (int)uType - 1;
        m_AchiDone[nIndex].gameObject.SetActive(true);
        m_AchiMark[nIndex].gameObject.SetActive(false);
        m_GoBtn[nIndex].SetActive(false);
    }

    /// <summary>
    /// Each tier covers 250 points. Full tiers get bar and point at 1, the current tier gets a
    /// partial bar, and later tiers get 0. For example, 600 points gives bars 0 and 1 full, bar 2
    /// at (600 - 500) / 250 = 0.4, bar 3 at 0, and hides railings 0 to 3.
    /// </summary>
    private void SetAchievementBar()
    {
        if (m_AchievementPoint >= 1000)
        {
            m_PointBar[0].fillAmount = 1.0f;
            m_PointPoint[0].fillAmount = 1.0f;
            m_PointBar[1].fillAmount = 1.0f;
            m_PointPoint[1].fillAmount = 1.0f;
            m_PointBar[2].fillAmount = 1.0f;
            m_PointPoint[2].fillAmount = 1.0f;
            m_PointBar[3].fillAmount = 1.0f;
            m_PointPoint[3].fillAmount = 1.0f;

            m_Railing[0].gameObject.SetActive(false);
            m_Railing[1].gameObject.SetActive(false);
            m_Railing[2].gameObject.SetActive(false);
            m_Railing[3].gameObject.SetActive(false);
            m_Railing[4].gameObject.SetActive(false);
            m_Railing[5].gameObject.SetActive(false);
            m_Railing[6].gameObject.SetActive(false);
            m_Railing[7].gameObject.SetActive(false);
        }
        else if (m_AchievementPoint >= 750)
        {
            m_PointBar[0].fillAmount = 1.0f;
            m_PointPoint[0].fillAmount = 1.0f;
            m_PointBar[1].fillAmount = 1.0f;
            m_PointPoint[1].fillAmount = 1.0f;
            m_PointBar[2].fillAmount = 1.0f;
            m_PointPoint[2].fillAmount = 1.0f;
            m_PointBar[3].fillAmount = (float)(m_AchievementPoint - 750) / 250.0f;
            m_PointPoint[3].fillAmount = 0.0f;

            m_Railing[0].gameObject.SetActive(false);
            m_Railing[1].gameObject.SetActive(false);
            m_Railing[2].gameObject.SetActive(false);
            m_Railing[3].gameObject.SetActive(false);
            m_Railing[4].gameObject.SetActive(false);
            m_Railing[5].gameObject.SetActive(false);
        }
        else if (m_AchievementPoint >= 500)
        {
            m_PointBar[0].fillAmount = 1.0f;
            m_PointPoint[0].fillAmount = 1.0f;
            m_PointBar[1].fillAmount = 1.0f;
            m_PointPoint[1].fillAmount = 1.0f;
            m_PointBar[2].fillAmount = (float)(m_AchievementPoint - 500) / 250.0f;
            m_PointPoint[2].fillAmount = 0.0f;
            m_PointBar[3].fillAmount = 0.0f;
            m_PointPoint[3].fillAmount = 0.0f;

            m_Railing[0].gameObject.SetActive(false);
            m_Railing[1].gameObject.SetActive(false);
            m_Railing[2].gameObject.SetActive(false);
            m_Railing[3].gameObject.SetActive(false);
        }
        else if (m_AchievementPoint >= 250)
        {
            m_PointBar[0].fillAmount = 1.0f;
            m_PointPoint[0].fillAmount = 1.0f;
            m_PointBar[1].fillAmount = (float)(m_AchievementPoint - 250) / 250.0f;
            m_PointPoint[1].fillAmount = 0.0f;
            m_PointBar[2].fillAmount = 0.0f;
            m_PointPoint[2].fillAmount = 0.0f;
            m_PointBar[3].fillAmount = 0.0f;
            m_PointPoint[3].fillAmount = 0.0f;

            m_Railing[0].gameObject.SetActive(false);
            m_Railing[1].gameObject.SetActive(false);
        }
        else
        {
            m_PointBar[0].fillAmount = (float)m_AchievementPoint / 250.0f;
            m_PointPoint[0].fillAmount = 0.0f;
            m_PointBar[1].fillAmount = 0.0f;
            m_PointPoint[1].fillAmount = 0.0f;
            m_PointBar[2].fillAmount = 0.0f;
            m_PointPoint[2].fillAmount = 0.0f;
            m_PointBar[3].fillAmount = 0.0f;
            m_PointPoint[3].fillAmount = 0.0f;
        }

        // Claim bits count only when m_AchievementTime is today, so claims from an earlier day
        // show no stamps.
        byte getBonus = GData.PlayerParams.m_cAchievementGet;
        if (GData.PlayerParams.m_AchievementTime.Date == System.DateTime.Today.Date)
        {
            if ((getBonus & (byte)0x10) != 0)
            {
                m_GetBonusMark[3].gameObject.SetActive(true);
            }

            if ((getBonus & (byte)0x08) != 0)
            {
                m_GetBonusMark[2].gameObject.SetActive(true);
            }

            if ((getBonus & (byte)0x04) != 0)
            {
                m_GetBonusMark[1].gameObject.SetActive(true);
            }

            if ((getBonus & (byte)0x02) != 0)
            {
                m_GetBonusMark[0].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Parameterless wrappers so each of the four bonus buttons calls a fixed tier.
    /// </summary>
    public void CheckCanGetAchievementBonus1()
    {
        CheckCanGetAchievementBonus(1);
    }

    public void CheckCanGetAchievementBonus2()
    {
        CheckCanGetAchievementBonus(2);
    }

    public void CheckCanGetAchievementBonus3()
    {
        CheckCanGetAchievementBonus(3);
    }

    public void CheckCanGetAchievementBonus4()
    {
        CheckCanGetAchievementBonus(4);
    }

    /// <summary>
    /// check can get achievement bonus
    /// </summary>
    /// <param name="nIndex">point level</param>
    public void CheckCanGetAchievementBonus(int nIndex)
    {
        //在一個寶箱位置多次點擊會導致多次送出請求
        byte getBonus = GData.PlayerParams.m_cAchievementGet;
        // A claim is sent only when the tier's points are reached and its claim bit is clear.
        bool bSend = false;

        // Claim bits from an earlier day are treated as all clear, so every tier can be claimed
        // again.
        if (GData.PlayerParams.m_AchievementTime.Date != System.DateTime.Today.Date)
        {
            getBonus = 0;
        }

        // Tier n needs 250 × n points and bit 1 << n, for example tier 3 needs 750 points and bit
        // 8.
        switch (nIndex)
        {
            case 4:
                if (m_AchievementPoint >= 1000 && ((getBonus & 16) == 0))
                {
                    bSend = true;
                }
                break;
            case 3:
                if (m_AchievementPoint >= 750 && ((getBonus & 8) == 0))
                {
                    bSend = true;
                }
                break;
            case 2:
                if (m_AchievementPoint >= 500 && ((getBonus & 4) == 0))
                {
                    bSend = true;
                }
                break;
            case 1:
                if (m_AchievementPoint >= 250 && ((getBonus & 2) == 0))
                {
                    bSend = true;
                }
                break;
        }

        // Only the request is sent here; the stamp is shown later in GetBonusResult when the reply
        // reports success.
        if (bSend)
        {
            C2M_GetAchievementBonus pData = new C2M_GetAchievementBonus();
            pData.nIndex = nIndex;
            NetworkTask.PostPacket(pData, this);
        }
    }

    void Leave(string NextWnd)
    {
        // Returns early while locked, so the slide-out cannot start twice.
        if (m_MenuLock)
            return;

        m_MenuLock = true;

        if (m_Menus.Count > 0)
        {
            float DelayTime = 0.0f;
            // Rows start in reverse order, and the coroutine for row 0 starts the title exit when
            // it finishes, so the title leaves last; with no rows the title leaves at once.
            for (int i = m_Menus.Count - 1; i >= 0; i--)
            {
                StartCoroutine(MenuLeavel(i, NextWnd, DelayTime));
            }
        }
        else
        {
            StartCoroutine(TitleLeavel(NextWnd));
        }
    }

    /// <summary>
    /// Back to stage list
    /// </summary>
    void Back()
    {
        Leave("Back");
    }

    /// <summary>
    /// Battle.
    /// </summary>
    void Battle()
    {
        // The lock stays held from the rivals request until BattleResponse.
        if (m_MenuLock)
            return;

        m_MenuLock = true;

        C2M_GetRivals pMsg = new C2M_GetRivals();
        NetworkTask.PostPacket(pMsg, this);
    }

    /// <summary>
    /// Battles the response.
    /// </summary>
    public void BattleResponse()
    {
        // The lock is cleared first because Leave returns early while it is set.
        m_MenuLock = false;
        Leave("Battle");
    }

    /// <summary>
    /// Jump to Def team
    /// </summary>
    void DefTeam()
    {
        Leave("DefTeam");
    }

    public void Record()
    {
        if (m_MenuLock)
            return;

        // Sends nothing here; it only holds the lock until RecordResponse clears it and leaves.
        m_MenuLock = true;
    }

    public void RecordResponse()
    {
        // Cleared before Leave for the same reason as in BattleResponse.
        m_MenuLock = false;
        Leave("Record");
    }

    void Award()
    {
        Leave("Award");
    }

    void OnTimeout()
    {
        // Clears the lock without leaving, so the guarded buttons respond again.
        m_MenuLock = false;
    }

    /// <summary>
    /// Ten parameterless wrappers, one for each achievement slot 0 to 9.
    /// </summary>
    public void OnClickGoBtn1()
    {
        OnClickGoBtn(0);
    }

    public void OnClickGoBtn2()
    {
        OnClickGoBtn(1);
    }

    public void OnClickGoBtn3()
    {
        OnClickGoBtn(2);
    }

    public void OnClickGoBtn4()
    {
        OnClickGoBtn(3);
    }

    public void OnClickGoBtn5()
    {
        OnClickGoBtn(4);
    }

    public void OnClickGoBtn6()
    {
        OnClickGoBtn(5);
    }

    public void OnClickGoBtn7()
    {
        OnClickGoBtn(6);
    }

    public void OnClickGoBtn8()
    {
        OnClickGoBtn(7);
    }

    public void OnClickGoBtn9()
    {
        OnClickGoBtn(8);
    }

    public void OnClickGoBtn10()
    {
        OnClickGoBtn(9);
    }

    /// <summary>
    /// The index is the achievement slot. Most cases set the main screen's m_NextWnd and then call
    /// its click handler. Slots 3, 4 and 5 share VestigesOnClick and differ only in m_NextWnd. Slot
    /// 7 opens the energy refill dialog, and slot 8 leaves through the normal slide-out with
    /// "ShopWnd".
    /// </summary>
    public void OnClickGoBtn(int nIndex)
    {
        // The main task is fetched for every index, even for slots 0, 7 and 8, which do not use
        // it.
        MainTask mainTask = (MainTask)GData.GetTask(TELRELIN.Tasks.Base.TaskType.MainTask);
        switch (nIndex)
        {
            case 0:
                break;
            case 1: //friend
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.FRIENDLIST;
                mainTask.m_MainScreenControll.FriendOnClick();
                break;
            case 2:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROLIST;
                mainTask.m_MainScreenControll.HeroOnClick();
                break;
            case 3:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.VESTIGER_EXPLORE;
                mainTask.m_MainScreenControll.VestigesOnClick();
                break;
            case 4:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.VESTIGER_MAINSTORY;
                mainTask.m_MainScreenControll.VestigesOnClick();
                break;
            case 5:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.VESTIGER_ACTIVITY;
                mainTask.m_MainScreenControll.VestigesOnClick();
                break;
            case 6:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.HEROCOMBINE;
                mainTask.m_MainScreenControll.HeroOnClick();
                break;
            case 7:
                OpenEnergyResume();
                break;
            case 8:
                Leave("ShopWnd");
                break;
            case 9:
                mainTask.m_MainScreenControll.m_NextWnd = MainScreenControll.NextWnd.POINT_DRAW;
                mainTask.m_MainScreenControll.DrawOnClick();
                break;
        }
    }

    /// <summary>
    /// protocol.nIndex is the 1-based tier sent by CheckCanGetAchievementBonus, so it is reduced by
    /// one to pick the stamp.
    /// </summary>
    public void GetBonusResult(M2C_GetAchievementBonus protocol)
    {
        if (protocol.bIsSuccess)
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(723).pString);
            m_GetBonusMark[protocol.nIndex - 1].gameObject.SetActive(true);
        }
        else
        {
            CommonAskWnd.CreateCommonAskWnd(string.Empty, _GAMEDATA_<uint, _STRINGDATA_>.GetData(529).pString);
        }
    }

    private void OpenEnergyResume()
    {
        string strMessageHint = string.Empty;
        // The hint shows the refill limit, and the title shows the price for the current
        // m_uBuyEnergyTimes; EneryResumeEnter runs on confirm.
        strMessageHint = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(333).pString, GData.PlayerParams.GetEnergyResumeTimesLimit());
        CommonAskWnd.CreateCommonYesNoWnd(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(359).pString, _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes)), strMessageHint, EneryResumeEnter);
    }

    /// <summary>
    /// Checks run in order. A full energy bar only shows a message. Owning AP items offers to use
    /// one instead. Too few paid plus free points shows a message. Otherwise a refill request is
    /// sent. It returns true on every branch.
    /// </summary>
    bool EneryResumeEnter()
    {
        int nEnergyCount = GData.PlayerParams.GetItemTypeCount((int)ITEM_GROUP_TYPE.AP);
        if (GData.PlayerParams.GetEnergy() >= GData.PlayerParams.GetEnergyLimit())
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(335).pString);
        }
        else if (nEnergyCount > 0)
        {
            CommonAskWnd.CreateCommonYesNoWndWithNoTitle(string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(2525).pString, nEnergyCount), AllAPOK, AllAPCancel);
        }
        else if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes))
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString);
        }
        else
        {
            C2M_EnergyResume pMSG = new C2M_EnergyResume();
            NetworkTask.PostPacket(pMSG);
        }
        return true;
    }

    bool AllAPOK()
    {
        // Only the first AP item found is used, one per confirm, even though the prompt shows the
        // full count.
        DB_ITEM_DATA T = GData.PlayerParams.m_Items.Values.ToList().Find(x => x.ItemData.cType == (int)ITEM_GROUP_TYPE.AP);
        if (T != null)
        {
            C2M_UseItem pMSG = new C2M_UseItem();
            pMSG.ItemUID = T.UniqID;
            NetworkTask.PostPacket(pMSG);
        }
        return true;
    }

    /// <summary>
    /// Declining the item falls back to the same point check and refill request as the last two
    /// branches of EneryResumeEnter.
    /// </summary>
    bool AllAPCancel()
    {
        if (GData.PlayerParams.GetPoint() + GData.PlayerParams.GetFreePoint() < _PRICEDATA_.GetEnergyResume(GData.PlayerParams.m_uBuyEnergyTimes))
        {
            CommonAskWnd.CreateCommonAskWnd(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1011).pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(339).pString);
        }
        else
        {
            C2M_EnergyResume pMSG = new C2M_EnergyResume();
            NetworkTask.PostPacket(pMSG);
        }
        return true;
    }

    /// <summary>
    /// Titles the open.
    /// </summary>
    /// <returns>The open.</returns>
    IEnumerator TitleOpen()
    {
        // Moves from 750 units left of the saved start back to the start over m_fMoveSpeed
        // seconds; with 0.1, at 0.05 s the title sits 375 units left.
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);

        float StartTime = Time.time;
        while (Time.time - StartTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - StartTime) / m_fMoveSpeed;
            m_AchievementTitle.transform.position = Vector3.Lerp((m_AchievementTitleStartPos + TitleMoveDis), m_AchievementTitleStartPos, Factor);
            yield return new WaitForEndOfFrame();
        }

        // The loop ends before Factor reaches 1, so the title is set to the exact end point here.
        m_AchievementTitle.transform.position = m_AchievementTitleStartPos;
        yield break;
    }

    /// <summary>
    /// Menuses the open.
    /// </summary>
    /// <returns>The open.</returns>
    IEnumerator MenuOpen(int nIndex, float fDelayTime)
    {
        // Waits out the delay before reading the row's y and z.
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0.0f, 0.0f);
        // x is forced to 0, so every row comes to rest at x = 0 whatever its current x is.
        Vector3 StartPos = new Vector3(0.0f, m_Menus[nIndex].transform.localPosition.y, m_Menus[nIndex].transform.localPosition.z);

        float StartTime = Time.time;
        while (Time.time - StartTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - StartTime) / m_fMoveSpeed;
            m_Menus[nIndex].transform.localPosition = Vector3.Lerp((StartPos + MovDis), StartPos, Factor);
            yield return new WaitForEndOfFrame();
        }

        // Sets the exact rest position, since the last lerp step stops short of 1.
        m_Menus[nIndex].transform.localPosition = StartPos;
        yield break;
    }

    /// <summary>
    /// Titles the leavel.
    /// </summary>
    /// <returns>The leavel.</returns>
    IEnumerator TitleLeavel(string pNextWnd)
    {
        // The reverse of TitleOpen: from the start to 750 units left.
        Vector3 TitleMoveDis = new Vector3(-750.0f, 0.0f, 0.0f);

        float StartTime = Time.time;
        while (Time.time - StartTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - StartTime) / m_fMoveSpeed;
            m_AchievementTitle.transform.position = Vector3.Lerp(m_AchievementTitleStartPos, (m_AchievementTitleStartPos + TitleMoveDis), Factor);
            yield return new WaitForEndOfFrame();
        }

        m_AchievementTitle.transform.position = m_AchievementTitleStartPos + TitleMoveDis;
        // Resume hides the window and resets positions before routing, so a later Open starts from
        // the saved layout.
        Resume();
        // The lock is released only after the whole exit has played.
        m_MenuLock = false;

        switch (pNextWnd)
        {
            // "Back" reopens the vestiges map and destroys this window, and any other name goes to
            // ChangeSceneDestory.
            case "Back":
                m_VestigesMapControll.Open();
                Destroy(gameObject);
                break;
            default:
                m_VestigesMapControll.m_VestigesWndControll.ChangeSceneDestory(pNextWnd);
                break;
        }
        yield break;
    }

    /// <summary>
    /// Menuses the leavel.
    /// </summary>
    /// <returns>The leavel.</returns>
    IEnumerator MenuLeavel(int nIndex, string pNextWnd, float fDelayTime)
    {
        // Waits out the delay, then slides the row from x = 0 to x = -750.
        yield return new WaitForSeconds(fDelayTime);

        Vector3 MovDis = new Vector3(-750.0f, 0.0f, 0.0f);
        Vector3 StartPos = new Vector3(0.0f, m_Menus[nIndex].transform.localPosition.y, m_Menus[nIndex].transform.localPosition.z);

        float StartTime = Time.time;
        while (Time.time - StartTime < m_fMoveSpeed)
        {
            float Factor = (Time.time - StartTime) / m_fMoveSpeed;
            m_Menus[nIndex].transform.localPosition = Vector3.Lerp(StartPos, (StartPos + MovDis), Factor);
            yield return new WaitForEndOfFrame();
        }

        // Sets the exact off-screen position, since the last lerp step stops short of 1.
        m_Menus[nIndex].transform.localPosition = StartPos + MovDis;

        // Only row 0 starts TitleLeavel, so each Leave with rows routes to the next window exactly
        // once.
        if (nIndex == 0)
        {
            StartCoroutine(TitleLeavel(pNextWnd));
        }
    }
}
