/*
 * Drives the hero list screen. It slides a title and a paged grid into view and fills the grid
 * with slots: one per hero, then empty owned slots, then unexpanded slots. From there it hands off
 * to a detail panel, an order panel or another window. m_NowScene records which panel has focus,
 * so back presses and window changes go to the right place. m_MenuLock blocks a second leave, back
 * or lock request while a slide-out or a lock packet is pending. LateUpdate keeps only the slots
 * near the visible clip area enabled and refreshes their data as they scroll in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;

public class HeroListControl : MonoBehaviour {

  /// <summary>
  /// Which panel currently has input: TouchBack routes the back press by it, and ChangeScene only
  /// leaves from MAINMENU.
  /// </summary>
  public enum Scene
  {
    MAINMENU,
    DETAIL,
    ORDER
  }

  public float m_fMoveTimeDelta = 0.05f;
  public float m_fMoveSpeed = 0.1f;
  public GameObject m_HeroListTitle;
  public CommonList m_CommonList;
  public UILabel m_HeroNumber;

  /// <summary>
  /// Resting positions recorded by Init before the slide offset is applied; both effects and Resume
  /// move relative to them.
  /// </summary>
  private Vector3 m_TitleStartPos;
  private Vector3 m_MenuStartPos;

  [HideInInspector]
  public HeroWndControl m_HeroWndControl;
  public Order m_Order;
  public HeroDetail m_HeroDetail;
  /// <summary>
  /// Hero slots keyed by their list index; because the list is sorted, Values[i] is the slot for
  /// the i-th hero, which HeroUpdate relies on.
  /// </summary>
  private SortedList<int, HeroSet> m_HeroList = new SortedList<int, HeroSet>();
  /// <summary>
  /// Set while a slide-out or a lock request is in flight; cleared at the end of LeaveEffect, in
  /// HeroLockResponse or in OnTimeout.
  /// </summary>
  bool m_MenuLock = false;
  /// <summary>
  /// Slot shown in the detail panel, refreshed when the lock response arrives.
  /// </summary>
  HeroSet m_NowHero;
  public Scene m_NowScene;

  //--------------------------------------------------------------
  public void ChangeScene(string pNextWnd){
    switch(m_NowScene){
    case Scene.MAINMENU:
      Leave(pNextWnd);
      break;
    default:
      break;
    }
  }
	
  public void TouchBack(){
    switch(m_NowScene){
    case Scene.MAINMENU:
      this.Back();
      break;
    case Scene.DETAIL:
      m_HeroDetail.Back ();
      break;
    case Scene.ORDER:
      m_Order.Back();
      break;
    default:
      break;
    }
  }

  /// <summary>
  /// Records the resting positions first, then shifts the title 750 left and the list 750 right so
  /// OpenEffect can slide them back.
  /// </summary>
  void Init(){
    m_TitleStartPos = m_HeroListTitle.transform.position;
    m_MenuStartPos = m_CommonList.gameObject.transform.position;
    m_HeroListTitle.transform.position += new Vector3(-750, 0, 0);
    m_CommonList.gameObject.transform.position += new Vector3(750, 0, 0);
    m_HeroListTitle.SetActive(true);
    m_CommonList.gameObject.SetActive(true);
  }

  /// <summary>
  /// Puts both back at rest and hides them, so the next Init records the correct start positions
  /// again.
  /// </summary>
  void Resume(){
    m_HeroListTitle.transform.position = m_TitleStartPos;
    m_CommonList.gameObject.transform.position = m_MenuStartPos;
    m_HeroListTitle.SetActive(false);
    m_CommonList.gameObject.SetActive(false);
  }

  public void Open(){
    m_NowScene = Scene.MAINMENU;
    Init();
    // Shows owned heroes against the overall limit using format string 420.
    m_HeroNumber.text = string.Format(_GAMEDATA_<uint, _STRINGDATA_>.GetData(420).pString, 
                                      GData.PlayerParams.m_Heros.Count, GData.PlayerParams.GetALLHeroLimit());
    Load();
    m_CommonList.DragPanelRecordPos = m_CommonList.PanelStartPosition;
    m_CommonList.checkPageBtn();
    StartCoroutine(OpenEffect());
  }

  /// <summary>
  /// Ignored while m_MenuLock is set, so repeated taps start only one slide-out.
  /// </summary>
  void Leave(string pNextWnd){
    if(m_MenuLock) {
      return;
    }
    m_MenuLock = true;
    StartCoroutine(LeaveEffect (pNextWnd));
  }

  void Back(){
    if(m_MenuLock) {
      return;
    }
    m_MenuLock = true;
    StartCoroutine(LeaveEffect ("Back"));
  }

  /// <summary>
  /// Culls the grid by hand. The clip rectangle (center x,y, size z,w) is converted into grid-local
  /// coordinates and widened by 66 on each side, and only slots whose Center falls inside stay
  /// enabled.
  /// </summary>
  void LateUpdate(){
    if (m_CommonList.m_ListPanel.CheckVisibility) {
      float testX1 = m_CommonList.m_ListPanel.clipRange.x - m_CommonList.m_ListPanel.clipRange.z / 2 - m_CommonList.m_Grid.transform.localPosition.x - 66;
      float testX2 = m_CommonList.m_ListPanel.clipRange.x + m_CommonList.m_ListPanel.clipRange.z / 2 - m_CommonList.m_Grid.transform.localPosition.x + 66;
      float testY1 = m_CommonList.m_ListPanel.clipRange.y - m_CommonList.m_ListPanel.clipRange.w / 2 - m_CommonList.m_Grid.transform.localPosition.y - 66;
      float testY2 = m_CommonList.m_ListPanel.clipRange.y + m_CommonList.m_ListPanel.clipRange.w / 2 - m_CommonList.m_Grid.transform.localPosition.y + 66;

      foreach (HeroSet hero in m_CommonList.m_Grid.GetComponentsInChildren<HeroSet>(true)) {
        hero.enabled = hero.Center.x >= testX1 && hero.Center.x <= testX2 && hero.Center.y >= testY1 && hero.Center.y <= testY2;
        if (hero.enabled) {
          // Visible slots get their full data applied and are snapped back to their layout
          // position every frame.
          hero.SetData (hero.m_HeroData);
          hero.transform.localPosition = hero.Center;
        }
      }
      m_CommonList.m_ListPanel.Refresh ();
    }
  }

  public void Load(){
    m_HeroList.Clear ();
    List<DB_HERO_DATA> Heros = Filter(GData.PlayerParams.GetHeroList ());

    // Page count is whichever is larger, hero count or limit, at 20 slots a page, rounded up with
    // at least one page: 45 gives 3, 40 gives 2, 0 gives 1.
    int MaxMun = Heros.Count > GData.PlayerParams.GetALLHeroLimit () ? Heros.Count : GData.PlayerParams.GetALLHeroLimit ();
    if (MaxMun % 20 != 0 || MaxMun == 0) {
      MaxMun = MaxMun / 20 + 1;
    } else {
      MaxMun = MaxMun / 20;
    }

    m_CommonList.LoadData (MaxMun);

    UnityEngine.Object Na1 = Resources.Load ("THSGUIEx/HeroWnd/Hero");
    UnityEngine.Object Na2 = Resources.Load ("THSGUIEx/HeroWnd/NullHero");
    UnityEngine.Object Na3 = Resources.Load ("THSGUIEx/HeroWnd/NotExpand");
		
    // Col runs over 24 cells: Col%6 is the column inside a 6-wide block of 840 units and Col/6 is
    // the row (0 to 3). Heroindex steps through the blocks, so g = Heroindex*6 + Col%6 is the
    // global column, drawn at x = g*140.
    for (int Col = 0; Col<24; Col++) {

      HeroSet CloneH1 = null;
      HeroSet CloneH2 = null;
      HeroSet CloneH3 = null;
    
      int Heroindex = 0;
      while (true) {
        // Maps global column g and row to a list index in pages of 5 columns by 4 rows, filled row
        // by row: g=7, row 1 gives (7/5)*20 + 5 + 7%5 = 27. i grows with Heroindex, so the first
        // index past the last page ends this cell's loop.
        int i = ((Heroindex * 6 + Col%6) / 5) * 20 + Col/6 * 5 + (Heroindex * 6 + Col%6) % 5;

        if(i >= MaxMun*20){
          break;
        }

        Vector3 pos = new Vector3 (Heroindex * 840 + Col%6 * 140, Col/6 * -137, 0);

        // Indices below the hero count show a hero, indices below the limit are empty owned slots,
        // and the rest are unexpanded slots.
        if(i < Heros.Count){
          // Only the first slot of each kind for this Col is instantiated from a prefab and
          // parented; later ones come from Clone on the previous one.
          if(CloneH1 == null){
            CloneH1 = (Instantiate (Na1) as GameObject).GetComponent<HeroSet> ();
            CloneH1.transform.parent = m_CommonList.m_Grid;
            CloneH1.transform.localPosition = pos;
            // Only the instantiated slot gets SetData here; clones get SetHeroData, and LateUpdate
            // applies SetData once they are visible.
            CloneH1.SetData (Heros [i]);
          }else{
            CloneH1 = CloneH1.Clone();
            CloneH1.SetHeroData(Heros[i]);
          }
          CloneH1.Center = pos;
          CloneH1.m_ClickFunc = HeroClick;
          CloneH1.m_DragFunc = m_CommonList.Drag;
          CloneH1.m_ReleaseFunc = m_CommonList.Release;
          // Only hero slots are recorded, under index i; empty and unexpanded slots get drag
          // handlers but no click handler.
          m_HeroList.Add(i, CloneH1);
        } else if(i < GData.PlayerParams.GetALLHeroLimit ()){
          if(CloneH2 == null){
            CloneH2 = (Instantiate (Na2) as GameObject).GetComponent<HeroSet> ();
            CloneH2.transform.parent = m_CommonList.m_Grid;
            CloneH2.transform.localPosition = pos;
          }else{
            CloneH2 = CloneH2.Clone();
          }
          CloneH2.Center = pos;
          CloneH2.m_DragFunc = m_CommonList.Drag;
          CloneH2.m_ReleaseFunc = m_CommonList.Release;
        } else {
          if(CloneH3 == null){
            CloneH3 = (Instantiate (Na3) as GameObject).GetComponent<HeroSet> ();
            CloneH3.transform.parent = m_CommonList.m_Grid;
            CloneH3.transform.localPosition = pos;
          }else{
            CloneH3 = CloneH3.Clone();
          }
          CloneH3.Center = pos;
          CloneH3.m_DragFunc = m_CommonList.Drag;
          CloneH3.m_ReleaseFunc = m_CommonList.Release;
        }
        Heroindex ++;
      }
    }

    //clean
    foreach (UIButtonOffset Hs in m_CommonList.m_Grid.GetComponentsInChildren<UIButtonOffset>(true)) {
      Destroy(Hs);
    }

  }

  /// <summary>
  /// Hides the main camera while the detail panel is up and wires its close and lock callbacks;
  /// DetailClose turns the camera back on.
  /// </summary>
  void HeroClick(DB_HERO_DATA Hero, HeroSet NowHero){
    m_NowScene = Scene.DETAIL;
    m_NowHero = NowHero;
    m_HeroDetail.gameObject.SetActive (true);
    m_HeroDetail.SetData (Hero);
    m_HeroDetail.StartTextRun ();
    GData.m_CameraMain.gameObject.SetActive (false);
    m_HeroDetail.m_Close = DetailClose;
    m_HeroDetail.m_LockFunc = HeroLock;
    m_HeroDetail.Open ();
  }

  void HeroLock(DB_HERO_DATA Hero, bool IsLock){
    if(m_MenuLock){
      return;
    }
    m_MenuLock = true;
    // The lock stays set until HeroLockResponse or OnTimeout runs, so only one lock request is
    // pending at a time.
    NetworkTask.PostPacket (new C2M_LockHero{ UniqueID = Hero.uniqID, IsLock = IsLock }, this);
  }

  /// <summary>
  /// Applies the updated record to both the grid slot and the detail panel, then allows further
  /// requests.
  /// </summary>
  public void HeroLockResponse(DB_HERO_DATA Hero){
    m_NowHero.SetData (Hero);
    m_HeroDetail.SetData (Hero);
    m_MenuLock = false;
  }

  void DetailClose(){
    GData.m_CameraMain.gameObject.SetActive (true);
    m_NowScene = Scene.MAINMENU;
  }

  void OrderOpen(){
    m_Order.m_UpdateFunc = HeroUpdate;
    m_Order.m_CloseFunc = OrderClose;
    m_Order.SetButtonSprite ();
    m_Order.gameObject.SetActive (true);
    m_NowScene = Scene.ORDER;
  }
  void OrderClose(){
    m_NowScene = Scene.MAINMENU;
  }
 
  /// <summary>
  /// Refreshes slots in place when the order panel reports a change; if the hero count differs from
  /// the slot count, nothing is updated. Hidden slots get SetHeroData only, and LateUpdate calls
  /// SetData once they are visible.
  /// </summary>
  void HeroUpdate(){
    List<DB_HERO_DATA> Heros = Filter (GData.PlayerParams.GetHeroList ());
	  
    if (Heros.Count == m_HeroList.Count) {
      for (int i=0; i<Heros.Count; i++) {
        if(m_HeroList.Values[i].enabled){
          m_HeroList.Values [i].SetData (Heros [i]);
        } else {
          m_HeroList.Values[i].SetHeroData (Heros [i]);
        }
      }
    }
  }

  /// <summary>
  /// Returns the list unchanged, so every hero is shown.
  /// </summary>
  List<DB_HERO_DATA> Filter(List<DB_HERO_DATA> Heros){
    return Heros;
  }

  void OnTimeout(){
    m_MenuLock = false;
  }

  /// <summary>
  /// Slides title and list from the Init offset back to rest over m_fMoveSpeed seconds; at half
  /// time each is still 375 units out. The final assignments snap both exactly home.
  /// </summary>
  IEnumerator OpenEffect(){
    Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
    Vector3 MenuMoveDis = new Vector3(750, 0, 0);
    float fStartTime = Time.time;
    while (Time.time - fStartTime < m_fMoveSpeed) {
      float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
      m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis * (1 - fFactor);
      m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * (1 - fFactor);
      yield return new WaitForEndOfFrame();
    }
    m_HeroListTitle.transform.position = m_TitleStartPos;
    m_CommonList.gameObject.transform.position = m_MenuStartPos;

  }

  /// <summary>
  /// Mirrors OpenEffect, sliding out to the full 750 offset; Resume then restores the positions and
  /// the lock is released. "Back" reopens the hero window and destroys this screen; any other name
  /// loads that window and destroys the whole hero window.
  /// </summary>
  IEnumerator LeaveEffect(string pNextWnd){
    Vector3 TitleMoveDis = new Vector3(-750, 0, 0);
    Vector3 MenuMoveDis = new Vector3(750, 0, 0);
    float fStartTime = Time.time;
    while (Time.time - fStartTime < m_fMoveSpeed) {
      float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;
      m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;
      m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis * fFactor;
      yield return new WaitForEndOfFrame();
    }
    m_HeroListTitle.transform.position = m_TitleStartPos + TitleMoveDis;
    m_CommonList.gameObject.transform.position = m_MenuStartPos + MenuMoveDis;

    Resume();
    m_MenuLock = false;
    switch(pNextWnd){
    case "Back":
      m_HeroWndControl.Open();
      Destroy(gameObject);
      break;
    default:
      m_HeroWndControl.m_MainScreenControll.LoadNextWnd(pNextWnd);
      Destroy(m_HeroWndControl.gameObject);
      break;
    }
  }
}
