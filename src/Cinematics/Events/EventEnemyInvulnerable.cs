/*
 * Take event that makes the part's enemy invulnerable by attaching a forced-invulnerability
 * modifier component and registering it with that enemy.
 */
using Cinematics.Events;
using UnityEngine;

namespace Cinematics.Events
{
    [AddComponentMenu("Heart&Slash/Takes/Event: Make enemy invulnerable")]
    public class EventEnemyInvulnerable : EventBehaviour
    {
        public EnemyPart part;

        Enemy_Modifier mod;

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        public override void Run()
        {
            // Each Run adds a new modifier component, and mod keeps only the most recent one.
            mod = part.enemy.gameObject.AddComponent<Enemy_ForcedInvulnerability_Modifier>();
            part.enemy.AddModifier(mod);
        }
    }
}
