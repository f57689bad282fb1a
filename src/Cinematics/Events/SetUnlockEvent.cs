/*
 * Sets the named unlock to setTo, which defaults to 1, through Unlock_System.SetUnlock, passing
 * persistent through unchanged.
 */
using UnityEngine;
using GameFlow.Unlocks;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Sets a specific unlock")]
public class SetUnlockEvent : EventBehaviour
{
    public string unlockname;
    public int setTo = 1;
    public bool persistent = true;
    public override bool RunIfSkipping
    {
        get { return true; }
    }

    public override void Run()
    {
        Unlock_System.SetUnlock(unlockname, setTo, persistent);
    }
}
}
