/*
 * Indexes a PC's eleven equipment slots, numbered 0 through 10; LENGTH, 11, sizes arrays over
 * them.
 */
namespace OBLEFEN.Defines
{
    /** <summary>PC 的装备位置</summary> */
    public enum PCEQUIPMENTPOS
    {
        HAIRTAG = 0,
        FACETAG = 1,
        BACKTAG = 2,
        RIDETAG = 3,
        SUITTAG = 4,
        /// <summary>
        /// The shield, weapon and wrist slots come in adjacent left/right pairs, left first.
        /// </summary>
        SHIELDLEFTTAG = 5,
        SHIELDRIGHTTAG = 6,
        WEAPONLEFTTAG = 7,
        WEAPONRIGHTTAG = 8,
        WRISTLEFTTAG = 9,
        WRISTRIGHTTAG = 10,
        LENGTH = 11,
    }
}
