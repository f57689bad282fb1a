namespace Achievement
{
    /// <summary>
    /// Gives the achievement service of the platform the game runs on; on PC that is Steam's. All
    /// providers share one service.
    /// </summary>
    public class AchievementProvider
    {
        private static IAchievementService service;

        public IAchievementService GetService()
        {
            if (service == null)
            {
                service = new SteamAchievementService();
            }
            return service;
        }
    }
}
