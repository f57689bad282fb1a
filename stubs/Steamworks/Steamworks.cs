// Stand-in for the Steam client API (Steamworks.NET): the client is absent, so calls answer as absent.
namespace Steamworks
{
    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            return string.Empty;
        }
    }

    public static class SteamUserStats
    {
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return false;
        }
    }
}
