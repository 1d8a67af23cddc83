/*
 * Declares no tags, so LENGTH is 0 and any array sized by it is empty.
 */
namespace OBLEFEN.Defines
{
    public enum MESHTAG
    {
        LENGTH,
    }
}
