using GameFlow.Quests;

namespace Achievement
{
    /// <summary>
    /// Every call is keyed by a Quest. The docs expect MustBeUploaded to be checked before
    /// UploadAchievement, and DownloadAchievement returns nothing, so fetched state arrives another
    /// way.
    /// </summary>
    public interface IAchievementService
    {
        /** Determines if the achievement associated with the quest must be uploaded to the platform.

        *   This method determines if the achievement must be uploaded to the platform. This might be useful
        *   if you are implementing some persistence approach, because might be that a save is loaded in a
        *   computer, while the achievement result data is in other computer, so it's needed to upload it,
        *   checking whenever the achievement was not unlocked yet in this new computer.<br/>
        *
        * @param quest the quest associated with the achievement.
        *
        * @return true if the achievement must be uploaded to the platform, false in other case.
        **/
        bool MustBeUploaded(Quest quest);

        /** Upload the achievement for the quest to the platform service.

         * @param quest the quest that coresponds to the achievemnt.
         **/
        void UploadAchievement(Quest quest);

        /** Download the achievement to check if it was already unlocked.
         *
         * @param quest the quest that corresponds to the achievement.
         **/
        void DownloadAchievement(Quest quest);
    }
}
