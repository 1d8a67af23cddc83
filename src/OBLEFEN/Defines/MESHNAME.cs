/*
 * Indexes the face and body meshes; LENGTH, value 2, counts them.
 */
namespace OBLEFEN.Defines
{
    public enum MESHNAME
    {
        FACE,
        BODY,
        LENGTH,
    }
}
