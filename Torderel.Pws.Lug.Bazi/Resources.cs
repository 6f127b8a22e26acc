/*
 * The progress texts shown while packages are copied or imported. {0} is the number of packages
 * done, {1} their count, {2} the package and {3} the rows so far. The texts are formatted twice
 * (the row count last), so they hold no other braces.
 */
namespace Torderel.Pws.Lug.Bazi
{
    internal static class Resources
    {
        public static string CopyProgressText => "{0} von {1} Paketen kopiert - kopiere {2}";

        public static string CopyProgressTextWithRows => "{0} von {1} Paketen kopiert - kopiere {2}: {3} Zeilen";

        public static string CommonProgressText => "{0} von {1} Paketen eingespielt - {2}";

        public static string CommonProgressTextWithRows => "{0} von {1} Paketen eingespielt - {2}: {3} Zeilen";

        public static string ProgressCompleteSuffix => "fertig";
    }
}
