// Fixed numbers of the vestiges map.
public static class MAGIC_NUM
{
	/// <summary>
	/// Subtracted from Count, so 1 reads the last entry of the list.
	/// </summary>
	public const int VEST_LAST_LATEST = 1;		// the latest story chapter counted from the end of the list (Count - 1)
}
