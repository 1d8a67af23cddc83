/*
 * Drives a 12-slot rune board. The player presses a rune and drags across neighbouring runes to
 * build a chain, and on release the chain becomes a bitmask that is passed to the battle AI. Slots
 * 0–8 form a 3×3 grid, where index/3 is the row (0 at the bottom) and index%3 the column; slots
 * 9–11 hold the next runes, waiting above the top row. Shared static state (the chain list, the
 * slot table and the busy flags) links the per-rune input handlers to three static coroutines:
 * EliminateRune reshuffles and animates the board, RunePartical flies effects to adventurers, and
 * ChangeRune swaps runes in place. RunePartical cannot proceed until EliminateRune has recorded
 * the removed attack types and raised m_WaitTypeCal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillOrderSet : MonoBehaviour
{
	/// <summary>
	/// Found in Awake among the parents; the static methods reach it through g_Runes[0].
	/// </summary>
	BattleWnd m_BattleWnd;
	/// <summary>
	/// Runes of the chain being drawn, in link order. The last entry is the rune whose line follows
	/// the finger.
	/// </summary>
	static List<SkillOrderSet> g_LinkedRunes = new List<SkillOrderSet>();
	/// <summary>
	/// Multiplier badges and their shines created by SetMult2, kept so that all of them can be
	/// destroyed together when the board changes.
	/// </summary>
	static List<UISprite> g_Mult2s = new List<UISprite>();
	static List<UISprite> g_Shines = new List<UISprite>();
	/// <summary>
	/// Maps slot to rune. Runes move between slots during elimination, and each rune's m_Index is
	/// kept equal to its position here.
	/// </summary>
	public static SkillOrderSet[] g_Runes = new SkillOrderSet[12];
	/// <summary>
	/// Slot positions recorded in Awake. They stay fixed while runes move between slots, and every
	/// effect placed at a slot reads them.
	/// </summary>
	public static Vector3[] g_Pos = new Vector3[12];
	/// <summary>
	/// Must be set before Awake, which uses it as the slot key.
	/// </summary>
	public int m_Index;
	public UISprite m_Icon;
	UISprite m_Line;
	UISprite m_Point;
	UISprite m_Shine;
	UISprite m_Shine2;
	UISprite m_Mult;
	ParticleEmitter m_Par;
	/// <summary>
	/// Start point of the rune particles, set on release from the last rune's column and row.
	/// </summary>
	public static Vector3 m_FinalPosition;
	int m_Type;
	float m_ShineTime;
	float m_MultTime;
	/// <summary>
	/// True while a finger is down; a release waiting for the board gives up when a new press sets
	/// it.
	/// </summary>
	public static bool m_Pressing = false;
	static bool m_Eliminating = false;
	static bool m_Changing = false;
	static bool m_RuneFlying = false;
	/// <summary>
	/// Raised by EliminateRune once m_ATKType is filled; RunePartical waits on it and lowers it
	/// when done.
	/// </summary>
	static bool m_WaitTypeCal = false;
	public static Transform g_PopPanel = null;
	/// <summary>
	/// One flag for each of rune types 1–3, set when a rune of that type was removed.
	/// </summary>
	static bool[] m_ATKType = new bool[3];

	/// <summary>
	/// Assigning a type sets the icon to "rune" plus a two-digit number (type 3 gives "rune03") at
	/// pixel size. Board slots then scale it to 1.5×, while the waiting row stays at 1×.
	/// </summary>
	public int Type
	{
		set
		{	
			m_Type = value;
			m_Icon.spriteName = "rune" + m_Type.ToString("00");
			m_Icon.MakePixelPerfect();
			
			if (m_Index < 9)
				transform.localScale = transform.localScale * 1.5f;
		}
	}

	void Awake()
	{	
		g_Runes[m_Index] = this;
		g_Pos[m_Index] = transform.localPosition;
		m_BattleWnd = NGUITools.FindInParents<BattleWnd>(gameObject);
		m_Icon = GetComponent<UISprite>();
	}

	/// <summary>
	/// Frees the slot so the static table holds no destroyed rune.
	/// </summary>
	void OnDestroy()
	{
		g_Runes[m_Index] = null;
	}
	
	/// <summary>
	/// Only empties the list; the badge sprites themselves are not destroyed here.
	/// </summary>
	public static void OnBattleWndDestroy()
	{
		g_Mult2s.Clear();
	}

	/// <summary>
	/// The chain shine pulses between 0.8 and 1.0 alpha with a 0.2 s period. The multiplier shine
	/// pulses between 0.15 and 0.3 with a 1.5 s period, and is hidden while the rune is in a chain.
	/// </summary>
	void Update()
	{
		if (m_Shine != null)
			m_Shine.alpha = 0.8f +
							Mathf.Abs(Mathf.Sin((Time.time - m_ShineTime) / 0.2f * Mathf.PI))
							* 0.2f;
		
		if (m_Shine2 != null)
		{
			if (m_Shine != null)
			{
				m_Shine2.alpha = 0.0f;
			}
			else
			{			
				m_Shine2.alpha = 0.15f +
								Mathf.Abs(Mathf.Sin((Time.time - m_ShineTime) / 1.5f * Mathf.PI))
								* 0.15f;
			}
		}
		
		// The chain multiplier fades in over 0.2 s while this rune ends a chain of two or more;
		// otherwise it fades out over 0.5 s from m_MultTime and is then destroyed.
		if (m_Mult == null)
			return;
		
		else if (g_LinkedRunes.Count > 1 && g_LinkedRunes[g_LinkedRunes.Count - 1] == this)
		{
			m_Mult.alpha = Mathf.Clamp01((Time.time - m_MultTime) / 0.2f);
		}
		else if (Time.time - m_MultTime < 0.5f)
		{
			m_Mult.alpha = 1.0f - Mathf.Clamp01((Time.time - m_MultTime) / 0.5f);
		}
		else
		{
			// After destruction m_Mult compares equal to null, so later frames return early and
			// UpdateMult can create a fresh badge.
			Destroy(m_Mult.gameObject);
		}
	}

	/// <summary>
	/// Called by NGUI with true on press and false on release; it runs as a coroutine so a release
	/// can wait for the board to go idle.
	/// </summary>
	IEnumerator OnPress(bool press)
	{
		// Waiting-row runes take no input.
		if (m_Index >= 9)
			yield break;
		
		m_Pressing = press;
		if (press)
		{
			// Clears any chain left from an earlier press. It also resets the time scale, which
			// the next check may raise to 1.5× to hurry animations that are still running.
			ResetLinkRune();
			if (Eliminating || Changing || RuneFlying || AdventurerControll.Casting ||
				MainScreenControll.g_Instance.m_BattleWnd.m_Warning != null ||
				GData.m_CameraBattle.enabled == false || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
			{
				Time.timeScale = 1.5f;
			}

			// The finger point is where the touch ray meets the plane at the rune's z: origin +
			// direction × (z − origin.z) / direction.z.
			Ray ray = m_BattleWnd.m_RuneCamera.camera.ScreenPointToRay(UICamera.currentTouch.pos);
			g_LinkedRunes.Add(this);
			g_LinkedRunes[g_LinkedRunes.Count - 1].UpdateLine(
				ray.origin + ray.direction * (transform.position.z - ray.origin.z) / ray.direction.z
			);

			transform.parent.GetComponent<UIPanel>().Refresh();
			// The clip number grows with chain length, so the first rune plays snd918.
			NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd" + (917 + g_LinkedRunes.Count).ToString()));
		}
		else if (g_LinkedRunes.Count > 0)
		{
			// Saved because ResetLinkRune empties the list before the link tip is shown.
			int Count = g_LinkedRunes.Count;
			int Index = g_LinkedRunes[g_LinkedRunes.Count - 1].m_Index;
			float x = 0.0f;
			float y = 0.0f;
			
			// Particles start under the last rune's column and row; for example, last slot 7 gives
			// column 1 (x = 0) and the top row (y = −250).
			if (Index % 3 == 0) //L
				x = -180;
			else if (Index % 3 == 1) //C
				x = 0;
			else //R
				x = 180;
			
			if (Index > 5) //T
				y = -250;
			else if (Index > 2) //M
				y = -380;
			else //B
				y = -530;
			
			m_FinalPosition = new Vector3(x, y, 0.0f);
			
			// A release counts only while the finger is still over the last rune.
			if (RaycastLastRune())
			{
			// Removes the end rune's loose line toward the finger before waiting.
			if (g_LinkedRunes[g_LinkedRunes.Count - 1].m_Line != null)
					Destroy(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Line.gameObject);
				
				// Waits until no elimination, change, flight, cast, warning or effect is running.
				// A new press during the wait drops this release.
				while (Eliminating || Changing || RuneFlying || AdventurerControll.Casting ||
					MainScreenControll.g_Instance.m_BattleWnd.m_Warning != null ||
					GData.m_CameraBattle.enabled == false || MainScreenControll.g_Instance.m_BattleWnd.HasEffect())
				{
					if (m_Pressing)
						yield break;
					
					yield return 0;
				}
				
				// 511 sets bits 0–8, meaning the chain covered all nine board slots; that counts
				// as a full clear unless the first rune is type 6.
				short order = GetCurrentRuneOrder();
				bool all = order == 511 && g_LinkedRunes[0].m_Type != 6; //clean up	

				ResetLinkRune();
				
				// Continues only when the AI accepts the order and its first result is a
				// RuneResult, which carries the new layout and multipliers used by EliminateRune.
				if (m_BattleWnd.m_BattleAI.LoadOrder(order) && m_BattleWnd.m_BattleAI.m_ActionResules.Count > 0 &&
					m_BattleWnd.m_BattleAI.m_ActionResules[0] is BattleAI.RuneResult)
				{
					// Lowered before the coroutines start, so RunePartical waits until
					// EliminateRune has filled m_ATKType.
					m_WaitTypeCal = false;
					
					if (m_BattleWnd.m_LinkTip != null && Count > 1)
					{
						m_BattleWnd.m_LinkTip.gameObject.SetActive(true);
						// Tip sprite names are 140 plus the link count, so a 4-rune chain shows
						// "0143".
						m_BattleWnd.m_LinkTip.spriteName = (140 + Count - 1).ToString("0000");
						m_BattleWnd.m_LinkTip.MakePixelPerfect();
						m_BattleWnd.m_LinkTip.transform.localScale *= 1.5f;
					}
					
					// These coroutines run on the battle window, not on this rune, whose slot
					// changes during elimination.
					m_BattleWnd.StartCoroutine(EliminateRune(order,
							m_BattleWnd.m_BattleAI.m_ActionResules[0] as BattleAI.RuneResult,
							 m_BattleWnd.m_Adventurers));
					
					m_BattleWnd.StartCoroutine(RunePartical(m_BattleWnd.m_Adventurers));
					m_BattleWnd.StartCoroutine(m_BattleWnd.OnStart());
					m_BattleWnd.SaveOrder();
					m_BattleWnd.SetEliminate(all);
					m_BattleWnd.SetAtk();
				}
			}
			else
			{
				// Releasing away from the last rune cancels the chain.
				ResetLinkRune();
			}
		}
	}

	/// <summary>
	/// Returns the rune types that may be linked next, given the current chain and the AI's bonus
	/// link.
	/// </summary>
	HashSet<int> GetAvailableRune()
	{
		List<int> vs = new List<int>();
		foreach (SkillOrderSet sos in g_LinkedRunes)
		{
			// Type 5 is skipped and repeats are collapsed, so chain types 1,1,5,2 give vs = [1,2].
			if (sos.m_Type == 5)
				continue;
			else if (vs.Count <= 0 || sos.m_Type != vs[vs.Count - 1])
				vs.Add(sos.m_Type);
		}
		
		// Type 5 is always allowed. Otherwise the last non-5 type is allowed, or, for a chain of
		// only type 5, any of 1, 2, 3, 4 and 6.
		HashSet<int> patren = new HashSet<int>();
		patren.Add(5);	
		
		if (vs.Count > 0)
		{
			patren.Add(vs[vs.Count - 1]);
		}
		else
		{
			patren.Add(1);
			patren.Add(2);
			patren.Add(3);
			patren.Add(4);
			patren.Add(6);
		}
		
		// Counts the leading entries of vs that equal the bonus link. If at least one matched and
		// the link has more entries, the next linked type is also allowed: with bonus link [1,2,3]
		// and vs [1], types 5, 1 and 2 are allowed.
		int i = 0;
		for (; i < vs.Count && i < m_BattleWnd.m_BattleAI.GetBonusLink().Length; i++)
		{
			if (vs[i] != m_BattleWnd.m_BattleAI.GetBonusLink()[i])
				break;
		}
		
		if (i > 0 && i < m_BattleWnd.m_BattleAI.GetBonusLink().Length)
			patren.Add((int)m_BattleWnd.m_BattleAI.GetBonusLink()[i]);
			
		return patren;
	}

	void OnDrag(Vector2 delta)
	{
		// Only drags that started on a board rune, with a chain in progress, are handled.
		if (m_Index >= 9 || g_LinkedRunes.Count <= 0)
			return;

		Ray ray = m_BattleWnd.m_RuneCamera.camera.ScreenPointToRay(UICamera.currentTouch.pos);
		HashSet<int> patren = GetAvailableRune();
		
		for (int i = 0; i < 9; i++)
		{
			RaycastHit rh;
			// Moving back onto the second-to-last rune unlinks the last one. This check comes
			// before the line check below, because every linked rune has a line.
			if (g_LinkedRunes.Count > 1 && i == g_LinkedRunes[g_LinkedRunes.Count - 2].m_Index &&
				g_Runes[i].collider.Raycast(ray, out rh, float.MaxValue))
			{
				Destroy(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Line.gameObject);
				Destroy(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Point.gameObject);
				Destroy(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Shine.gameObject);
				g_LinkedRunes[g_LinkedRunes.Count - 1].m_Par.emit = false;
				g_LinkedRunes[g_LinkedRunes.Count - 1].m_Par.GetComponent<ParticleAnimator>().autodestruct = true;
				g_LinkedRunes[g_LinkedRunes.Count - 1].m_Par = null;
				// Lets Update fade out the unlinked rune's multiplier.
				g_LinkedRunes[g_LinkedRunes.Count - 1].m_MultTime = Time.time;
				g_LinkedRunes.RemoveAt(g_LinkedRunes.Count - 1);
				// The new end rune's badge shows the shorter chain's number.
				g_LinkedRunes[g_LinkedRunes.Count - 1].UpdateMult();
				NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd" + (917 + g_LinkedRunes.Count).ToString()));
				break;
			}
			else if (g_Runes[i].m_Line != null)
				continue;
			else if (!patren.Contains(g_Runes[i].m_Type))
				continue;
			else if (Mathf.Abs(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Index / 3 - i / 3) > 1)
				continue;
			else if (Mathf.Abs(g_LinkedRunes[g_LinkedRunes.Count - 1].m_Index % 3 - i % 3) > 1)
				continue;
			else if (!g_Runes[i].collider.Raycast(ray, out rh, float.MaxValue))
				continue;
			
			// A rune is linked only if it is not already in the chain, its type is allowed, it
			// lies within one row and one column of the end rune (diagonals included), and the ray
			// hits it. From slot 4 every other board slot qualifies; from slot 0 only slots 1, 3
			// and 4 do.
			g_LinkedRunes[g_LinkedRunes.Count - 1].m_MultTime = Time.time;
			// The old end rune's line now runs to the new rune's centre.
			g_LinkedRunes[g_LinkedRunes.Count - 1].UpdateLine(g_Runes[i].transform.position);
			g_LinkedRunes.Add(g_Runes[i]);
			g_LinkedRunes[g_LinkedRunes.Count - 1].UpdateMult();
			NGUITools.PlaySound(GData.dataLoadManager.LoadAsAudioClip("Data/snd" + (917 + g_LinkedRunes.Count).ToString()));
			break;
		}
		
		// Whatever happened above, the end rune's line follows the finger.
		g_LinkedRunes[g_LinkedRunes.Count - 1].UpdateLine(
				ray.origin + ray.direction * (transform.position.z - ray.origin.z) / ray.direction.z
			);
		
		transform.parent.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Restarts the badge fade timer. For chains of two or more, the badge sits 60 units below the
	/// slot and is pulled 220 units toward the rune camera so it draws in front; its name is 140
	/// plus the links, so three runes give "0142".
	/// </summary>
	void UpdateMult()
	{
		m_MultTime = Time.time;
		if (g_LinkedRunes.Count > 1 && m_Mult == null)
		{
			m_Mult = Instantiate(m_BattleWnd.m_CachedMult) as UISprite;
			m_Mult.gameObject.layer = gameObject.layer;
			m_Mult.transform.parent = transform.parent;
			m_Mult.transform.localPosition = g_Pos[m_Index] - Vector3.up * 60.0f;
			m_Mult.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Mult.transform.position).normalized * 220.0f;
		}

		if (m_Mult != null && g_LinkedRunes.Count > 1)
		{
			m_Mult.spriteName = (140 + g_LinkedRunes.Count - 1).ToString("0000");
			m_Mult.MakePixelPerfect();
			m_Mult.transform.localScale *= 1.5f;
		}
	}
	
	/// <summary>
	/// Creates this rune's point, line, shine and particle the first time it is needed, then
	/// stretches the line from its start to p.
	/// </summary>
	void UpdateLine(Vector3 p)
	{
		if (m_Point == null)
		{			
			m_Point = Instantiate(m_BattleWnd.m_CachedPoint) as UISprite;
			m_Point.gameObject.layer = gameObject.layer;
			m_Point.transform.parent = transform.parent;
			m_Point.transform.localPosition = g_Pos[m_Index] + Vector3.up * 15.0f;
			m_Point.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Point.transform.position).normalized * 50.0f;

			if (m_Type == 6)
			{
				m_Point.spriteName = "0029";
				m_Point.color = new Color32(150, 150, 150, 255);
			}
			else
			{
				// Sprites come in pairs per type: type 1 uses "0021" and "0022", type 2 uses
				// "0023" and "0024". Type 6 uses grey "0029" and "0030".
				m_Point.spriteName = (19 + m_Type * 2).ToString("0000");
				m_Point.color = Color.white;
			}
		}

		if (m_Line == null)
		{
			m_Line = Instantiate(m_BattleWnd.m_CachedLine) as UISprite;
			m_Line.gameObject.layer = gameObject.layer;
			m_Line.transform.parent = transform.parent;
			m_Line.transform.localPosition = g_Pos[m_Index] + Vector3.up * 15.0f;
			m_Line.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Line.transform.position).normalized * 40.0f;
			
			if (m_Type == 6)
			{
				m_Line.spriteName = "0030";
				m_Line.color = new Color32(150, 150, 150, 255);
			}
			else
			{
				m_Line.spriteName = (20 + m_Type * 2).ToString("0000");
				m_Line.color = Color.white;
			}
		}
		
		// p is offset the same way as the point so the line meets it.
		p += Vector3.up * 15.0f;
		p += (m_BattleWnd.m_RuneCamera.transform.position - p).normalized * 50.0f;
		
		// The line's x scale is the x-y distance to p and its angle is atan2 in degrees, so a p
		// straight above gives 90°. Its height is fixed at 26.
		m_Line.transform.localScale = new Vector3(
				Vector2.Distance(p, m_Line.transform.position),
				26, 1);
		m_Line.transform.localRotation = Quaternion.Euler(0, 0,
				Mathf.Atan2(p.y - m_Line.transform.position.y,
					p.x - m_Line.transform.position.x
				) / Mathf.PI * 180.0f);
	
		// The shine is made only when the rune first joins a chain; m_ShineTime sets the phase of
		// its pulse.
		if (m_Shine == null)
		{
			m_ShineTime = Time.time;	
			m_Shine = Instantiate(m_BattleWnd.m_CachedShine) as UISprite;
			m_Shine.spriteName = "rune" + m_Type.ToString("00") + "_2";
			m_Shine.MakePixelPerfect();
			m_Shine.gameObject.layer = gameObject.layer;
			m_Shine.transform.parent = transform.parent;
			m_Shine.transform.localScale *= 1.5f;
			m_Shine.transform.localPosition = g_Pos[m_Index];
			m_Shine.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Shine.transform.position).normalized * 5.0f;
		}
		
		if (m_Par == null)
		{
			m_Par = ((GameObject)Instantiate(GData.dataLoadManager.LoadObject("Data/par0002/par0002"))).GetComponent<ParticleEmitter>();
			m_Par.gameObject.layer = gameObject.layer;
			m_Par.transform.parent = transform.parent;
		}
		
		m_Par.transform.localPosition = g_Pos[m_Index];
		m_Par.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Par.transform.position).normalized * 200.0f;
	}

	/// <summary>
	/// Bitmask of the linked slots; slots 0, 1 and 4 give 1 + 2 + 16 = 19.
	/// </summary>
	public static short GetCurrentRuneOrder()
	{	
		short order = 0;
		foreach (SkillOrderSet sos in g_LinkedRunes)
			order |= (short)(1 << sos.m_Index);
		
		return order;
	}
	
	/// <summary>
	/// Removes every chain decoration and empties the chain. Particles stop emitting and
	/// autodestruct, so existing ones finish instead of vanishing.
	/// </summary>
	public static void ResetLinkRune()
	{
		foreach (SkillOrderSet sos in g_LinkedRunes)
		{
			if (sos.m_Line != null)
				Destroy(sos.m_Line.gameObject);

			if (sos.m_Point != null)
				Destroy(sos.m_Point.gameObject);
			
			if (sos.m_Shine != null)
				Destroy(sos.m_Shine.gameObject);
			
			if (sos.m_Par != null)
			{
				sos.m_Par.emit = false;
				sos.m_Par.GetComponent<ParticleAnimator>().autodestruct = true;
				sos.m_Par = null;
			}
		}
		g_LinkedRunes.Clear();

		// Needs g_Runes[0]. The time scale stays at 1.5× while an EffectLimit is under the battle
		// window, and is 1.0 otherwise.
		if (SkillOrderSet.g_Runes[0].m_BattleWnd.GetComponentInChildren<EffectLimit>() != null)
			Time.timeScale = 1.5f;
		else
			Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Dividing by the local scale makes the box 240 × 240 in the parent's space at any rune scale,
	/// so a release near the rune still hits. The size is then set back to one.
	/// </summary>
	public static bool RaycastLastRune()
	{
		SkillOrderSet sos = g_LinkedRunes[g_LinkedRunes.Count - 1];
		(sos.collider as BoxCollider).size = new Vector3(240 / sos.transform.localScale.x,
			240 / sos.transform.localScale.y, 1);

		RaycastHit rh;
		Ray ray = sos.m_BattleWnd.m_RuneCamera.camera.ScreenPointToRay(UICamera.currentTouch.pos);
		bool result = sos.collider.Raycast(ray, out rh, float.MaxValue);

		(sos.collider as BoxCollider).size = Vector3.one;
		return result;
	}

	/// <summary>
	/// Replaces the runes at ar.targets with new types while the whole board is locked; it does
	/// nothing when there are no targets.
	/// </summary>
	public static IEnumerator ChangeRune(BattleAI.RuneResult ar, float wait)
	{
		if (ar.targets == null)
			yield break;
		
		m_Changing = true;
		
		g_Runes[0].m_BattleWnd.m_RuneCamera.enabled = false;
		ResetLinkRune();
		foreach (UISprite us in g_Mult2s)
			Destroy(us.gameObject);
		g_Mult2s.Clear();
		foreach (UISprite ss in g_Shines)
		{
			if (ss != null)
				Destroy(ss.gameObject);
		}
		g_Shines.Clear();

		// Locks and greys every slot, the waiting row included.
		for (int i = 0; i < g_Runes.Length; i++)
		{
			g_Runes[i].collider.enabled = false;
			g_Runes[i].m_Icon.color = Color.gray;
		}

		float time = Time.time;
		// Also waits for a running elimination to finish.
		while (m_Eliminating || (Time.time - time < wait))
			yield return 0;
		
		AudioClip RuneChanger = GData.dataLoadManager.LoadAsAudioClip("Data/snd916");
		if (RuneChanger != null)
			NGUITools.PlaySound(RuneChanger);
		
		List<GameObject> pars = new List<GameObject>();
		foreach (int i in ar.targets)
		{
			GameObject par = Instantiate(
			GData.dataLoadManager.LoadObject("Data/par0093/par0093")) as GameObject;
			pars.Add(par);
			par.transform.parent = g_Runes[0].transform.parent;
			par.transform.localPosition = g_Pos[i];
			par.transform.position += (g_Runes[0].m_BattleWnd.m_RuneCamera.transform.position - par.transform.position).normalized * 200.0f;
			
			foreach (ParticleAnimator p in par.GetComponentsInChildren<ParticleAnimator>())
			{
				p.gameObject.layer = g_Runes[0].gameObject.layer;
				p.gameObject.AddComponent<ParticleScaler>();
				p.autodestruct = true;
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		// New types are applied 0.2 s after the burst effects appear.
		foreach (int i in ar.targets)
			g_Runes[i].Type = ar.runes[i];

		// The scale follows sin(elapsed / 0.4 × uarc), and sin(π − asin(s)) = s, so it rises past
		// 1 and settles at s. For the waiting row s = 0.667, ending near 1× pixel size; for board
		// slots s = 0.8, and dividing by 0.8 ends at 1.5× after peaking near 1.875×.
		float uarc = Mathf.PI - Mathf.Asin(0.667f);
		float uarc2 = Mathf.PI - Mathf.Asin(0.8f);

		time = Time.time;
		while (Time.time - time < 0.4f)
		{
			foreach (int i in ar.targets)
			{
				// Resetting to pixel size each frame keeps the multiplications from compounding.
				g_Runes[i].m_Icon.MakePixelPerfect();
				if (i >= 9)
				{
					g_Runes[i].transform.localScale = g_Runes[i].transform.localScale *
						Mathf.Sin((Time.time - time) / 0.4f * uarc) * 1.5f;
				}
				else
				{
					g_Runes[i].transform.localScale = g_Runes[i].transform.localScale *
						Mathf.Sin((Time.time - time) / 0.4f * uarc2) / 0.8f * 1.5f;
				}
			}
				yield return 0;
		}
		
		foreach (int i in ar.targets)
		{
			g_Runes[i].m_Icon.MakePixelPerfect();
			if (i < 9)
			{
				g_Runes[i].transform.localScale = g_Runes[i].transform.localScale * 1.5f;
			}
		}


		for (int i = 0; i < 9; i++)
			g_Runes[i].SetMult2(ar.multiply[i]);
		
		// Waits until each effect root has lost all its children, which autodestruct removes, then
		// destroys the emptied roots.
		bool waiting = true;
		while (waiting)
		{
			waiting = false;
			foreach (GameObject go in pars)
			{
				if (go == null)
					continue;

				if (go.transform.childCount > 0)
				{
					waiting = true;
					break;
				}
				
				Destroy(go);
			}

			if (waiting)
				yield return 0;
		}

		
		// Unlocks only the board slots.
		for (int i = 0; i < g_Runes.Length; i++)
		{
			g_Runes[i].collider.enabled = i < 9;
			g_Runes[i].m_Icon.color = Color.white;
		}
		m_Changing = false;
	}
	
	/// <summary>
	/// A value of 100 means no bonus and shows nothing; 150 shows the sprite "1.5". Each rune gets
	/// its shine only once, and both objects go into the shared lists cleared by the next change or
	/// elimination.
	/// </summary>
	public void SetMult2(int mult2)
	{
		if (mult2 != 100)
		{
			UISprite mult = Instantiate(m_BattleWnd.m_CachedMult2) as UISprite;
			mult.gameObject.SetActive(true);
			mult.transform.parent = transform.parent;
			mult.transform.localPosition = g_Pos[m_Index] + new Vector3(60.0f, 60.0f, 0.0f);
			mult.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - mult.transform.position).normalized * 250.0f;
			mult.spriteName = (mult2 / 100.0f).ToString("F1");
			g_Mult2s.Add(mult);	
			
			if (m_Shine2 == null)
			{
				m_ShineTime = Time.time;
				m_Shine2 = Instantiate(m_BattleWnd.m_CachedShine) as UISprite;
				m_Shine2.spriteName = "rune" + m_Type.ToString("00") + "_2";
				m_Shine2.MakePixelPerfect();
				m_Shine2.gameObject.layer = gameObject.layer;
				m_Shine2.transform.parent = transform.parent;
				m_Shine2.transform.localScale *= 1.5f;
				m_Shine2.transform.localPosition = g_Pos[m_Index];
				m_Shine2.transform.position += (m_BattleWnd.m_RuneCamera.transform.position - m_Shine2.transform.position).normalized * 5.0f;
				g_Shines.Add(m_Shine2);	
			}
		}
	}

	public static bool Eliminating
	{
		get
		{
			return m_Eliminating;
		}
	}

	public static bool Changing
	{
		get
		{
			return m_Changing;
		}
	}
	
	public static bool RuneFlying
	{
		get
		{
			return m_RuneFlying;
		}
	}

	/// <summary>
	/// Removes the runes whose bits are set in order, drops the others down their columns, recycles
	/// the removed runes into the top slots, then animates the result and applies the new types and
	/// multipliers from ar.
	/// </summary>
	public static IEnumerator EliminateRune(short order, BattleAI.RuneResult ar, AdventurerControll[] Adventures)
	{
		foreach (UISprite us in g_Mult2s)
			Destroy(us.gameObject);
		g_Mult2s.Clear();
		foreach (UISprite ss in g_Shines)
		{
			if (ss != null)
				Destroy(ss.gameObject);
		}
		g_Shines.Clear();

		// Slots are rebuilt in a 21-entry array: removed runes are parked past index 11 and then
		// moved back below it.
		SkillOrderSet[] oldarr = g_Runes;
		g_Runes = new SkillOrderSet[oldarr.Length + 9]; //after eliminating
		int[] colcount = new int[3]; //counting of empty space per column
		
		m_Eliminating = true;
		
		m_ATKType[0] = false;
		m_ATKType[1] = false;
		m_ATKType[2] = false;
		
		// Slots are walked bottom row first, so colcount[c] is the number of removed runes below
		// slot i in column c. Kept runes drop by that many rows, and the k-th removed rune of
		// column c is parked at 12 + 3k + c.
		for (int i = 0; i < oldarr.Length; i++)
		{
			if ((order & (1 << i)) != 0)
			{
				oldarr[i].m_Index = oldarr.Length + colcount[i % 3] * 3 + (i % 3);
				colcount[i % 3]++;

				if (oldarr[i].m_Type < 4 && oldarr[i].m_Type > 0)
					m_ATKType[oldarr[i].m_Type - 1] = true;
			}
			else
			{
				oldarr[i].m_Index -= colcount[i % 3] * 3;
			}
			
			g_Runes[oldarr[i].m_Index] = oldarr[i];
		}

		// m_ATKType is final here, which releases RunePartical.
		m_WaitTypeCal = true;

		// Parked runes move down by their column's count and land in its top slots. Example: with
		// slots 0 and 3 removed from column 0, slot 6 drops to 0 and slot 9 to 3, while the
		// removed runes go from 12 to 6 and from 15 to 9.
		for (int i = oldarr.Length; i < g_Runes.Length; i++)
		{
			if (g_Runes[i] == null)
				continue;

			g_Runes[i - colcount[i % 3] * 3] = g_Runes[i];
			g_Runes[i].m_Index = i - colcount[i % 3] * 3;
		}
		System.Array.Resize(ref g_Runes, oldarr.Length);
		
		for (int i = 0; i < g_Runes.Length; i++)
		{
			g_Runes[i].collider.enabled = false;
			g_Runes[i].m_Icon.color = Color.gray;
		}
		
		List<GameObject> pars = new List<GameObject>();
		for (int i = 0; i < 9; i++)
		{
			if ((order & (1 << i)) == 0)
				continue;

			GameObject par = Instantiate(
				GData.dataLoadManager.LoadObject("Data/par0003/par0003")) as GameObject;
			pars.Add(par);

			par.transform.parent = g_Runes[0].transform.parent;
			par.transform.localPosition = g_Pos[i];
			par.transform.position += (g_Runes[0].m_BattleWnd.m_RuneCamera.transform.position - par.transform.position).normalized * 200.0f;
			
			foreach (ParticleAnimator p in par.GetComponentsInChildren<ParticleAnimator>())
			{
				p.gameObject.layer = g_Runes[0].gameObject.layer;
				p.autodestruct = true;
			}
		}
		
		float t = Time.time;
		// Removed runes shrink toward zero; the lerp factor reaches 1 after about 0.133 s of the
		// 0.2 s.
		while (Time.time - t < 0.2f)
		{
			for (int i = 0; i < 9; i++)
			{
				if ((order & (1 << i)) == 0)
					continue;

				oldarr[i].m_Icon.MakePixelPerfect();
				oldarr[i].transform.localScale = Vector3.Lerp(oldarr[i].transform.localScale, Vector3.zero, (Time.time - t) / 0.2f * 1.5f);
			}
			yield return 0;
		}
		
		// ar.runes is indexed by the new slot order.
		for (int i = 0; i < g_Runes.Length; i++)
			g_Runes[i].Type = ar.runes[i];
		
		float uarc = Mathf.PI - Mathf.Asin(0.667f);
		t = Time.time;
		// The fall lasts 0.1 s per row of the deepest column drop. In this loop i is a rune's old
		// slot and m_Index its new one.
		while (Time.time - t < 0.1f * Mathf.Max(colcount))
		{	
			for (int i = 0; i < oldarr.Length; i++)
			{
				// Recycled runes that land in the waiting row snap there and pop in.
				if (oldarr[i].m_Index >= 9 && (order & (1 << i)) != 0)
				{		
					oldarr[i].transform.localPosition = g_Pos[oldarr[i].m_Index];
					oldarr[i].m_Icon.MakePixelPerfect();
					if (Time.time - t < 0.4f)
						oldarr[i].transform.localScale = oldarr[i].transform.localScale *
							Mathf.Sin((Time.time - t) / 0.4f * uarc) * 1.5f;
				}
				else if (i > oldarr[i].m_Index && (Time.time - t < 0.1f * (i - oldarr[i].m_Index) / 3.0f))
				{
					// Kept runes that dropped slide from one row spacing above their new slot down
					// to it, taking 0.1 s per row dropped as the cosine goes from 1 to 0.
					oldarr[i].transform.localPosition = g_Pos[oldarr[i].m_Index] +
						(g_Pos[3] - g_Pos[0]) * Mathf.Cos((Time.time - t) * 3.0f / 0.1f / (i - oldarr[i].m_Index) * Mathf.PI / 2);
				}
				else if (i < oldarr[i].m_Index && (Time.time - t < 0.1f * colcount[i % 3]))
				{
					// Recycled runes that land on the board slide in the same way, taking 0.1 s
					// times the column's count.
					oldarr[i].transform.localPosition = g_Pos[oldarr[i].m_Index] + 
						(g_Pos[3] - g_Pos[0]) * Mathf.Cos((Time.time - t) / 0.1f / (colcount[i % 3]) * Mathf.PI / 2);
				}
				else
				{
					oldarr[i].transform.localPosition = g_Pos[oldarr[i].m_Index];
				}
			}
			
			// Runes from the waiting row that dropped onto the board grow during the first 0.1 s,
			// from about 1× to 1.5× pixel size.
			for (int i = 9; i < oldarr.Length; i++)
			{				
				if (i > oldarr[i].m_Index && Time.time - t < 0.1f)
				{
					oldarr[i].m_Icon.MakePixelPerfect();

					oldarr[i].transform.localScale = Vector3.Scale(oldarr[i].transform.localScale, Vector3.one *
						((Time.time - t) / 0.1f / 3.0f + 0.666f) * 1.5f);
				}
			}
			
			yield return 0;
		}

		for (int i = 0; i < g_Runes.Length; i++)
			g_Runes[i].transform.localPosition = g_Pos[i];

		// The waiting-row pop continues until 0.4 s have passed since the fall began.
		while (Time.time - t < 0.4f)
		{
			for (int i = 0; i < oldarr.Length; i++)
			{
				if ((order & (1 << i)) == 0 || oldarr[i].m_Index < 9)
					continue;

				oldarr[i].m_Icon.MakePixelPerfect();
				oldarr[i].transform.localScale = oldarr[i].transform.localScale *
					Mathf.Sin((Time.time - t) / 0.4f * uarc) * 1.5f;
			}
			yield return 0;
		}
		
		// The removal effects are destroyed here, whether or not they have finished.
		foreach (GameObject p in pars)
			Destroy(p);
		
		for (int i = 0; i < g_Runes.Length; i++)
		{
			g_Runes[i].m_Icon.MakePixelPerfect();
			if (i < 9)
				g_Runes[i].transform.localScale = g_Runes[i].transform.localScale * 1.5f;

			g_Runes[i].collider.enabled = i < 9;
			g_Runes[i].SetMult2(ar.multiply[i]);
		}

		// The board stays grey until any change or particle flight also ends.
		m_Eliminating = false;
		while (Changing || RuneFlying)
			yield return 0;

		for (int i = 0; i < g_Runes.Length; i++)
		{
			g_Runes[i].m_Icon.color = Color.white;
		}
	}

	/// <summary>
	/// Flies one effect from m_FinalPosition to each adventurer whose type 1–3 was among the
	/// removed runes, plays a landing effect there, and clears the flags once everything has
	/// finished.
	/// </summary>
	static IEnumerator RunePartical(AdventurerControll[] Adventures)
	{
		m_RuneFlying = true;
		while (!m_WaitTypeCal)
			yield return 0;

		List<EffectRuneParticle> ERPs = new List<EffectRuneParticle>();
		
		for (int i = 0; i < Adventures.Length; i ++)
		{
			int Type = Adventures[i].m_cType;
			if (Type < 1 || Type > 3)
				continue;
			if (!m_ATKType[Type - 1])
				continue;

			// Flight effect ids are 570 plus the type (type 2 loads par0572). The id is stored as
			// the object's name so the landing effect, id + 3 (par0575), can be found later.
			int ParA = 570 + Type;
			GameObject Par = GData.dataLoadManager.LoadObject("Data/par" + ParA.ToString("0000") + "/par" + ParA.ToString("0000"));
			
			if (Par != null)
			{
				Par = Instantiate(Par) as GameObject;
				Par.transform.parent = g_PopPanel;
				
				NGUITools.SetLayer(Par, g_PopPanel.gameObject.layer);
				
				Par.transform.localPosition = m_FinalPosition;
				Par.gameObject.name = ParA.ToString();
				
				EffectRuneParticle ERP = Par.AddComponent<EffectRuneParticle>();
				ERP.m_StartPos = m_FinalPosition;
				// The target is 50 units above the adventurer, in the pop panel's space.
				ERP.m_EndPos = g_PopPanel.InverseTransformPoint(Adventures[i].transform.position);
				ERP.m_EndPos = new Vector3(ERP.m_EndPos.x, ERP.m_EndPos.y + 50.0f, 0.0f);
				ERPs.Add(ERP);
				
				foreach (ParticleSystem ps in Par.GetComponentsInChildren<ParticleSystem>())
				{
					ps.gameObject.AddComponent<ParticleScaler>();
				}
			}
		}
		
		int Count = 0;
		List<ParticleSystem> Pars = new List<ParticleSystem>();
		HashSet<EffectRuneParticle> Landed = new HashSet<EffectRuneParticle>();
		// Once an ERP component is disabled, its landing effect is spawned at most once (tracked
		// by the Landed set) and its flight particles stop emitting. The loop ends when every ERP
		// is disabled, counting those whose landing effect failed to load.
		while (Count < ERPs.Count)
		{
			Count = 0;
			foreach(EffectRuneParticle ERP in ERPs)
			{
				if (!ERP.enabled)
				{
					int ParB = System.Convert.ToInt32(ERP.gameObject.name) + 3;
					GameObject Par2 = GData.dataLoadManager.LoadObject("Data/par" + ParB.ToString("0000") + "/par" + ParB.ToString("0000"));
					
					if (Par2 != null && Landed.Add(ERP))
					{
						Par2 = Instantiate(Par2) as GameObject;
						Par2.transform.parent = g_PopPanel;
						NGUITools.SetLayer(Par2, g_PopPanel.gameObject.layer);
						Par2.transform.localPosition = ERP.m_EndPos;
						foreach(ParticleSystem ps in Par2.GetComponentsInChildren<ParticleSystem>())
						{
							Pars.Add(ps);
							ps.gameObject.AddComponent<ParticleScaler>();
						}
					}

					++Count;
				
					foreach(ParticleSystem ps in ERP.gameObject.GetComponentsInChildren<ParticleSystem>())
					{
						if (ps.enableEmission)
							ps.enableEmission = false;
					}
				}
			}
			yield return 0;
		}
		
		Count = 0;
		// Waits until each landing particle system has stopped or loops; each pass stops at the
		// first one still playing.
		while (Count < Pars.Count)
		{
			Count = 0;
			foreach (ParticleSystem Par in Pars)
			{
				if (Par.isPlaying && !Par.loop)
					break;

				++Count;
			}
			
			yield return 0;
		}

		foreach (EffectRuneParticle ERP in ERPs)
		{
			if (ERP.gameObject != null)
				Destroy(ERP.gameObject);
		}
		
		ERPs.Clear();
		
		foreach (ParticleSystem Par in Pars)
		{
			if (Par.gameObject != null)
				Destroy(Par.gameObject);
		}

		Pars.Clear();

		// Lowering both flags lets a waiting release, and the greyed board at the end of
		// EliminateRune, continue.
		m_RuneFlying = false;
		m_WaitTypeCal = false;
	}
}
