/*
 * A single shared loading indicator. CreateNowLoading builds the prefab only when no instance
 * exists, then resets the time limit and target and picks the timeout text by server type. Start
 * records the start time, hides the percent label, shows the blocker according to m_ShowBlock, and
 * picks a random character animation. Update tracks progress; once the limit passes, it hides the
 * indicator, opens a CommonAskWnd whose two buttons both call Tip, and posts message 20004 to the
 * network task. Tip sends OnTimeout to the target and destroys the indicator, clearing g_Instance.
 */
using System;
using UnityEngine;

public class NowLoading : MonoBehaviour
{
  public static NowLoading g_Instance = null;

  public UISprite m_LoadWord;

  public UISprite m_Hime;
  public UISpriteAnimation m_HimeAnime;

  public UILabel m_Percent;

  public GameObject m_Block;

  public float m_Value;

  public MonoBehaviour m_Target;

  private float m_nMaxTime;

  private float m_Start;

  public GameObject[] m_Points = new GameObject[3];
  public float m_PointRunSpeed = 0.5f;

  private float m_UpdtateTime;

  public bool m_ShowBlock = true;

  public static NowLoading CreateNowLoading(float maxtime, MonoBehaviour target = null)
  {
    if (g_Instance == null)
    {
      // Only the first call creates the object; later calls reuse it and only reset the limit,
      // target and message.
      g_Instance = ( UnityEngine.Object.Instantiate( GData.dataLoadManager.LoadObject( "THSGUIEx/Common/NowLoading" ) ) as GameObject ).GetComponent<NowLoading>();
      g_Instance.transform.parent = GData.m_MainPanel.transform;
      g_Instance.gameObject.SetActive(true);
    }

    g_Instance.SetMaxTime( maxtime );

    g_Instance.m_Target = target;

    TELRELIN.GameData._STRINGDATA_ data = null;
    // Any server type not listed leaves data null, so m_TimeoutMsg keeps its earlier value, which
    // is empty on a new instance.
    if ( GData.g_ServerType == GData.SERVERTYPE.LOCAL ||
        GData.g_ServerType == GData.SERVERTYPE.FY ||
        GData.g_ServerType == GData.SERVERTYPE.TW_TEST ||
        GData.g_ServerType == GData.SERVERTYPE.TW)
    {
        data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(686);
    }
    else if (GData.g_ServerType == GData.SERVERTYPE.CN_TEST || 
            GData.g_ServerType == GData.SERVERTYPE.CN_BILI ||
            GData.g_ServerType == GData.SERVERTYPE.CN_UO ||
            GData.g_ServerType == GData.SERVERTYPE.CN_IOS)
    {
        data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(687);
    }
    else if (GData.g_ServerType == GData.SERVERTYPE.JP_TEST ||
            GData.g_ServerType == GData.SERVERTYPE.JP)
    {
        data = TELRELIN.GameData._GAMEDATA_<uint, TELRELIN.GameData._STRINGDATA_>.GetData(688);
    }

    if (data != null)
    {
        g_Instance.m_TimeoutMsg = data.pString;
    }

    return g_Instance;
  }

  public static void DestroyNowLoading()
  {
    if (g_Instance != null)
    {
      Destroy(g_Instance.gameObject);
    }

    g_Instance = null;
  }

  public void SetMaxTime(float time)
  {
    // float.MaxValue is stored as is and means the indicator never times out.
    if (time == float.MaxValue)
    {
      m_nMaxTime = float.MaxValue;
    }
    else
    {
      // m_Start stays 0 until Start runs, so a first call uses the time directly. On reuse, the
      // limit counts from this call: if the indicator started 5 seconds ago and time is 10, the
      // limit becomes 15.
      if(m_Start == 0)
        m_nMaxTime = time;
      else
        m_nMaxTime = (Time.time - m_Start) + time;
    }
  }

  void Start()
  {
    m_Start = Time.time;

    m_UpdtateTime = Time.realtimeSinceStartup + m_PointRunSpeed;

    m_Percent.gameObject.SetActive( false );

    m_Block.SetActive( m_ShowBlock );

    uint himeNowRead = (uint)TELRELIN.Utility.GetRandomInt(4);
    // A result of 3 is raised to 4, so 1003 is never chosen. For example, 2 becomes 1002 and loads
    // Data/mon1002/mon1002.
    if ( himeNowRead == 3 )
        himeNowRead++;
    himeNowRead += 1000;
    string hime = "Data/mon" + himeNowRead + "/mon" + himeNowRead;
    GameObject data = GData.dataLoadManager.LoadObject(hime);
    if (data != null)
    {
        g_Instance.m_Hime.atlas = data.GetComponent<UIAtlas>();
        g_Instance.m_HimeAnime.namePrefix = himeNowRead.ToString() + "wk";
    }
  }

  void Update()
  {
    // Deactivating the object stops later Update calls, so the dialog and message 20004 go out
    // once per timeout.
    if (gameObject.activeSelf && (Time.time - m_Start) > m_nMaxTime)
    {
      gameObject.SetActive( false );
      CommonAskWnd.CreateCommonAskWnd(string.Empty, m_TimeoutMsg, Tip, Tip);

      GData.PostMessage(TELRELIN.Tasks.Base.TaskType.NetworkTask, 20004, new System.Object());
    }
    else if ( m_nMaxTime > 0 )
    {
      m_Value = (Time.time - m_Start) / m_nMaxTime;
    }

    m_Value = Mathf.Clamp01(m_Value);

    // Example: 3 seconds into a 12-second limit gives 0.25 and "25%".
    m_Percent.text = ( (int) ( m_Value * 100 ) ) + "%";

    // Dot animation on unscaled real time. After each interval one more dot appears (index 0, 1,
    // 2); when the index reaches 3, all dots hide and the timer restarts. The first cycle waits
    // one extra interval, because m_UpdtateTime starts one interval ahead.
    if ((Time.realtimeSinceStartup - m_UpdtateTime) > m_PointRunSpeed)
    {
      float time = Time.realtimeSinceStartup - m_UpdtateTime - m_PointRunSpeed;

      int index = (int) (time / m_PointRunSpeed);

      if (index < 3)
      {
        if (!m_Points[index].activeSelf)
        {
          m_Points[index].SetActive(true);
        }
      }
      else
      {
        m_UpdtateTime = Time.realtimeSinceStartup;

        foreach (GameObject obj in m_Points)
        {
          obj.SetActive(false);
        }
      }
    }
  }

    public string m_TimeoutMsg = string.Empty;

  private bool Tip()
  {
    if ( m_Target != null )
    {
      m_Target.SendMessage( "OnTimeout", SendMessageOptions.DontRequireReceiver );
    }

    // Clearing the target makes OnTimeout go out at most once, even though both dialog buttons
    // call Tip.
    m_Target = null;

    DestroyNowLoading();

    return true;
  }

}
