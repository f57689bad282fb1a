/*
 * One-shot cheat that resets Steam stats and achievements when Steam is initialized, and does
 * nothing otherwise; its title reflects whether the reset is available.
 */
namespace Cheats
{

    using UnityEngine;

    using Steamworks;

    using CheatSystem;

    [AddComponentMenu("Heart&Slash/Cheats/Cheat: Reset achievements")]
    public class ResetAchievements : CheatBehaviour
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

        public override string Title
        {
            get 
            {
                if ( SteamManager.Initialized )
                    return "RESET ACHIEVEMENTS";
                else
                    return "[UNAVAILABLE IN THIS PLATFORM]";
            }
        }

        protected override void Activate()
        {
            PlatformActivate();
        }

        private void PlatformActivate()
        {
            // Passing true makes Steam reset achievements along with the stats.
            if ( SteamManager.Initialized )
                SteamUserStats.ResetAllStats(true);
        }

    }

}
