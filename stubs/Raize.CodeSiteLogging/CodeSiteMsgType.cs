// Stand-in for Raize.CodeSiteLogging (not served by any registry): message type codes used by the suite.
namespace Raize.CodeSiteLogging
{
    public static class CodeSiteMsgType
    {
        public const int Note = 0;
        public const int Level1 = 1;
        public const int Level2 = 2;
        public const int Level3 = 3;
        public const int Level4 = 4;
        public const int Level5 = 5;
    }
}
