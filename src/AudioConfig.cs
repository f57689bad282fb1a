/*
 * Inspector slots for clips that MainAudioController.CopyConfig reads to register sounds. Each
 * single clip becomes a SingleSound and each array becomes a randomly chosen SoundGroup. The step
 * table is copied into the controller's static footstep lookup.
 */
using UnityEngine;

public class AudioConfig : MonoBehaviour {
	public AudioClip LevelUpSound;
	public AudioClip CantLevelUpSound;
	public AudioClip ChangeSelectionSound;
	public AudioClip DoSelectionSound;
	public AudioClip MenuUpSound;
	public AudioClip MenuDownSound;

	public AudioClip HealthIncrease;
	public AudioClip PartIncrease;
	public AudioClip BucketIncrease;

	public AudioClip ScrapPart;

	public AudioClip MenuWarning;

	/// <summary>
	/// A non-null but empty array still registers a group, and that group plays nothing.
	/// </summary>
	public AudioClip[] WritingSound;
	public AudioClip[] blockSounds;
	public AudioClip[] scratchSounds;
	public AudioClip[] hitSounds;
	public AudioClip[] smashSounds;
	public AudioClip[] killSounds;
	public AudioClip[] electricResistSounds;
	public AudioClip[] electricSounds;
	public AudioClip[] electricWeakSounds;
	public AudioClip[] plasmaResistSounds;
	public AudioClip[] plasmaSounds;
	public AudioClip[] plasmaWeakSounds;
	public AudioClip[] physicalResistSounds;
	public AudioClip[] physicalSounds;
	public AudioClip[] physicalWeakSounds;
	public AudioClip[] electricalExplosions;
	public AudioClip[] normalExplosions;

	public AudioClip playerDeath;

	/// <summary>
	/// One entry per ground tag, searched by MainAudioController.GetStep.
	/// </summary>
	public MainAudioController.Steps[] stepSounds;
}
