/*
 * A static registry of quests loaded lazily from the Quests data file into two dictionaries, one
 * keyed by name and one by id, holding the same Quest values. Any lookup or property triggers
 * Populate on first use. Dispose drops both maps, so the next access reloads the file.
 * CompleteQuest writes a completed copy back into both maps to keep them in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievement;
using LocaleLib;
using UnityEngine;
using VirtualFiles;

namespace GameFlow.Quests {
    public static class QuestSystem {

        #region Fields

        private static Dictionary<string, Quest> questsByName;
        private static Dictionary<int, Quest> questsById;

        #endregion Fields

        #region Properties

        private static Dictionary<string, Quest> QuestsByName {
            get {
                if (questsByName == null) {
                    Populate();
                }
                return questsByName;
            }
        }

        private static Dictionary<int, Quest> QuestsById {
            get {
                // Both maps are built together in Populate, so checking the name map is enough to
                // know the id map exists.
                if (questsByName == null) {
                    Populate();
                }
                return questsById;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lookups throw KeyNotFoundException for an unknown name or id.
        /// </summary>
        public static bool IsQuestComplete(string name) {
            return QuestsByName[name].IsComplete;
        }

        public static bool IsQuestComplete(int id) {
            return QuestsById[id].IsComplete;
        }

        public static Quest GetQuest(string name) {
            return QuestsByName[name];
        }

        public static Quest GetQuest(int id) {
            return QuestsById[id];
        }

        public static IEnumerable<Quest> GetAllQuests() {
            return QuestsByName.Values.Select(quest => quest);
        }

        /// <summary>
        /// These filters are lazy: IsComplete is evaluated, and unlock progress read, each time the
        /// result is enumerated.
        /// </summary>
        public static IEnumerable<Quest> GetIncompleteQuests() {
            return QuestsByName.Values.Where(quest => !quest.IsComplete);
        }

        public static IEnumerable<string> GetIncompleteQuestsNames() {
            return QuestsByName.Values.Where(quest => !quest.IsComplete).Select(quest => quest.Name);
        }

        public static bool AllComplete {
            get {
                foreach (Quest quest in QuestsByName.Values) {
                    if (!quest.IsComplete) {
                        return false;
                    }
                }

                return true;
            }
        }

        public static float GlobalRatio {
            get {
                float ratio = 0;
                foreach (Quest quest in QuestsByName.Values) {
                    ratio += quest.Ratio;
                }
                // This is the average of per-quest ratios, so three quests at 1, 0.5 and 0 give
                // 0.5. With no quests, the float division yields NaN.
                return ratio / QuestsByName.Count;
            }
        }

        private static void Populate() {

            using (new InvariantCulture()) {
                string data = FileProvider.Instance.GetDefaultFile(DataFile.Quests).Contents;
                // Splitting on both line endings and dropping empty entries accepts files with
                // either newline style.
                string[] quests = data.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                questsByName = new Dictionary<string, Quest>();
                questsById = new Dictionary<int, Quest>();

                for (int i = 0; i < quests.Length; i++) {
                    var currentQuest = quests[i].Trim();
                    // Lines are trimmed first, so an indented # line is still skipped.
                    if (string.IsNullOrEmpty(currentQuest) || currentQuest.StartsWith("#")) {
                        continue;
                    }

                    var newQuest = ParseQuest(currentQuest);
                    // A duplicate name or id makes Dictionary.Add throw ArgumentException, leaving
                    // the maps partly filled.
                    questsByName.Add(newQuest.Name, newQuest);
                    questsById.Add(newQuest.ID, newQuest);
                }
            }
        }

        //UNSAFE method. Just to be used on quests that haven't compleated
        public static Quest CompleteQuest(string questName) {
            // Uses the property, so the quests load first if they have not been loaded yet.
            var originalQuest = QuestsByName[questName];
            // An already complete quest is returned unchanged. Otherwise both maps get the
            // completed copy, so name and id lookups agree.
            if (!originalQuest.IsComplete) {
                Quest newQuest = originalQuest.CloneCompleted();
                QuestsByName[questName] = newQuest;
                QuestsById[originalQuest.ID] = newQuest;
                return newQuest;
            }
            return originalQuest;
        }

        //UNSAFE method. Just to be used on quests that haven't compleated
        public static Quest CompleteQuest(int id) {
            var originalQuest = QuestsById[id];
            if (!originalQuest.IsComplete) {
                Quest newQuest = originalQuest.CloneCompleted();
                QuestsByName[originalQuest.Name] = newQuest;
                QuestsById[id] = newQuest;
                return newQuest;
            }
            return originalQuest;
        }

        private static Quest ParseQuest(string questString) {
            // Fields are whitespace separated: id, mandatory word, name, unlock name and target
            // value. Example: "7 Mandatory Foo Bar 10" gives id 7, mandatory true (compared
            // lower-cased), name Foo, unlock Bar and value 10. Any other second word means not
            // mandatory. Fewer than five fields throws IndexOutOfRangeException.
            string[] parts = questString.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            int id = Int32.Parse(parts[0]);
            bool mandatory = parts[1].ToLower() == "mandatory" ? true : false;
            string name = parts[2];

            string unlockName = parts[3];
            int unlockValue = Int32.Parse(parts[4]);

            return new Quest(id, name, unlockName, unlockValue, mandatory);
        }

        public static void Dispose () {
            questsById.Clear();
            questsById = null;
            questsByName.Clear();
            questsByName = null;
        }
        #endregion  Methods
    }
}
