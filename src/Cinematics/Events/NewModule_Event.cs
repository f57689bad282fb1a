/*
 * A cinematic event that finds the nearest SpaceModule_Controller among its ancestors and tells it
 * that all enemies are defeated. It still runs when the take is skipped, so that call is never
 * lost.
 */
using Cinematics;
using Cinematics.Events;
using GameFlow.Level3;
using QuavoVio.Extensions;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: NextModule")]
    public class NewModule_Event : EventBehaviour
    {
        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        public override void Run()
        {
            SpaceModule_Controller module = this.GetComponentInAncestor<SpaceModule_Controller>();
            module.AllEnemiesDefeated();
        }
    }
}
