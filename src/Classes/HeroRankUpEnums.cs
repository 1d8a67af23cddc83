// Activity kinds and map groups that HeroRankUpControl names.

// DB_ACTIVITY_DATA.type, and the DB_AWARD_RECORD.AwardType of the counters kept beside them
// (records 3-10 count draws, 12 combines, 14 month logins).
public enum ACTIVITY : byte
{
	VESTIGE_PICK = 1,	// a limited vestige (1001-10000) opened by the activity's target
	RECRUIT = 2,		// heroes ranked up
}

// Map groups: keys of PlayerParams.m_Map (vestige group -> furthest point reached).
public enum MAP : uint
{
	DUNGEON_FIRST = 101,	// the vestige walk (遺跡遍歷), points 101-1000
}
