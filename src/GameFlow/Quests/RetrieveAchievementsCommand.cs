/*
 * A job that sends incomplete quests to the achievement service in small batches. Begin must run
 * first: it reloads unlock progression, marks the job running and snapshots the quests still
 * incomplete. Each Step then downloads up to five of them, and the call after the list empties
 * marks success. Status and Finished throw until Begin has been called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievement;
using GameFlow.Unlocks;
using UnityEngine;

namespace GameFlow.Quests {
    public class RetrieveAchievementsCommand : JobWorker.ICommand, JobWorker.IJob {

        #region Fields

        private JobWorker.Status? status;
        private List<Quest> questsToCheck;
        private IAchievementService achievementsService;

        #endregion Fields

        #region Properties

        public JobWorker.Status Status {
            get {
                if (status == null) {
                    throw new InvalidOperationException("Command has not been started.");
                }
                return status.Value;
            }
        }

        /// <summary>
        /// The service is created on first use, so a job with nothing to check never builds it.
        /// </summary>
        private IAchievementService AchievementsService {
            get {
                if (achievementsService == null) {
                    achievementsService = new AchievementProvider().GetService();
                }
                return achievementsService;
            }
        }

        #endregion  Properties

        #region Methods

        public void Begin() {
            Unlock_System.ReadProgression();
            status = JobWorker.Status.Running;

            questsToCheck = new List<Quest>(QuestSystem.GetAllQuests().Where(q => !q.IsComplete));
        }

        public bool Step() {
            if (questsToCheck.Count == 0) {
                status = JobWorker.Status.Success;
                return true;
            }

            // Example: 12 quests take Steps sending 5, 5 and 2, and the fourth Step returns true.
            for (int i = 0; i < 5 && questsToCheck.Count > 0; i++) {
                Quest quest = questsToCheck[0];
                questsToCheck.RemoveAt(0);
                AchievementsService.DownloadAchievement(quest);
            }

            return false;
        }

        public bool Finished {
            get {
                if (status == null) {
                    throw new InvalidOperationException("Command has not been started.");
                }
                return status != JobWorker.Status.Running;
            }
        }

        #endregion  Methods
    }
}
