/*
 * Shows a nine-cell grid in which only the listed cells are visible, with optional tinting by
 * type, and places a type sprite over each visible cell; SetType reads cell visibility, so it
 * depends on SetData having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleSet : MonoBehaviour {
	public UISprite[] m_Grids = new UISprite[9];
	public UISprite[] m_Types = new UISprite[9];

	public List<int> m_Puzzles = new List<int> ();

	public void SetData (int[] Puzzles, byte Type, bool IsType) {
		m_Puzzles.Clear ();
		// An empty array hides the whole object, and m_Puzzles stays empty.
		if (Puzzles.Length > 0) {
			gameObject.SetActive (true);
			foreach (UISprite grid in m_Grids) {
				grid.gameObject.SetActive (false);
			}
			foreach (int index in Puzzles) {
				// Each index must be from 0 to 8; any other value throws.
				m_Grids [index].gameObject.SetActive (true);
				if (IsType) {
					if (Type == 1) {
						m_Grids [index].spriteName = "0540_1";
					} else if (Type == 2) {
						m_Grids [index].spriteName = "0540_3";
					} else {
						m_Grids [index].spriteName = "0540_2";
					}
				}
				m_Puzzles.Add (index);
			}
		} else {
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the type.
	/// </summary>
	public void SetType (int Type) {
		// Each m_Types slot is paired with the m_Grids slot at the same position.
		for (int i = 0; i < m_Types.Length; ++i) {
			m_Types [i].gameObject.SetActive (m_Grids [i].gameObject.activeSelf);
			if (m_Types [i].gameObject.activeSelf) {
				// Adds numerically before concatenating, so Type 1 gives "0037".
				m_Types [i].spriteName = "003" + (6 + Type);
				m_Types [i].MakePixelPerfect ();
			}
		}
	}
}
