/*
 * Plays a sound when run, with RunIfSkipping false. If both clip and source are assigned, the clip
 * plays on that AudioSource. Otherwise MainAudioController plays the soundType sound, at target's
 * position when a target is set.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Play sound")]
public class SoundEvent : EventBehaviour
{
    [SerializeField]
    private AudioClip clip;
    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private Transform target;
    [SerializeField]
    private bool pausable;
    [SerializeField]
    [Tooltip("If pausable and looping, should it continue if the audiosource is restarted?")]
    private bool playOnReload;
    [SerializeField]
    private Audio.SoundType soundType = Audio.SoundType.Hit;

    public override bool RunIfSkipping
    {
        get { return false; }
    }

    private bool IsClipConfigured
    {
        get { return clip != null && source != null; }
    }

    public override void Run()
    {
        if (IsClipConfigured)
        {
            PlayClip();
        }
        else
        {
            PlaySound();
        }
    }

    private void PlayClip()
    {
        if (target != null)
        {
            // The source is moved to target first, so its positional audio comes from there.
            source.transform.position = target.position;
        }
        // Scales the source's existing volume by the global factor: 0.8 with a factor of 0.5 gives
        // 0.4.
        source.volume *= MainAudioController.ModSoundVolume;
        // Pausable clips become source.clip and play through Play, so Stop or Pause calls on this
        // source act on them. All other clips use PlayOneShot.
        if (!pausable)
        {
            source.PlayOneShot(clip);
        }
        else
        {
            source.clip = clip;
            source.Play();
            // For looping clips with playOnReload set, playOnAwake is turned on so the source
            // starts again when it is re-enabled.
            if (source.loop && playOnReload)
            {
                source.playOnAwake = true;
            }
        }
    }

    private void PlaySound()
    {
        if (target != null)
        {
            MainAudioController.PlaySound(soundType, target.position);
        }
        else
        {
            MainAudioController.PlaySound(soundType);
        }
    }
}
}
