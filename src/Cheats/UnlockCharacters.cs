/*
 * One-shot cheat that sets the ALL_CHARACTERS_UNLOCKED unlock to 1 through Unlock_System and plays
 * the LevelUp sound as confirmation.
 */
namespace Cheats
{

    using UnityEngine;

    using GameFlow.Unlocks;

    using CheatSystem;

    using Audio;

    [AddComponentMenu("Heart&Slash/Cheats/Cheat: Unlock all characters")]
    public class UnlockCharacters : CheatBehaviour
    {

        public
        override string 
        Group 
        {
            get
            {
                return "Unlocks";
            }
        }

        public
        override string Title
        {
            get 
            {
                return "Unlock characters";
            }
        }

        protected 
        override void 
        Activate()
        {

            // Activating again writes the same value, so repeat use leaves the unlock unchanged.
            Unlock_System.SetUnlock( "ALL_CHARACTERS_UNLOCKED", 1, false );
            MainAudioController.PlaySound( SoundType.LevelUp );

        }

    }

}
