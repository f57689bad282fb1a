/*
 * A quest record that maps a name to localization keys and judges completion from a named unlock's
 * progress against a target value. Completion is latched in a private flag once reached.
 * CloneCompleted produces a copy with the flag already set, which QuestSystem stores in place of
 * the original because the struct is held by value.
 */
using LocaleLib;
using GameFlow.Unlocks;
using System;

namespace GameFlow.Quests {
    [Serializable]
    public struct Quest {
        public Quest(int id, string name, string unlock, int value, bool mandatory) {
            this.ID = id;
            this.name = name;
            this.unlock = unlock;
            this.value = value;
            this.Mandatory = mandatory;

            this.complete = false;
        }


        private string name;

        public int ID { get; private set; }
        
        public bool Mandatory { get; private set; }
        public string Name {
            get {
                return name;
            }
        }

        /// <summary>
        /// Keys wrap the name in braces, so a quest named Foo gives {Foo_Achievement}. The
        /// Translated properties pass these keys to Translator.
        /// </summary>
        public string LocaleTitle {
            get {
                return "{" + name + "_Achievement}";
            }
        }
        public string LocaleDescription {
            get {
                return "{" + name + "_AchievementDescription}";
            }
        }
        public string LocaleExplanation {
            get {
                return "{" + name + "_QuestDescription}";
            }
        }
        public string TranslatedTitle {
            get {
                return Translator.Translate(LocaleTitle);
            }
        }
        public string TranslatedDescription {
            get {
                return Translator.Translate(LocaleDescription);
            }
        }
        public string TranslatedExplanation {
            get {
                return Translator.Translate(LocaleExplanation);
            }
        }

        private string unlock;
        public string Unlock {
            get {
                return unlock;
            }
        }

        private int value;
        public int Value {
            get {
                return value;
            }
        }
        
        private bool complete;

        /// <summary>
        /// Once the unlock reports HasReached(Value), the flag is set and later reads on the same
        /// instance skip the unlock lookup. Because Quest is a struct, the flag changes only the
        /// instance the getter runs on.
        /// </summary>
        public bool IsComplete {
            get {
                if (complete == false && Unlock_System.GetUnlock(unlock).HasReached(Value)) {
                    complete = true;
                }
                return complete;
            }
        }

        public float Ratio {
            get {
                if(complete){
                    return 1;
                } else {
                    return Unlock_System.GetUnlock(unlock).GetRatioTo(Value);
                }
            }
        }

        public Quest CloneCompleted() {
            return new Quest(ID, Name, Unlock, Value, Mandatory) { complete = true };
        }
    }
}
