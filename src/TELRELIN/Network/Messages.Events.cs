// Requests of the rankings and the world boss; each is answered by the reply of the same ProtocolID.
namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>Takes the award of the PvP activity ranking (RankAwardControl); answered by M2C_GetActivityRankAward.</summary>
	public partial class C2M_GetActivityRankAward : ProtocolBase
	{
		/// <summary>
		/// The reply carries this same ProtocolID, so DeliveryPacket routes it by this value to
		/// MainTask.M2C_GetActivityRankAward.
		/// </summary>
		public C2M_GetActivityRankAward() : base(ProtocolID.GetActivityRankAward) { }
	}

	/// <summary>Asks for the world boss ranking (VestigesPointControll); answered by M2C_GetWorldBossRank.</summary>
	public partial class C2M_GetWorldBossRank : ProtocolBase
	{
		public C2M_GetWorldBossRank() : base(ProtocolID.GetWorldBossRank) { }
	}
}
