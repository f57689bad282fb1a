/*
 * Increments the unlock named unlockname only when the player's body part is a
 * RubberDuck_Controller whose upgradeManager reports zero Pending.
 */
using UnityEngine;
using GameFlow.Unlocks;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Sets duck game over unlock")]
public class SetUnlockDuckGameOverEvent : EventBehaviour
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
        var bodypart = Level_Controller.player.part_body;
        // The && short-circuits, so Pending is read only for a RubberDuck_Controller. The
        // persistent flag is passed unchanged to IncrementUnlock.
        if (bodypart is RubberDuck_Controller && bodypart.upgradeManager.Pending == 0)
        {
            Unlock_System.IncrementUnlock(unlockname, persistent);
        }
    }
}
}
