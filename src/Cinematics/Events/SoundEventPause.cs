/*
 * Calls Stop on the assigned AudioSource, ending playback of its clip. RunIfSkipping is true.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Pause sound")]
public class SoundEventPause : EventBehaviour
{
    [SerializeField]
    private AudioSource source;

    public override bool RunIfSkipping
    {
        get { return true; }
    }

    public override void Run()
    {
		source.Stop();
    }
}
}
