using TELRELIN.GameData;

/// <summary>
/// Item groups looked up by item type (_ITEMDATA_.cType), e.g. for PlayerParams.GetItemTypeCount.
/// </summary>
public enum ITEM_GROUP_TYPE
{
	AP = _ITEMDATA_.ITEMTYPE.ENERGY_RESUME,		// refills the whole energy (AP), offered before buying a refill with points
}
