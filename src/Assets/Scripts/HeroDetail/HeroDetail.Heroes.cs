public partial class HeroDetail
{
    /// <summary>What OnDialog shows (its cases): the talk line m_Dialog, a random touch line (strings 2601-2699) after a gift, the hero's own gift line when the gift pleased it.</summary>
    public enum DialogType : byte
    {
        TALK = 1,
        GIFT = 2,
        SUCCESS = 3,
    }
}
