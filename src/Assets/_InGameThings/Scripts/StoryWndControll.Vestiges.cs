using UnityEngine;

public partial class StoryWndControll
{
	// Set by the story map once the latest chapter is cleared and its activity is over: the thanks button shows.
	[HideInInspector]
	public bool m_DataEnd = false;
	public UIButton _NaginaThanksButton;
}
