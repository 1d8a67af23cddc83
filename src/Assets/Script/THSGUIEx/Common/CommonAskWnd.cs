/*
 * Manages stacked modal question dialogs. Each factory loads a prefab variant, instantiates it and
 * hands it to the core CreateCommonAskWnd overload. That overload plays a sound, fills the title
 * and content, stores the callbacks, parents the dialog under the main panel, registers it in
 * g_Asks and calls Order. Order restacks all registered dialogs by depth and shows the dark
 * backdrop only on the first; OnDestroy unregisters the dialog and restacks again. Button handlers
 * run their callback and destroy the dialog when the callback is null or returns true.
 */
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient;
using TELRELIN.Network.Protocols.GameClient.GameServer;

public class CommonAskWnd : MonoBehaviour
{
	// 存放所有问答框的列表
	protected static List<CommonAskWnd> g_Asks = new List<CommonAskWnd>();
	/// <summary>
	/// Number of dialogs currently registered in g_Asks.
	/// </summary>
	public static int AskCount { get { return g_Asks.Count; } }

	public UISprite m_BlackMark;
	public UILabel m_TitleLabel;
	public UILabel m_ContentLabel;
	/// <summary>
	/// The extra-callback path expects at least three buttons: OK, cancel and a hidden third.
	/// </summary>
	public GameObject[] m_Buttons;
	public UILabel[] m_ButtonLabel;

	public UILabel m_PuzzleTitle;
	public PuzzleSet m_PuzzleSet;
	/// <summary>
	/// CreatePuzzleYesNo resizes, moves or shows every one of the seven entries, so the prefab must
	/// fill them all.
	/// </summary>
	public Transform[] m_PuzzlePos = new Transform[7];

	public delegate bool Func(); // 回调函数
	public Func m_OKFunc = null;
	public Func m_CancelFunc = null; // 返回true表示应该销毁对话框，是false表示不销毁对话框
	public Func m_ExtraFunc = null;
	/// <summary>
	/// Used only by ExitClick, where it takes the place of m_CancelFunc; callers assign it
	/// directly.
	/// </summary>
	public Func m_ExitFunc = null;

#region 全局方法
	/// <summary>
	/// Runs on every destruction path, so g_Asks stays in step and the remaining dialogs each move
	/// up one slot.
	/// </summary>
	private void OnDestroy()
	{
		g_Asks.Remove(this);
		Order();
	}

	protected static void Order()
	{
		// 调整对话框位置，黑色边框是否显示
		for (int i = 0; i < g_Asks.Count; i++)
		{
			// World z is -10 per slot: with three dialogs they sit at -10, -20 and -30, and only
			// index 0 shows the backdrop.
			g_Asks[i].transform.position = new Vector3(0, 0, -10) * (i + 1);
			g_Asks[i].m_BlackMark.enabled = (i == 0);
		}
	}

	// 静态方法创建CommonAskWnd的实例
	public static CommonAskWnd CreateCommonAskWnd(string title, string content, Func ok, Func cancel, CommonAskWnd ask)
	{
		return CreateCommonAskWnd(title, content, ok, cancel, ask,null);
	}

	/// <summary>
	/// Core overload: the caller supplies an already instantiated dialog, which must not be null. A
	/// non-null extra moves the first two buttons 40 units apart, one each way, and reveals the
	/// third.
	/// </summary>
	public static CommonAskWnd CreateCommonAskWnd(string title, string content, Func ok, Func cancel, CommonAskWnd ask,Func extra)
	{
		AudioClip sound = GData.dataLoadManager.LoadAsAudioClip("Data/snd913"); 
		if(sound != null)
		{
			NGUITools.PlaySound(sound);
		}

		if (ask.m_TitleLabel != null)
		{
			ask.m_TitleLabel.text = title;
		}
		if (ask.m_ContentLabel != null)
		{
			ask.m_ContentLabel.text = content;
		}
		ask.m_OKFunc = ok;
		ask.m_CancelFunc = cancel;
		
		ask.transform.parent = GData.m_MainPanel.transform; 
		// 改transform.parent,注意localPosition三个维度的影响

		if(extra != null)
		{
			ask.m_ExtraFunc = extra;
			ask.m_Buttons[0].transform.localPosition -= new Vector3(40,0,0);
			ask.m_Buttons[1].transform.localPosition += new Vector3(40,0,0);
			ask.m_Buttons[2].SetActive(true);
		}
		ask.gameObject.SetActive(true);

		
		
		// Registering after activation and then restacking puts the new dialog last, at the most
		// negative z.
		g_Asks.Add(ask);
		Order();

		return ask;
	}
	
	/// <summary>
	/// <summary> 静态方法创建CommonAskWnd的实例 </ summary>
	/// </summary>
	/// <param name="title"></param>
	/// <param name="content"></param>
	/// <param name="ok"> OK按钮的功能委托 </ param>
	/// <param name="cancel"> Cancel按钮的功能委托 </ param>
	/// <returns> 创建好的Ask UI </ returns>
	public static CommonAskWnd CreateCommonAskWnd(string title, string content, Func ok = null, Func cancel = null)
	{
		// Returns null when the prefab or its component is missing, and nothing is registered in
		// that case.
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonAskWnd");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}

		return CreateCommonAskWnd(title, content, ok, cancel, theAsk);
	}

	/// <summary>
	/// <summary> 静态方法创建CommonAskWnd的实例 </ summary>
	/// </summary>
	/// <param name="title"></param>
	/// <param name="content"></param>
	/// <param name="ok"> OK按钮的功能委托 </ param>
	/// <param name="cancel"> Cancel按钮的功能委托 </ param>
	/// <returns> 创建好的Ask UI </ returns>
	public static CommonAskWnd CreateCommonYesNoWnd(string title, string content, Func ok, Func cancel = null)
	{
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonYesNoWnd");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}
		// Button labels come from text entries 1018 and 1010; otherwise this matches the plain
		// dialog apart from the prefab.
		theAsk.m_ButtonLabel[0].text = GData.GetData(1018).pString;
		theAsk.m_ButtonLabel[1].text = GData.GetData(1010).pString;

		return CreateCommonAskWnd(title, content, ok, cancel, theAsk);
	}
	
	/// <summary>
	/// Puzzle variant of the yes/no dialog. It grows four layout parts by 400 in y scale, lowers
	/// two by 400 and shows the seventh. The title uses text entry 139 as a format string with
	/// PuzzleComment as its argument.
	/// </summary>
	public static CommonAskWnd CreatePuzzleYesNo(string title, string content, byte type, int[] Puzzle, string PuzzleComment, Func ok, Func cancel)
	{
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonYesNoWnd");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}

		theAsk.m_ButtonLabel[0].text = GData.GetData(1018).pString;
		theAsk.m_ButtonLabel[1].text = GData.GetData(1010).pString;

		theAsk.m_PuzzlePos[0].localScale += new Vector3(0,400,0);
		theAsk.m_PuzzlePos[1].localScale += new Vector3(0,400,0);
		theAsk.m_PuzzlePos[2].localScale += new Vector3(0,400,0);
		theAsk.m_PuzzlePos[3].localScale += new Vector3(0,400,0);
		theAsk.m_PuzzlePos[4].localPosition += new Vector3(0,-400,0);
		theAsk.m_PuzzlePos[5].localPosition += new Vector3(0,-400,0);
		theAsk.m_PuzzlePos[6].gameObject.SetActive(true);
		
		theAsk.m_PuzzleTitle.text = string.Format(GData.GetData(139).pString,PuzzleComment);
		theAsk.m_PuzzleTitle.gameObject.SetActive(true);
		theAsk.m_PuzzleSet.gameObject.SetActive(true);
		theAsk.m_PuzzleSet.SetData(Puzzle,type,false);
		theAsk.m_PuzzleSet.SetType(type);
		
		return CreateCommonAskWnd(title, content, ok, cancel, theAsk);
	}
	
	public static CommonAskWnd CreateCommonYesNoWndWithNoTitle(string content, Func ok, Func cancel)
	{
		return CreateCommonYesNoWndWithNoTitle(content, ok, cancel, GData.GetData(1018).pString,GData.GetData(1010).pString);
	}

	/// <summary>
	/// Uses an empty title, and the two button labels come from the arguments.
	/// </summary>
	public static CommonAskWnd CreateCommonYesNoWndWithNoTitle(string content, Func ok, Func cancel,string EnterLabel,string CancelLabel)
	{
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonYesNoWndWithNoTitle");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}

		theAsk.m_ButtonLabel[0].text = EnterLabel;
		theAsk.m_ButtonLabel[1].text = CancelLabel;

		return CreateCommonAskWnd(string.Empty, content, ok, cancel, theAsk);
	}
	
	/// <summary>
	/// one, two and three become the OK, cancel and extra callbacks; the button labels keep the
	/// prefab's text.
	/// </summary>
	public static CommonAskWnd CreateCommonThreeChoiceWnd(string content, Func one, Func two, Func three)
	{
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonYesNoWndWithNoTitle");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}

		return CreateCommonAskWnd(string.Empty, content, one, two, theAsk, three);
	}

	public static CommonAskWnd CreateCommonScrollWnd(string title, string content, Func ok, Func cancel)
	{
		GameObject askPrefab = GData.dataLoadManager.LoadObject("THSGUIEx/Common/CommonScrollWnd");
		if (askPrefab == null)
		{
			return null;
		}

		CommonAskWnd theAsk = ((GameObject)Instantiate(askPrefab)).GetComponent<CommonAskWnd>();
		if (theAsk == null)
		{
			return null;
		}

		return CreateCommonAskWnd(title, content, ok, cancel, theAsk);
	}
	
	/// <summary>
	/// Destroy takes effect later in the frame, so indices stay valid inside the loop. Each
	/// OnDestroy then finds its entry already gone from the cleared list.
	/// </summary>
	public static void Clear()
	{
		for (int i = 0; i < g_Asks.Count; i++)
		{
			Destroy(g_Asks[i].gameObject);
		}
		g_Asks.Clear();
	}
	
	/// <summary>
	/// Matches on the GameObject name and returns the first hit, or null if there is none.
	/// </summary>
	public static CommonAskWnd Get(string name)
	{
		for (int i = 0; i < g_Asks.Count; i++)
		{
			if (g_Asks[i].name == name)
			{
				return g_Asks[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// <summary> 最下层的黑色框的按键 [关闭窗口] 触发的事件 </ summary>
	/// </summary>
	private void BlackMarkClick()
	{
		// 不为空且返回真，或者为空
		if (m_CancelFunc == null || m_CancelFunc())
		{
			Destroy(gameObject);
		}
	}

	private void ExtraButtonClick()
	{
		if(m_ExtraFunc == null || m_ExtraFunc())
		{
			Destroy(gameObject);
		}
	}
	
	private void EnterClick()
	{
		if(m_OKFunc == null || m_OKFunc())
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// When m_ExitFunc is set, it alone decides and m_CancelFunc is not called; otherwise an exit
	/// click behaves like a backdrop click.
	/// </summary>
	private void ExitClick()
	{
		if(m_ExitFunc != null) 
		{
			if(m_ExitFunc())
			{
				Destroy(gameObject);
			}
		}
		else if (m_CancelFunc == null || m_CancelFunc())
		{
			Destroy(gameObject);
		}
	}
#endregion
}
