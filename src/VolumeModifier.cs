/*
 * Binds a UI slider to either the effects volume or the music volume. Start copies the stored
 * volume into the slider. ValueChanged writes the slider value back, saves the audio settings and
 * plays a selection sound, but only when the values differ.
 */
using UnityEngine;
using System;
using Audio;
using QuavoVio.Extensions;
using LocaleLib;

public class VolumeModifier : MonoBehaviour
{
	[SerializeField] private SoundType sound;
	public UISlider slider;
	
	public SoundType Sound { get { return sound; } }
	public float Volume
	{
		get
		{
			switch (sound)
			{
				case SoundType.Effects:
					return MainAudioController.BaseSoundVolume;
				case SoundType.Music:
					return MainAudioController.musicVolume;
				default:
					throw new InvalidOperationException("Unknown sound type '" + sound + "'");
			}
		}
		set
		{
			switch (sound)
			{
				case SoundType.Effects:
					MainAudioController.BaseSoundVolume = value;
					break;
				case SoundType.Music:
					MainAudioController.musicVolume = value;
					break;
				default:
					throw new InvalidOperationException("Unknown sound type '" + sound + "'");
			}
			// The settings are saved after every successful set; an unknown type throws before
			// saving.
			MainAudioController.SaveAudioSettings();
		}
	}

	public enum SoundType
	{
		Effects,
		Music
	}
	
	private void Start()
	{
		slider.value = Volume;
	}
	
	public void ValueChanged()
	{
		// The approximate comparison skips the write and sound when the value hasn't really
		// changed, for example just after Start has copied Volume into the slider.
		if (!Mathf.Approximately(slider.value, Volume))
		{
			Volume = slider.value;
			MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
		}
	}
}
