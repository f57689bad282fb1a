using GameFlow.Quests;
using GameFlow.Unlocks;
using Multiplatform;
using Steamworks;
using UnityEngine;

namespace Achievement
{
    /// <summary>
    /// Steam's achievements: one per quest, named by the quest's name. Without the Steam client
    /// nothing is read from or unlocked on Steam, and the log says so.
    /// </summary>
    public class SteamAchievementService : IAchievementService
    {
        /// <summary>
        /// True when the quest is done here but its achievement is not yet unlocked on Steam.
        /// </summary>
        public bool MustBeUploaded(Quest quest)
        {
            if (!IsClientPresent("checked", quest))
            {
                return false;
            }
            bool achieved;
            SteamUserStats.GetAchievement(quest.Name, out achieved);
            return quest.IsComplete && !achieved;
        }

        public void UploadAchievement(Quest quest)
        {
            // The demo unlocks no achievements.
            if (!Platform.Current.CanUnlockAchievements)
            {
                Debug.Log("Achievements are not unlocked in this build: '" + quest.Name + "' not unlocked");
                return;
            }
            if (!IsClientPresent("unlocked", quest))
            {
                return;
            }
            if (SteamUserStats.SetAchievement(quest.Name) && SteamUserStats.StoreStats())
            {
                Debug.Log("Achievement '" + quest.Name + "' unlocked on Steam");
            }
            else
            {
                Debug.LogWarning("Steam did not unlock the achievement '" + quest.Name + "'");
            }
        }

        /// <summary>
        /// An achievement already unlocked on Steam sets the quest's unlock to its value for this
        /// run, so the quest is done on this computer too, unless the system settings ignore such
        /// unlocks. Steam keeps it, so it is retrieved again at each start.
        /// </summary>
        public void DownloadAchievement(Quest quest)
        {
            if (!IsClientPresent("retrieved", quest))
            {
                return;
            }
            bool achieved;
            if (!SteamUserStats.GetAchievement(quest.Name, out achieved) || !achieved || quest.IsComplete)
            {
                return;
            }
            if (SystemConfig.IgnoreAchievements)
            {
                Debug.Log("Achievement '" + quest.Name + "' is unlocked on Steam; ignored by the system settings");
                return;
            }
            Unlock_System.SetUnlock(quest.Unlock, quest.Value, false);
            Debug.Log("Achievement '" + quest.Name + "' retrieved from Steam");
        }

        private static bool IsClientPresent(string action, Quest quest)
        {
            if (!SteamManager.Initialized)
            {
                Debug.Log("Steam client absent: achievement '" + quest.Name + "' not " + action);
                return false;
            }
            return true;
        }
    }
}
