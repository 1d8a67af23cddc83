using System;
using TELRELIN.Network.Protocols.GameClient.GameServer;

namespace TELRELIN.Data
{
	public partial class PlayerParams
	{
		// Whether the activity that opens the vestige ActivityID (its target) is over: none of them runs now or later.
		public bool IsActivityEnd(string ActivityID)
		{
			uint target;
			if (!uint.TryParse(ActivityID, out target))
				return true;
			DateTime now = GData.ServerTime;
			foreach (DB_ACTIVITY_DATA activity in m_Activities)
			{
				if (activity.target == target && now.Ticks < activity.EndTime)
					return false;
			}
			return true;
		}
	}
}
