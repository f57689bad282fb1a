/*
 * SingleSound and SoundGroup put one clip, or a set of clips, behind ISound, and both play through
 * a shared AudioSource with PlayOneShot. SoundPlayer maps each SoundType to one ISound and
 * forwards play requests, ignoring types that were never registered. A positional play first moves
 * the source's transform and then plays. Every sound built on the same AudioSource therefore moves
 * with it.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Audio
{
	public class SingleSound : ISound
	{
		private readonly AudioSource source;
		private readonly AudioClip sound;

		public SingleSound(AudioSource source, AudioClip sound)
		{
            if (source == null) 
                throw new System.ArgumentNullException("source");
            if (sound == null) 
                throw new System.ArgumentNullException("sound");

			this.source = source;
			this.sound = sound;
		}

        public void Play(Vector3 pos) {
            this.source.transform.position = pos;
			Play();
        }
        public void Play()
		{
            this.source.PlayOneShot(this.sound);
		}
	}

	public class SoundGroup : ISound
	{
		private readonly AudioSource source;
		private readonly AudioClip[] sounds;

		/// <summary>
		/// -1 matches no valid index, so the first pick can never be treated as a repeat.
		/// </summary>
		private int lastPlayedIdx = -1;
		
		public SoundGroup(AudioSource source, params AudioClip[] sounds)
		{
            if (source == null)
                throw new System.ArgumentNullException("source");
			this.source = source;

			if (sounds == null || sounds.Length == 0)
			{
			       this.sounds = new AudioClip[0];
			}
			else
			{
			       // The caller's array is copied, so later changes to that array do not alter the
			       // group.
			       this.sounds = new AudioClip[sounds.Length];
			       sounds.CopyTo(this.sounds, 0);
			}
		}

        public void Play(Vector3 pos) {
            this.source.transform.position = pos;
			Play();
        }
        public void Play()
		{
			if (this.sounds.Length == 0)
			{
			       return;
			}

			int idx = 0;

			// With a single clip the index stays 0, so the one clip repeats every time.
			if (this.sounds.Length > 1)
			{
			       idx = Random.Range(0, this.sounds.Length);
				
			       if (idx == this.lastPlayedIdx)
			       {
			           // Stepping back one slot avoids playing the same clip twice in a row,
			           // wrapping to the end from 0. With 3 clips and last index 0, a roll of 0
			           // becomes 2; with last index 2, a roll of 2 becomes 1.
			           idx = (idx <= 0) ? this.sounds.Length-1 : idx-1;
			       }
			}
			
			this.lastPlayedIdx = idx;
			
            this.source.PlayOneShot(this.sounds[idx]);
		}
	}
	
	public class SoundPlayer
	{
		private Dictionary<int, ISound> soundMaps = new Dictionary<int, ISound>();

		public void AddSound(SoundType type, ISound sound)
		{
			int soundKey = (int)type;
			// Registering a type again replaces the earlier sound rather than throwing, as
			// Dictionary.Add would.
			if (!this.soundMaps.ContainsKey(soundKey)) {
				this.soundMaps.Add(soundKey, sound);
			}
			else {
				this.soundMaps[soundKey] = sound;
			}
		}

        public void PlaySound(SoundType type, Vector3 pos)
        {
            // Lookups go through the enum's int value, and unregistered types play nothing.
            if (this.soundMaps.ContainsKey((int)type))
            {
                this.soundMaps[(int)type].Play(pos);
            }
        }

        public void PlaySound(SoundType type)
		{
			if (this.soundMaps.ContainsKey((int)type)) {
				this.soundMaps [(int)type].Play ();
			}
		}
	}
	

}
