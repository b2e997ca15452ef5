// Stand-in for the game's Parse cloud code: the functions the server stand-in answers, each from its store and clock.
using System.Globalization;

namespace Parse
{
    internal static class CloudCode
    {
        internal static void Register()
        {
            ParseServer.RegisterFunction("getServerUtcDateTime", p => ParseServer.Now.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
