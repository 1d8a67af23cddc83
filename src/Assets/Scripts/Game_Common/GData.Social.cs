using TELRELIN.GameData;

static public partial class GData
{
    /// <summary>A row of the string table (the member edit windows read .pString).</summary>
    public static _STRINGDATA_ GetString(uint id)
    {
        return _GAMEDATA_<uint, _STRINGDATA_>.GetData(id);
    }
}
