/*
 * Shows the adventurer book: a paged grid of hero cards with a detail view, whose title and menu
 * slide in on open and out on leave. Awake records the resting positions of the title and menu,
 * and MainOpen and MainLeave use them as the end and start of their 750-unit slides. Open resets
 * the page, fills the grid through LoadAdventurer and starts the slide-in. Back and ChangeWnd
 * slide out, then hand control to the settings window or to the main screen. Each card forwards
 * drags and releases to the list, and each real card also holds a reference to this window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FY.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;

/// <summary>
/// 冒険者図鑑ウィンドウ
/// </summary>
public class AdventurerBook : MonoBehaviour 
{
    /// <summary>
    /// 場面
    /// </summary>
    public enum Scene
    {
        /// <summary>
        /// DetailOpen sets DETAIL and DetailClose sets MAINMENU; these are the only assignments to
        /// m_NowScene made here.
        /// </summary>
        MAINMENU,
        DETAIL,
        TALK,
        RELATION,
    }

    /// <summary>
    /// Panel that ListDrageEffect slides along x to change pages; its clip range x is kept at the
    /// negative of that x.
    /// </summary>
    public UIPanel m_AdventurerBookPanel;

    /// <summary>
    /// 写真初期位置
    /// </summary>
    Vector3 PhotoPageStartPos;

    /// <summary>
    /// 詳細説明初期位置
    /// </summary>
    Vector3 ModelPageStartPos;

    /// <summary>
    /// 題名初期位置
    /// </summary>
    Vector3 ListTitleStartPos;

    /// <summary>
    /// メニュー初期位置
    /// </summary>
    Vector3 ListMenuStartPos;

    /// <summary>
    /// 題名
    /// </summary>
    public GameObject m_ListTitle;

    /// <summary>
    /// メニュー
    /// </summary>
    public GameObject m_ListMenu;

    /// <summary>
    /// アドベンチャーリスト
    /// </summary>
    public CommonList m_CommonList;

	/// <summary>
	/// ドラコッドの速さ
	/// </summary>
	public float m_fMoveSpeed = 0.3f;

	/// <summary>
	/// ドラコッドの感覚
	/// </summary>
	public float m_fDragSensitivity = 9.0f;

    /// <summary>
    /// ページ移動の感覚
    /// </summary>
    public float m_fPageBtnSensitivity = 2.0f;

	/// <summary>
	/// ページ数
	/// </summary>
	int m_nNowPage;

	/// <summary>
	/// When set, ListDrageEffect slides the list but leaves the page button indicator and
	/// m_nNowPage unchanged; it is cleared after every slide that runs.
	/// </summary>
	bool IsPageBtn;

	/// <summary>
	/// Lets only one ListDrageEffect slide run at a time; a call made while it is set does nothing
	/// at all.
	/// </summary>
	bool IsMoving;

    /// <summary>
    /// メインスクリーンコントロール
    /// </summary>
    public MainScreenControll m_MainScreenControll;

    /// <summary>
    /// 設定ウィンドウコントロール
    /// </summary>
    public SetWndControll m_SetWndControll;

    /// <summary>
    /// ページ移動ボタン
    /// </summary>
    public PageBtnOnControll m_PageBtnOnControll;

    /// <summary>
    /// アドベンチャーリストパネル
    /// </summary>
    public UIPanel m_ListPanel;

    /// <summary>
    /// 英雄詳細
    /// </summary>
    public HeroDetail m_Detail;

    /// <summary>
    /// Cards of the heroes placed by LoadAdventurer, keyed and sorted by hero id; cleared on each
    /// load.
    /// </summary>
    private SortedList<uint, AdventurerBookToken> m_AdventurerBookToken = new SortedList<uint, AdventurerBookToken>();

    /// <summary>
    /// 名前ヒント
    /// </summary>
    public UILabel m_NameTip;

    /// <summary>
    /// 会話ウィンドウ
    /// </summary>
    public GameObject m_TalkWnd;

    /// <summary>
    /// 会話名
    /// </summary>
    public UILabel m_TalkName;
    
    /// <summary>
    /// 会話内容
    /// </summary>
    public UILabel m_TalkContext;

    /// <summary>
    /// 会話英雄画像
    /// </summary>
    public UISprite m_TalkPic;

    /// <summary>
    /// 会話情緒画像
    /// </summary>
    public UISprite[] m_TalkFeeling;

    /// <summary>
    /// 冒険者コア
    /// </summary>
    public AdventurerBookToken m_CachedHeroBookToken;

    /// <summary>
    /// 冒険者の場面
    /// </summary>
    public Scene m_NowScene;
    


    // Use this for initialization
	void Awake () 
    {
        // Resting positions must be captured before any slide moves the title or menu.
        Init();	
	}

    /// <summary>
    /// 初期化
    /// </summary>
    void Init()
    {
        //初期位置
        ListTitleStartPos = m_ListTitle.transform.position;
        
        ListMenuStartPos = m_ListMenu.transform.position;

        // The detail view starts hidden; TouchBack uses its active state to choose between closing
        // it and leaving the window.
        m_Detail.gameObject.SetActive(false);
    }
	                                                                                                                                                             

    /// <summary>
    /// 冒険者ウィンドウを開く
    /// </summary>
    public void Open()
    {
        // Each open starts again on the first page.
        m_nNowPage = 0;
        //本体をゲームスタートさせる
        gameObject.SetActive(true);

        // Title and menu are re-enabled here because MainLeave deactivates them when the window
        // closes.
        NGUITools.SetActive(m_ListTitle, true);

        NGUITools.SetActive(m_ListMenu, true);

        //冒険者リストコントロール
        LoadAdventurer();

        // Title and menu start 750 units off their resting positions and glide back over
        // m_fMoveSpeed seconds.
        StartCoroutine(MainOpen());
    }
                                                                                                                                                             
    /// <summary>
    /// 設定ウィンドウをクリックバックした
    /// </summary>
    private void Back()
    {
        // The slide-out ends by opening the settings window when given "Back".
        StartCoroutine(MainLeave("Back"));
    }

    /// <summary>
    /// タッチ戻る
    /// </summary>
    public void TouchBack()
    {
        // Back first leaves the detail view if it is showing; only from the list does it close the
        // whole window.
        if (m_Detail.gameObject.activeInHierarchy) { DetailClose(); }
        else { Back(); }
    }

    /// <summary>
    /// 指定ウィンドウに変更
    /// </summary>
    public void ChangeWnd(string pNextWnd)
    {
        // Any name other than "Back" goes to the main screen after the slide-out, and this
        // window's parent object is then destroyed.
        StartCoroutine(MainLeave(pNextWnd));
    }

    /// <summary>
    /// 冒険者をゲットする
    /// </summary>
    void LoadAdventurer()
    {
        m_AdventurerBookToken.Clear();

        // Number of entries in the hero data table; it decides how many real cards are made.
        int nIndexNum = _GAMEDATA_<uint, _HERODATA_>.GetMaxCount();

        int nPageNum = 0;
        // Pages hold 20 cards; a partial last page adds one page, and zero heroes still gives one
        // page. E.g. 45 heroes give 45/20+1 = 3 pages, 40 give 2 and 0 give 1.
        if ((nIndexNum % 20) != 0 || nIndexNum == 0)
        {
            nPageNum = nIndexNum / 20 + 1;
        }
        else
        {
            nPageNum = nIndexNum / 20;
        }

        // The list is told the page count before any card is added to its grid.
        m_CommonList.LoadData(nPageNum);

        // Placeholder prefab, cloned for empty slots so every page shows a full 5 by 4 grid.
        HeroSet NullHero = GData.dataLoadManager.LoadObject("THSGUIEx/HeroWnd/NullHero").GetComponent<HeroSet>();

        // Every slot on every page is filled, either with a real card or with a placeholder.
        for (int i = 0; i < nPageNum * 20; i++)
        {

            int nPageIndex = i / 20;
            int nItemIndex = i % 20;
            //20個に数える
            int nIndex = nPageIndex * 20 + (nItemIndex % 4 * 5 + nItemIndex / 4);
            // The lookup runs even for slots past the last hero; the checks below decide whether
            // its result is used.
            _HERODATA_ HeroData = _GAMEDATA_<uint, _HERODATA_>.GetByIndex(nIndex);

            GameObject HeroSet = null;
            // With no heroes at all, every slot is a placeholder.
            if (nIndexNum == 0)
            {
            	HeroSet = Instantiate(NullHero.gameObject) as GameObject;
            	
            	// Placeholders forward drags and releases to the list as well, so a swipe that
            	// starts on an empty slot still reaches the list.
            	HeroSet.GetComponent<HeroSet>().m_DragFunc = new global::HeroSet.Drag(m_CommonList.Drag);
            	HeroSet.GetComponent<HeroSet>().m_ReleaseFunc = new global::HeroSet.Release(m_CommonList.Release);
            }
            else if (nIndex < nIndexNum && HeroData != null)
            {
                DB_HEROBOOK_DATA HeroBookData = null;
                // The book entry is left null when the player has no record for this hero, and it
                // is passed on that way.
                GData.PlayerParams.m_HeroBookList.TryGetValue(HeroData.id, out HeroBookData);

                AdventurerBookToken Clone = Instantiate(m_CachedHeroBookToken) as AdventurerBookToken;
                // The displayed number is one-based: index 0 shows as 1.
                Clone.SetData(nIndex + 1, HeroData, HeroBookData);
                Clone.m_AdventurerBook = this;

                // Keyed by hero id; a second hero with the same id would make SortedList.Add
                // throw.
                m_AdventurerBookToken.Add(HeroData.id, Clone);

                HeroSet = Clone.gameObject;
                HeroSet.SetActive(true);
                
                Clone.m_DragFunc = new AdventurerBookToken.Drag(m_CommonList.Drag);
				Clone.m_ReleaseFunc = new AdventurerBookToken.Release(m_CommonList.Release);
            }
            else
            {
            	HeroSet = Instantiate(NullHero.gameObject) as GameObject;
            	
            	HeroSet.GetComponent<HeroSet>().m_DragFunc = new global::HeroSet.Drag(m_CommonList.Drag);
            	HeroSet.GetComponent<HeroSet>().m_ReleaseFunc = new global::HeroSet.Release(m_CommonList.Release);
            }
            HeroSet.transform.parent = m_CommonList.m_Grid.transform;
            // Grid of 5 columns 140 apart and 4 rows 137 apart, with each page 700 further right.
            // E.g. index 27: page 1, column 2, row 1, giving (980, -137).
            HeroSet.transform.localPosition = new Vector3(nPageIndex * 700 + nIndex % 5 * 140, (nIndex / 5) % 4 * -137, 0);
            // Prefixing the index makes clone names distinct, e.g. "7" followed by the prefab
            // name.
            HeroSet.name = nIndex.ToString() + HeroSet.name;

        }

    }

    /// <summary>
    /// 英雄名を表示してください
    /// </summary>
    public void showNameTip(string pName)
    {
        // A request made while the tip is showing is dropped; the tip hides one second after it
        // appears.
        if (!m_NameTip.gameObject.activeSelf)
        {
            // NGUI color markup shows the name in red.
            m_NameTip.text = "[FF0000]" + pName + "[-]";
            m_NameTip.gameObject.SetActive(true);
            StartCoroutine(TipOff(1.0f));
               
        }
    }

    /// <summary>
    /// 一定時間を過ぎて限り隠す
    /// </summary>
    /// <param name="fDelayTime">遅延時間</param>
    private IEnumerator TipOff(float fDelayTime)
    {
        yield return new WaitForSeconds(fDelayTime);
        m_NameTip.gameObject.SetActive(false);
    }

    /// <summary>
    /// 具体的なページを開く
    /// </summary>
    /// <param name="HeroData"></param>
    /// <param name="HeroBookData"></param>
    public void DetailOpen(_HERODATA_ HeroData, DB_HEROBOOK_DATA HeroBookData)
    {
        //隠す

        GData.m_CameraMain.gameObject.SetActive(false);

        //モデル
        m_Detail.gameObject.SetActive(true);
        m_Detail.SetData(HeroData);

        m_NowScene = Scene.DETAIL;
    }

    /// <summary>
    /// 具体的なページを閉じる
    /// </summary>
    private void DetailClose()
    {
        // Restores the main camera that DetailOpen hid.
        GData.m_CameraMain.gameObject.SetActive(true);

        m_Detail.gameObject.SetActive(false);

        m_NowScene = Scene.MAINMENU;
    }

    /// <summary>
    /// メインを展示する
    /// </summary>
    private IEnumerator MainOpen()
    {
        // The offsets put the title 750 units to the left and the menu 750 units to the right of
        // their resting positions.
        Vector3 TitleMovDis = new Vector3(-750, 0, 0);
        Vector3 MenuMovDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        // fFactor runs from 0 toward 1 over m_fMoveSpeed seconds and the offset is scaled by 1 -
        // fFactor, so with 0.3 s, at 0.15 s the title sits 375 units left of rest.
        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            m_ListTitle.transform.position = ListTitleStartPos + TitleMovDis * (1 - fFactor);
            m_ListMenu.transform.position = ListMenuStartPos + MenuMovDis * (1 - fFactor);
            
            yield return new WaitForEndOfFrame();
        }
        // Snapped to rest because the last pass through the loop stops short of factor 1.
        m_ListTitle.transform.position = ListTitleStartPos;
        m_ListMenu.transform.position = ListMenuStartPos;
    }

    /// <summary>
    /// 本体を閉じる
    /// </summary>
    private IEnumerator MainLeave(string pNextWnd)
    {
        Vector3 TitleMovDis = new Vector3(-750, 0, 0);
        Vector3 MenuMovDis = new Vector3(750, 0, 0);

        float fStartTime = Time.time;

        while (Time.time - fStartTime < m_fMoveSpeed)
        {
            float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

            // The reverse of MainOpen: the offset grows with fFactor and carries the title and
            // menu off to either side.
            m_ListTitle.transform.position = ListTitleStartPos + TitleMovDis * fFactor;
            m_ListMenu.transform.position = ListMenuStartPos + MenuMovDis * fFactor;

            yield return new WaitForEndOfFrame();
        }
        m_ListTitle.transform.position = ListTitleStartPos + TitleMovDis;
        m_ListMenu.transform.position = ListMenuStartPos + MenuMovDis;

        NGUITools.SetActive(m_ListTitle, false);

        NGUITools.SetActive(m_ListMenu, false);

        //本体を隠す
        gameObject.SetActive(false);

        //終わってから次の場面を開く
        switch (pNextWnd)
        {
            case "Back":
                m_SetWndControll.Open();
                break;
            default:
                //モデル
                m_MainScreenControll.LoadNextWnd(pNextWnd);
                // The parent object is destroyed with this window after the next window has been
                // requested.
                Destroy(gameObject.transform.parent.gameObject);
                break;
        }
    }

    /// <summary>
    /// ストライプを引く感想
    /// </summary>
    /// <param name="GoToPosition"></param>
    /// <param name="MovePage"></param>
    /// <returns></returns>
    private IEnumerator ListDrageEffect(Vector3 GoToPosition, int MovePage)
    {
        if (!IsMoving)
        {
            IsMoving = true;

            // Only the x distance to GoToPosition is covered; the panel keeps its y and z.
            Vector3 MovDis = new Vector3(GoToPosition.x - m_AdventurerBookPanel.gameObject.transform.localPosition.x, 0, 0);
            // The page indicator moves 30 units per page, e.g. MovePage -2 shifts it 60 units to
            // the left.
            Vector3 BtnMovDis = new Vector3(MovePage * 30, 0, 0);

			Vector3 StartPos = m_AdventurerBookPanel.gameObject.transform.localPosition;

            Vector3 BtnStartPos = m_PageBtnOnControll.gameObject.transform.localPosition;

            float fStartTime = Time.time;

            while (Time.time - fStartTime < m_fMoveSpeed)
            {
                float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

                m_AdventurerBookPanel.gameObject.transform.localPosition = StartPos + MovDis * fFactor;

                // The clip center x is held at the negative of the panel x, so the clipped area
                // stays over the same screen region while the panel's contents scroll through it.
                m_AdventurerBookPanel.clipRange = new Vector4(-m_AdventurerBookPanel.gameObject.transform.localPosition.x,
                    m_AdventurerBookPanel.clipRange.y,
                    m_AdventurerBookPanel.clipRange.z,
                    m_AdventurerBookPanel.clipRange.w);

                if (!IsPageBtn)
                {
                    m_PageBtnOnControll.gameObject.transform.localPosition = BtnStartPos + BtnMovDis * fFactor;
                }

                yield return new WaitForEndOfFrame();
            }
            // m_nNowPage changes only when the indicator moved with the slide.
            if (!IsPageBtn)
            {
                m_PageBtnOnControll.gameObject.transform.localPosition = BtnStartPos + BtnMovDis;

                m_nNowPage += MovePage;
            }
            IsPageBtn = false;
            // Final snap of the panel and its clip to the exact target, because the loop ends
            // short of factor 1.
            m_AdventurerBookPanel.gameObject.transform.localPosition = StartPos + MovDis;

            m_AdventurerBookPanel.clipRange = new Vector4(-m_AdventurerBookPanel.gameObject.transform.localPosition.x,
                m_AdventurerBookPanel.clipRange.y,
                m_AdventurerBookPanel.clipRange.z,
                m_AdventurerBookPanel.clipRange.w);

            IsMoving = false;
        }

    }

}
