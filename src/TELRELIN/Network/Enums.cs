// Enumerations the messages' values are compared with.
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>Item types of piece presents (_ITEMDATA_.cType).</summary>
	public enum PRESENT_TYPE : sbyte
	{
		PRESENT_TYPE_HeroPiece = 14,
		PRESENT_TYPE_MULTIPIECE = 15,
	}

	/// <summary>The login's player flags (PlayerParams.m_uFlag, M2C_SelfData.uFlag, C2M_ModifyFlag add/del).</summary>
	public class M2G_Login
	{
		public enum EnumFlag : uint
		{
			eFLAG_TUTORIAL_1 = 1u << 0,
			eFLAG_TUTORIAL_2 = 1u << 1,
			eFLAG_TUTORIAL_3 = 1u << 2,
			eFLAG_TUTORIAL_4 = 1u << 3,
			eFLAG_TUTORIAL_5 = 1u << 4,
			eFLAG_TUTORIAL_6 = 1u << 5,
			eFLAG_TUTORIAL_7 = 1u << 6,
			eFLAG_TUTORIAL_8 = 1u << 7,
		}
	}
}
