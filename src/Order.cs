/*
 * Keeps a list-sorting choice in PlayerPrefs, separately for heroes and friends, and closes its
 * panel after each choice. Each click handler reads the selected column number from a key picked
 * by m_OrderTarget. Clicking a different column only selects it; clicking the selected column
 * again flips that column's 0/1 direction flag, stored under the key plus a suffix. Both paths
 * then run the update callback, the close callback and deactivation in that order, while
 * SetButtonSprite reads the same key to mark the chosen column.
 */
using UnityEngine;

public class Order : MonoBehaviour {
	public enum OrderTarget : byte {
		HERO	= 0,
		FRIEND	= 1,
	};
	
	public UISprite m_GetSprite;
	public UISprite m_RankSprite;
	public UISprite m_LVSprite;
	public UISprite m_HPSprite;
	public UISprite m_ATKSprite;
	public UISprite m_ResumeSprite;
	
	public UISprite m_TypeSprite;
	public UISprite m_ElementSprite;
	public UISprite m_CostSprite;
	public UISprite m_SkillSprite;
	
	public delegate void Update();
	public Update m_UpdateFunc;
	public delegate void Close();
	public Close m_CloseFunc;
	
	/// <summary>
	/// Picks which PlayerPrefs key family every handler and SetButtonSprite read and write, so two
	/// instances with different targets keep independent choices.
	/// </summary>
	public OrderTarget m_OrderTarget;
	
	/// <summary>
	/// Column number 1 and suffix "Get". With no key stored, the column reads as 1, so the first
	/// GetClick flips the direction flag from 0 to 1 rather than selecting.
	/// </summary>
	private void GetClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Get", 0);
		
		// Selecting a new column does not touch its direction flag, so a column picked again later
		// resumes the direction it last had.
		if(oc != 1){
			PlayerPrefs.SetInt(op, 1);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Get", 1);
		} else {
			PlayerPrefs.SetInt(op + "Get", 0);
		}
		UpdateData();
	}
	
	/// <summary>
	/// Same pattern as GetClick with column 2 and suffix "Rank"; the later handlers use 3 to 10
	/// with their own suffixes, matching the numbers SetButtonSprite compares.
	/// </summary>
	private void RankClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Rank", 0);
		
		if(oc != 2){
			PlayerPrefs.SetInt(op, 2);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Rank", 1);
		} else {
			PlayerPrefs.SetInt(op + "Rank", 0);
		}
		UpdateData();
	}
	
	private void LVClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "LV", 0);
		
		if(oc != 3){
			PlayerPrefs.SetInt(op, 3);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "LV", 1);
		} else {
			PlayerPrefs.SetInt(op + "LV", 0);
		}
		UpdateData();
	}
	
	private void HPClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "HP", 0);
		
		if(oc != 4){
			PlayerPrefs.SetInt(op, 4);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "HP", 1);
		} else {
			PlayerPrefs.SetInt(op + "HP", 0);
		}
		UpdateData();
	}
	
	private void ATKClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "ATK", 0);
		
		if(oc != 5){
			PlayerPrefs.SetInt(op, 5);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "ATK", 1);
		} else {
			PlayerPrefs.SetInt(op + "ATK", 0);
		}
		UpdateData();
	}
	
	private void ResumeClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Resume", 0);
		
		if(oc != 6){
			PlayerPrefs.SetInt(op, 6);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Resume", 1);
		} else {
			PlayerPrefs.SetInt(op + "Resume", 0);
		}
		UpdateData();
	}
	private void TypeClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Type", 0);
		
		if(oc != 7){
			PlayerPrefs.SetInt(op, 7);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Type", 1);
		} else {
			PlayerPrefs.SetInt(op + "Type", 0);
		}
		UpdateData();
	}
	private void ElementClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Element", 0);
		
		if(oc != 8){
			PlayerPrefs.SetInt(op, 8);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Element", 1);
		} else {
			PlayerPrefs.SetInt(op + "Element", 0);
		}
		UpdateData();
	}
	private void CostClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Cost", 0);
		
		if(oc != 9){
			PlayerPrefs.SetInt(op, 9);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Cost", 1);
		} else {
			PlayerPrefs.SetInt(op + "Cost", 0);
		}
		UpdateData();
	}
	private void SkillClick() {
		string op = GetOrderString();
		int oc = PlayerPrefs.GetInt(op, 1);
		int dir = PlayerPrefs.GetInt(op + "Skill", 0);
		
		if(oc != 10){
			PlayerPrefs.SetInt(op, 10);
			UpdateData();
			return;
		}
		if(dir == 0) {
			PlayerPrefs.SetInt(op + "Skill", 1);
		} else {
			PlayerPrefs.SetInt(op + "Skill", 0);
		}
		UpdateData();
	}
	
	/// <summary>
	/// Called only after the PlayerPrefs write, so m_UpdateFunc already sees the new column and
	/// direction; either callback may be unset and is then skipped.
	/// </summary>
	private void UpdateData() {
		if(m_UpdateFunc != null)
			m_UpdateFunc();
		
		if(m_CloseFunc != null) {
			m_CloseFunc();
		}
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// An m_OrderTarget value outside the two enum members falls through to the hero key.
	/// </summary>
	private string GetOrderString() {
		switch(m_OrderTarget)
		{
		case OrderTarget.HERO:		return "HeroOrder";
		case OrderTarget.FRIEND:	return "FriendOrder";
		}
		return "HeroOrder";
	}
	
	/// <summary>
	/// Each present sprite compares the stored column (default 1) with its own column number, and
	/// only the match gets "0063" while the rest get "0064". For example, a stored 4 marks only
	/// m_HPSprite. Null sprite references are skipped.
	/// </summary>
	public void SetButtonSprite() {
		string OrderString = GetOrderString();
		if(m_GetSprite != null)
			m_GetSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 1) ? "0063" : "0064";
		if(m_RankSprite != null)
			m_RankSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 2) ? "0063" : "0064";
		if(m_LVSprite != null)
			m_LVSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 3) ? "0063" : "0064";
		if(m_HPSprite != null)
			m_HPSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 4) ? "0063" : "0064";
		if(m_ATKSprite != null)
			m_ATKSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 5) ? "0063" : "0064";
		if(m_ResumeSprite != null)
			m_ResumeSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 6) ? "0063" : "0064";
		
		if(m_TypeSprite != null)
			m_TypeSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 7) ? "0063" : "0064";
		if(m_ElementSprite != null)
			m_ElementSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 8) ? "0063" : "0064";
		if(m_CostSprite != null)
			m_CostSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 9) ? "0063" : "0064";
		if(m_CostSprite != null)
			m_CostSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 9) ? "0063" : "0064";
		if(m_SkillSprite != null)
			m_SkillSprite.spriteName = (PlayerPrefs.GetInt(OrderString, 1) == 10) ? "0063" : "0064";
	}
	
	/// <summary>
	/// Closes without writing PlayerPrefs and without calling m_UpdateFunc, so the stored order
	/// stays as it was.
	/// </summary>
	public void Back() {
		if(m_CloseFunc != null) {
			m_CloseFunc();
		}
		
		gameObject.SetActive(false);
	}
}
