// DB_ACTIVITY_DATA.type as the vestiges screens name it (the same values as ACTIVITY).
public enum ACTIVITY_TYPE : uint
{
	ACTIVITY_TYPE_LIMITED_TIME_THIEVES = 1,	// a limited vestige (1001-10000) opened by the activity's target
}
