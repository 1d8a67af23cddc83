using TELRELIN.Network.Protocols.GameClient.GameServer;

public partial class TutorialWnd
{
	/// <summary>
	/// The tutorials: each is the _TUTORIALDATA_ group it plays, and the ones a player finishes are
	/// bits of PlayerParams.m_uFlag (M2G_Login.EnumFlag). The variants (my card, activity, lock) end
	/// with the flag of the tutorial they stand for.
	/// </summary>
	public enum FlagID : uint
	{
		TUT_CREATEHERO = M2G_Login.EnumFlag.eFLAG_TUTORIAL_1,	// first battle after the character is made
		TUT_NEWHOME = M2G_Login.EnumFlag.eFLAG_TUTORIAL_2,		// main screen, ends with the invite code (C2M_FinishTutorial)
		TUT_NEWVESTIGE = M2G_Login.EnumFlag.eFLAG_TUTORIAL_3,
		TUT_NEWHERO = M2G_Login.EnumFlag.eFLAG_TUTORIAL_4,
		TUT_NEWSTORE = M2G_Login.EnumFlag.eFLAG_TUTORIAL_5,
		TUT_NEWFRIEND = M2G_Login.EnumFlag.eFLAG_TUTORIAL_6,
		TUT_NEWSETTING = M2G_Login.EnumFlag.eFLAG_TUTORIAL_7,
		TUT_NEWMYCARD = 1u << 8,		// the store tutorial when MyCard is open on Google Play
		TUT_NEWACTIVITY = 1u << 9,		// the store tutorial on MyCard without Google Play
		TUT_NEWMYCARD2 = 1u << 10,		// MyCard only, once (PlayerPrefs "MyCardTutorial")
		TUT_NEWLOCK = 1u << 11,			// the setting tutorial while the VITEMLOCK news is shown
	}
}
