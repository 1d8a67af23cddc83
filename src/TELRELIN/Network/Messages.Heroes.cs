// Messages of the heroes, items, shop and draw screens that Messages.cs does not hold.

namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>Asks the map server for the player's points again (ShopWndControll, when the app comes back
	/// from a purchase outside it); the server answers with M2C_UpdatePoint, under the same ID.</summary>
	public partial class C2M_RequestPoint : ProtocolBase
	{
		public C2M_RequestPoint() : base(ProtocolID.UpdatePoint) { }
		public long lLoginID;
	}
}
