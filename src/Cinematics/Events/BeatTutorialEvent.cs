/*
 * Finishes a tutorial by destroying the player and loading a level. The first time the named
 * unlock is still zero, it loads a different level, selects unlockedCharacter and clears
 * equipment. It then sets the unlock to 1, so later runs load levelToLoad.
 */
using GameFlow.Unlocks;
using System;
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{

    [AddComponentMenu("Heart&Slash/Sequence/Event: Beat Tutorial")]
    class BeatTutorialEvent : FixedTimeEventBehaviour
    {
        public string unlockname;
        public LevelLoader.Level levelToLoadIfFirstTime;
        public LevelLoader.Level levelToLoad;

        public CollectiblePart unlockedCharacter;

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        public IEnumerator Execution()
        {
            LevelLoader.Level nextLevel = levelToLoad;
            //If first run, set unlock and new equipment
            if (Unlock_System.GetUnlock(unlockname).unlock_value == 0)
            {
                nextLevel = levelToLoadIfFirstTime;

                CharacterLoader.SelectedCharacter = unlockedCharacter;
                Level_Controller.ClearEquipment();

                Unlock_System.SetUnlock(unlockname, 1, true);
            }

            // The player is destroyed and the level is loaded one frame after the unlock and
            // character changes.
            yield return null;
            UnityEngine.Object.Destroy(Level_Controller.player.gameObject);
            UnityEngine.Object.FindObjectOfType<LevelLoader>().LoadLevel(nextLevel);

            Complete(Sequences.TerminationState.Success);
        }

        /// <summary>
        /// A skip bypasses the first-run branch, so the unlock is left unchanged and levelToLoad is
        /// loaded even on a first completion.
        /// </summary>
        protected override void DoSkip()
        {
            UnityEngine.Object.FindObjectOfType<LevelLoader>().LoadLevel(levelToLoad);
            Complete(Sequences.TerminationState.Success);
        }
    }
}
