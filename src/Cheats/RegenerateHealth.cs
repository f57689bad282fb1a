/*
 * While switched on, a coroutine adds amount to the player's current health every period seconds;
 * with the defaults, that is 1 point every 5 seconds. Switching off stops every coroutine on this
 * component.
 */
namespace Cheats
{

    using System.Collections;

    using UnityEngine;

    using CheatSystem;

    [AddComponentMenu("Heart&Slash/Cheats/Cheat: Regenerate player health")]
    public class RegenerateHealth : PersistentCheatBehaviour
    {

        [ SerializeField ]
        float period = 5;
        [ SerializeField ]
        int amount = 1;

        public 
        override string 
        Group 
        {
            get
            {
                return "Player";
            }
        }

        public override string Title
        {
            get 
            {
                return "Regenerate health";
            }
        }

        protected
        override void SwitchOn()
        {

            // Each switch-on starts another loop, and SwitchOff stops all of them together.
            StartCoroutine( Regenerate () );

        }

        protected 
        override void
        SwitchOff()
        {

            StopAllCoroutines();

        }

        IEnumerator Regenerate()
        {

            // The player is read once when the loop starts, so the loop keeps healing that same
            // object.
            var player = Level_Controller.player;

            while ( true )
            {
                yield return new WaitForSeconds( period );
                // No cap is applied here; any limit depends on the CurrentHealth setter.
                player.CurrentHealth += amount;
            }

        }

    }

}
