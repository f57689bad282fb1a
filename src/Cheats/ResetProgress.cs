/*
 * One-shot cheat that resets unlock progression through Unlock_System and plays the CantLevelUp
 * sound as feedback.
 */
namespace Cheats
{

    using UnityEngine;

    using GameFlow.Unlocks;

    using CheatSystem;

    using Audio;

    [AddComponentMenu("Heart&Slash/Cheats/Cheat: Reset progress")]
    public class ResetProgress : CheatBehaviour
    {

        public
        override string 
        Group 
        {
            get
            {
                return "DANGEROUS/USE WITH CARE";
            }
        }

        public
        override string Title
        {
            get 
            {
                return "RESET GAME PROGRESS";
            }
        }

        protected 
        override void 
        Activate()
        {

            Unlock_System.ResetProgression();
            // The sound plays after the reset call returns.
            MainAudioController.PlaySound( SoundType.CantLevelUp );

        }

    }

}
