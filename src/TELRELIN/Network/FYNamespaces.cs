// The first commit's files also name the protocol namespaces under FY.*; the classes live under TELRELIN.Network.
namespace FY.Network { }
namespace FY.Network.Protocols { }
namespace FY.Network.Protocols.GameClient { }
namespace FY.Network.Protocols.GameClient.GameServer { }
