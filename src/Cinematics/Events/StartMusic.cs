/*
 * Switches music through MainAudioController. With no intro assigned, clip plays via ChangeMusic;
 * with an intro, ChangeMusicWithIntro receives the intro first and then the main clip.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Play music clip")]
public class StartMusic : EventBehaviour
{
    [SerializeField]
    private AudioClip clip;
    [SerializeField]
    private AudioClip intro;

    public override bool RunIfSkipping
    {
        get { return true; }
    }

    public override void Run()
    {
        if (intro == null)
        {
            MainAudioController.ChangeMusic(clip);
        }
        else
        {
            MainAudioController.ChangeMusicWithIntro(intro, clip);
        }
    }
}
}
