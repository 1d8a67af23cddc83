/*
 * Holds two shared constants: a uint string id and an int line count.
 */
using OBLEFEN;

namespace OBLEFEN.Defines
{
    public static class CLDEF
    {
        public const uint STRID_ATTACKCOMMAND = 100000000u;
        public const int STANDARD_CHATBACKLINE = 100;
    }
}
