/*
 * Slides a screen's title and menu buttons in when the screen opens and out when it leaves. Start
 * runs Init, which records the title's position and pushes the title 370 left and the menu down.
 * StartOpen then moves the menu back, slides the title in, and starts one coroutine per menu
 * entry, each delayed by m_fMoveTimeDelta more than the one before. ChangeScene reverses this:
 * entries leave last-to-first, and when entry 0 finishes the title slides out. After that the
 * parent's MainScreenControll loads the next window and this object is destroyed. Start must have
 * run first, because it takes MainScreenControll from the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonWndControll : MonoBehaviour
{
  [SerializeField]private GameObject m_TSParent = null;     //TS 物件
  [SerializeField]private MainScreenControll m_MainScreenControll;

  public GameObject m_TitleObj;
  public GameObject m_MenuObj;

  private Vector3 m_TitleStartPos;

  public float m_fMoveTimeDelta = 0.05f;
  public float m_fMoveSpeed = 0.3f;

  public List<GameObject> m_MenuList = new List<GameObject>();

  bool m_bStartOpen = false;

  void Start()
  {
    //初始化
    Init();
    //開場
    StartOpen();

    //TS 物件
    m_TSParent = this.transform.parent.gameObject;
    // This replaces any serialized value, and TitleLeave depends on it to load the next window.
    m_MainScreenControll = m_TSParent.GetComponent<MainScreenControll>();
  }

  void Update()
  {
    // Runs once, on the first Update. An entry at x 0 moves to -670, which is where MenuOpen's
    // slide begins; an entry already at -670 stays put.
    if (false == m_bStartOpen)
    {
      //第一次更新完時開啟始終顯示, 修正位置
      m_bStartOpen = true;

      foreach (GameObject obj in m_MenuList)
      {
        if (obj.transform.localPosition.x != -670f)
        {
          obj.transform.localPosition += new Vector3(-670f , 0f , 0f );
        }
      }
    }
  }

  /// <summary>
  /// 變換場景
  /// </summary>
  /// <param name="NextWnd"></param>
  public void ChangeScene( string NextWnd )
  {
    EndLeave( NextWnd );
  }

  //初始化
  void Init()
  {
    //所有物件位置
    m_TitleStartPos = m_TitleObj.transform.position;

    //不顯示
    m_TitleObj.transform.position += new Vector3(-370 , 0 , 0);
    // StartOpen adds the same 800 back at once, so the menu object's net vertical move is zero.
    m_MenuObj.transform.position += new Vector3(0 , -800 , 0);
  }

  //開場
  void StartOpen()
  {
    //工具鈕從上面出現
    m_MenuObj.transform.position += new Vector3(0 , 800 , 0);
    StartCoroutine(TitleOpen());

    // Staggered starts: with the 0.05 default, entry 3 begins 0.15 seconds after entry 0.
    for (int i = 0; i < m_MenuList.Count; i++)
      StartCoroutine(MenuOpen(i , m_fMoveTimeDelta * i));
  }


  //離場
  void EndLeave(string pNextWnd)
  {
    // The last entry has no delay and entry 0 waits (Count-1)*delta, so entry 0 finishes last and
    // starts TitleLeave. With an empty list no coroutine starts and TitleLeave is never reached.
    for (int i = m_MenuList.Count-1; i >= 0; i--)
      StartCoroutine(MenuLeave(i , pNextWnd , m_fMoveTimeDelta * (m_MenuList.Count - 1 - i)));
  }

  //標題開場
  IEnumerator TitleOpen()
  {
    Vector3 TitleMoveDis = new Vector3(-370 , 0 , 0);

    float fStartTime = Time.time;
    while (Time.time - fStartTime < m_fMoveSpeed)
    {
      // Factor falls from 1 to 0. With a 0.3-second move, at 0.15 seconds the factor is 0.5 and
      // the title sits 185 left of its start.
      float fFactor = 1 - (Time.time - fStartTime) / m_fMoveSpeed;

      m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;

      yield return new WaitForEndOfFrame();
    }

    // Snaps to the exact final spot, because the last frame of the loop can stop short of it.
    m_TitleObj.transform.position = m_TitleStartPos;
  }

  //工具鈕開場
  IEnumerator MenuOpen(int nIndex , float fDelayTime)
  {
    yield return new WaitForSeconds(fDelayTime);

    Vector3 MovDis = new Vector3(-670 , 0 , 0);
    // The target x is 0, whatever the current x is; only y and z are kept.
    Vector3 StartPos = new Vector3(0 , m_MenuList[nIndex].transform.localPosition.y , m_MenuList[nIndex].transform.localPosition.z);

    float fStartTime = Time.time;
    while (Time.time - fStartTime < m_fMoveSpeed)
    {
      float fFactor = 1 - (Time.time - fStartTime) / m_fMoveSpeed;

      m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;

      yield return new WaitForEndOfFrame();
    }

    m_MenuList[nIndex].transform.localPosition = StartPos;
  }

  //標題離場
  IEnumerator TitleLeave(string NextWnd)
  {
    Vector3 TitleMoveDis = new Vector3(-370 , 0 , 0);

    float fStartTime = Time.time;
    while (Time.time - fStartTime < m_fMoveSpeed)
    {
      // Factor rises from 0 to 1, so the title moves from its start to 370 left.
      float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

      m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis * fFactor;

      yield return new WaitForEndOfFrame();
    }

    m_TitleObj.transform.position = m_TitleStartPos + TitleMoveDis;

    // The next window loads only after the whole exit animation ends.
    m_MainScreenControll.LoadNextWnd(NextWnd);
    Destroy(gameObject);
  }

  //工具鈕離場
  IEnumerator MenuLeave(int nIndex , string pNextWnd , float fDelayTime)
  {
    yield return new WaitForSeconds(fDelayTime);

    Vector3 MovDis = new Vector3(-670 , 0 , 0);
    // Starts from x 0 and ends at x -670 after the snap below.
    Vector3 StartPos = new Vector3(0 ,m_MenuList[nIndex].transform.localPosition.y , m_MenuList[nIndex].transform.localPosition.z);

    float fStartTime = Time.time;
    while (Time.time-fStartTime < m_fMoveSpeed)
    {
      float fFactor = (Time.time - fStartTime) / m_fMoveSpeed;

      m_MenuList[nIndex].transform.localPosition = StartPos + MovDis * fFactor;

      yield return new WaitForEndOfFrame();
    }

    //更正位置
    m_MenuList[nIndex].transform.localPosition = StartPos + MovDis;

    //最後離場的物件跑完才跑下個場景
    if (nIndex == 0)
      StartCoroutine(TitleLeave(pNextWnd));
  }
}
