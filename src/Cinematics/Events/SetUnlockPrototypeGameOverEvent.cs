/*
 * Increments the named unlock through Unlock_System.IncrementUnlock, but only when the player's
 * part_character is a Prototype_Controller. For any other character type, Run changes nothing.
 */
using UnityEngine;
using GameFlow.Unlocks;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Sets prototype game over unlock")]
public class SetUnlockPrototypeGameOverEvent : EventBehaviour
{
    [SerializeField]
    private string unlockname = string.Empty;
    [SerializeField]
    private bool persistent = true;
    public override bool RunIfSkipping
    {
        get { return true; }
    }

    public override void Run()
    {
        if (Level_Controller.player.part_character is Prototype_Controller)
        {
            Unlock_System.IncrementUnlock(unlockname, persistent);
        }
    }
}
}
