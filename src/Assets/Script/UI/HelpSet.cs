/*
 * Passes this menu row's label text to HelpControl's GotoSub or GotoContent; does nothing without
 * a linked controller.
 */
using UnityEngine;

public class HelpSet : MonoBehaviour
{
	public UILabel m_BtnTitle;
	public HelpControl m_HelpControl;

	private void BigTilteClick()
	{
		if (m_HelpControl != null)
		{
			m_HelpControl.GotoSub(m_BtnTitle.text);
		}
	}
	private void SmallTitleClick()
	{
		if (m_HelpControl != null)
		{
			m_HelpControl.GotoContent(m_BtnTitle.text);
		}
	}
}
