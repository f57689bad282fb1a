/*
 * Keeps the scene's audio sources in static fields so static calls can play menu and combat
 * sounds, switch tracks and enter or leave combat. Initialize registers clips from AudioConfig
 * into a shared SoundPlayer, publishes the sources and then loads the saved volumes. It must run
 * before Update, before the BaseSoundVolume setter and before any static play call, because these
 * dereference the static sources. Each frame, Update uses two real-time timers to crossfade main
 * and combat music and to fade out, swap and fade in tracks queued by ChangeMusic. Volumes are
 * stored as "fx:" and "music:" text lines, and footstep clips are looked up by ground tag.
 */
using System;
using System.Text;

using UnityEngine;

using Audio;
using VirtualFiles;

using QuavoVio.Extensions;

public class MainAudioController : MonoBehaviour
{

	[SerializeField]
	private AudioSource menuSoundSource;
	/// <summary>
	/// Filled in by Initialize and nulled by Clear; the BaseSoundVolume setter needs it assigned.
	/// </summary>
	private static AudioSource _menuSoundSource;

    private static AudioSource _combatSoundSource;
	[SerializeField]
	private AudioSource combatSoundSource;

    /// <summary>
    /// Each public static source mirrors the inspector field beside it once Initialize has run.
    /// </summary>
    public static AudioSource _sourceMainMusic;
    public AudioSource sourceMainMusic;
    public static AudioSource _sourcePreLoopMusic;
    public AudioSource sourcePreLoopMusic;
    public static AudioSource _sourceCombatMusic;
    public AudioSource sourceCombatMusic;

    public float combatVolume = 0.5f;
    /// <summary>
    /// Master effects volume, applied through AudioListener.volume rather than to each source.
    /// </summary>
    private static float soundVolume = 0.0f;
	private static float baseCombatVolume = 0.5f;
	private static float baseMenuVolume = 1.0f;
	public float menuVolume = 0.5f;

    public static float musicVolume = 0.0f;
    
    // Volume modifiers
    private static float fxVolumeMod = 1.0f;
    /// <summary>
    /// Music is scaled down by this factor, so a music setting of 0.8 plays at 0.2.
    /// </summary>
    private static float bsoVolumeMod = 0.25f;

    // Fading loops
    	// Combat loop
    private float combatTimer;
    /// <summary>
    /// Seconds of real time for a full crossfade between main and combat music.
    /// </summary>
    public float combatFadeTime = 2;
    	// Swap loops
    private float previousTime;
    /// <summary>
    /// Rises toward fadeTime while not fading out and falls toward 0 while fading out; main and
    /// intro volume follow it.
    /// </summary>
    private float fadeTimer;
    public float fadeTime = 1f;

    // Sound Player
    private static SoundPlayer soundPlayer = new SoundPlayer();

	public static bool goingToCombat = false;
    public static bool isFadingOut = false;

    public static AudioClip _nextClip;
    public static AudioClip _introClip;
    /// <summary>
    /// Set when a queued track has an intro; PlayMusic consumes it once.
    /// </summary>
    private bool playIntro;

	public static bool isMute = false;

	public int combatCameraRadious = 20;
	public float combatOutTime = 4f;
	public LayerMask enemyLayers;
	
	
	[SerializeField] private AudioConfig config;

	// when clearing game state, we need to release all audio sources, so that a new game state doesn't inherit these stale sources
	public static void Clear(){
		_sourceMainMusic = null;
		_sourceCombatMusic = null;
		_menuSoundSource = null;
		_combatSoundSource = null;
		_sourcePreLoopMusic = null;
		soundPlayer = new SoundPlayer();
		_nextClip = null;
		_introClip = null;
	}
	
	/// <summary>
	/// The setter writes the master value to the listener and reapplies the menu and combat base
	/// volumes to their sources. Those source volumes do not include the value itself, because the
	/// listener already scales them.
	/// </summary>
	public static float BaseSoundVolume {
		get {
			return MainAudioController.soundVolume;
		}
		set {
            MainAudioController.soundVolume = value;
            AudioListener.volume = value;
            _menuSoundSource.volume = MainAudioController.fxVolumeMod * MainAudioController.baseMenuVolume;
            _combatSoundSource.volume = MainAudioController.fxVolumeMod * MainAudioController.baseCombatVolume;
		}
	}
	/// <summary>
	/// A fixed factor of 1, so it never changes a volume.
	/// </summary>
	public static float ModSoundVolume {
		get {
			return 1.0f;
		}
	}
	public static float ModMusicVolume {
		get {
			return musicVolume * bsoVolumeMod;
		}
	}

    /// <summary>
    /// Uses the instance sources, not the static ones, so it can run before Initialize publishes
    /// them. Missing single clips are skipped by Unity's object-to-bool check, and null arrays are
    /// skipped explicitly. Menu and feedback sounds go to menuSoundSource, and combat sounds go to
    /// combatSoundSource.
    /// </summary>
    private void CopyConfig() {
        if (config.LevelUpSound) {
            soundPlayer.AddSound(SoundType.LevelUp, new SingleSound(menuSoundSource, config.LevelUpSound));
        }
        if (config.CantLevelUpSound) {
            soundPlayer.AddSound(SoundType.CantLevelUp, new SingleSound(menuSoundSource, config.CantLevelUpSound));
        }
        if (config.DoSelectionSound) {
            soundPlayer.AddSound(SoundType.DoSelection, new SingleSound(menuSoundSource, config.DoSelectionSound));
        }
        if (config.ChangeSelectionSound) {
            soundPlayer.AddSound(SoundType.ChangeSelection, new SingleSound(menuSoundSource, config.ChangeSelectionSound));
        }
        if (config.MenuUpSound) {
            soundPlayer.AddSound(SoundType.MenuUp, new SingleSound(menuSoundSource, config.MenuUpSound));
        }
        if (config.MenuDownSound) {
            soundPlayer.AddSound(SoundType.MenuDown, new SingleSound(menuSoundSource, config.MenuDownSound));
        }
        if (config.WritingSound != null) {
            soundPlayer.AddSound(SoundType.Typing, new SoundGroup(menuSoundSource, config.WritingSound));
        }
        if (config.blockSounds != null) {
            soundPlayer.AddSound(SoundType.Block, new SoundGroup(combatSoundSource, config.blockSounds));
        }
        if (config.scratchSounds != null) {
            soundPlayer.AddSound(SoundType.Scratch, new SoundGroup(combatSoundSource, config.scratchSounds));
        }
        if (config.hitSounds != null) {
            soundPlayer.AddSound(SoundType.Hit, new SoundGroup(combatSoundSource, config.hitSounds));
        }
        if (config.smashSounds != null) {
            soundPlayer.AddSound(SoundType.Smash, new SoundGroup(combatSoundSource, config.smashSounds));
        }
        if (config.killSounds != null) {
            soundPlayer.AddSound(SoundType.Kill, new SoundGroup(combatSoundSource, config.killSounds));
        }
        if (config.electricResistSounds != null) {
            soundPlayer.AddSound(SoundType.ElectricResist, new SoundGroup(combatSoundSource, config.electricResistSounds));
        }
        if (config.electricSounds != null) {
            soundPlayer.AddSound(SoundType.Electric, new SoundGroup(combatSoundSource, config.electricSounds));
        }
        if (config.electricWeakSounds != null) {
            soundPlayer.AddSound(SoundType.ElectricWeak, new SoundGroup(combatSoundSource, config.electricWeakSounds));
        }
        if (config.plasmaResistSounds != null) {
            soundPlayer.AddSound(SoundType.PlasmaResist, new SoundGroup(combatSoundSource, config.plasmaResistSounds));
        }
        if (config.plasmaSounds != null) {
            soundPlayer.AddSound(SoundType.Plasma, new SoundGroup(combatSoundSource, config.plasmaSounds));
        }
        if (config.plasmaWeakSounds != null) {
            soundPlayer.AddSound(SoundType.PlasmaWeak, new SoundGroup(combatSoundSource, config.plasmaWeakSounds));
        }
        if (config.physicalResistSounds != null) {
            soundPlayer.AddSound(SoundType.PhysicalResist, new SoundGroup(combatSoundSource, config.physicalResistSounds));
        }
        if (config.physicalSounds != null) {
            soundPlayer.AddSound(SoundType.Physical, new SoundGroup(combatSoundSource, config.physicalSounds));
        }
        if (config.physicalWeakSounds != null) {
            soundPlayer.AddSound(SoundType.PhysicalWeak, new SoundGroup(combatSoundSource, config.physicalWeakSounds));
        }
        if (config.electricalExplosions != null) {
            soundPlayer.AddSound(SoundType.ElectricExplosion, new SoundGroup(combatSoundSource, config.electricalExplosions));
        }
        if (config.normalExplosions != null) {
            soundPlayer.AddSound(SoundType.NormalExplosion, new SoundGroup(combatSoundSource, config.normalExplosions));
        }
        if (config.playerDeath) {
            // Player death uses the menu source, so positional combat plays do not move it.
            soundPlayer.AddSound(SoundType.Death, new SingleSound(menuSoundSource, config.playerDeath));
        }
        if (config.HealthIncrease) {
            soundPlayer.AddSound(SoundType.HealthIncrease, new SingleSound(menuSoundSource, config.HealthIncrease));
        }
        if (config.PartIncrease) {
            soundPlayer.AddSound(SoundType.XPPartIncrease, new SingleSound(menuSoundSource, config.PartIncrease));
        }
        if (config.BucketIncrease) {
            soundPlayer.AddSound(SoundType.XPBucketIncrease, new SingleSound(menuSoundSource, config.BucketIncrease));
        }
        if (config.ScrapPart) {
            soundPlayer.AddSound(SoundType.ScrapPart, new SingleSound(menuSoundSource, config.ScrapPart));
        }
        if (config.MenuWarning) {
            soundPlayer.AddSound(SoundType.MenuWarning, new SingleSound(menuSoundSource, config.MenuWarning));
        }
        if (config.stepSounds != null) {
            // The table is static, so the most recently initialized controller's steps are the
            // ones in effect.
            stepSounds = config.stepSounds;
        }
    }
    
    private bool initialized = false;
    /// <summary>
    /// Runs only once per instance. Registration comes first, then the base volumes and static
    /// sources, and LoadAudioSettings last, because applying the fx setting writes to the static
    /// menu and combat sources.
    /// </summary>
    public void Initialize() {
        if (initialized) {
            return;
        }
        initialized = true;
        CopyConfig();

        baseCombatVolume = combatVolume;
        baseMenuVolume = menuVolume;
        if (menuSoundSource) {
        	_menuSoundSource = menuSoundSource;
        	// Ignoring listener pause lets menu sounds keep playing when Update pauses the
        	// listener at timeScale 0.
        	_menuSoundSource.ignoreListenerPause = true;
        }


        if (sourceMainMusic) {
        	_sourceMainMusic = sourceMainMusic;
        	_sourceMainMusic.ignoreListenerPause = true;
        	// Music ignores the listener's master volume, so the fx setting never affects it;
        	// Update sets music volume explicitly.
        	_sourceMainMusic.ignoreListenerVolume = true;
        }
        if (sourcePreLoopMusic) {
        	_sourcePreLoopMusic = sourcePreLoopMusic;
        	_sourcePreLoopMusic.ignoreListenerPause = true;
        	_sourcePreLoopMusic.ignoreListenerVolume = true;
        }
        if (sourceCombatMusic) {
        	_sourceCombatMusic = sourceCombatMusic;
        	_sourceCombatMusic.ignoreListenerPause = true;
        	_sourceCombatMusic.ignoreListenerVolume = true;
        }

        // The combat source keeps listener pause, so combat sounds freeze while the game is
        // paused.
        if (this.combatSoundSource) {
			_combatSoundSource = combatSoundSource;
        }

        // Load up all the sound settings
        LoadAudioSettings();
    }


	private void Update()
	{
        // A frozen timescale pauses every source that does not ignore listener pause.
        if (Time.timeScale == 0) {
            AudioListener.pause = true;
        } else {
            AudioListener.pause = false;
        }

        // Reassigning BaseSoundVolume to itself reruns its setter, which pushes the edited
        // inspector volume onto the sources.
        if (baseCombatVolume != this.combatVolume) {
            baseCombatVolume = this.combatVolume;
            MainAudioController.BaseSoundVolume = MainAudioController.BaseSoundVolume;
        }
        if (baseMenuVolume != this.menuVolume) {
            baseMenuVolume = this.menuVolume;
            MainAudioController.BaseSoundVolume = MainAudioController.BaseSoundVolume;
        }

        // Real time is used so fades keep running while timeScale is 0. On the first frame
        // previousTime is 0, so the step equals the time since startup, and the clamps below
        // absorb it.
        float timeSinceLastUpdate = Time.realtimeSinceStartup - previousTime;
		if (goingToCombat)
		{
            // While the timer is still 0 the combat track is stopped, and on later frames it is
            // started, so entering combat from silence restarts the combat track from its
            // beginning.
            if (combatTimer == 0) {
                sourceCombatMusic.Stop();
            } else if (!sourceCombatMusic.isPlaying){
                sourceCombatMusic.Play();
            }

            combatTimer += timeSinceLastUpdate;
        } else {
            // Outside combat the timer drains back toward 0, fading main music back in.
            combatTimer -= timeSinceLastUpdate;
        }

        if (combatTimer == combatFadeTime) {
            _sourceMainMusic.Stop();
        } else {
        	// On most frames PlayMusic restarts whichever music track has gone idle. While
        	// combatTimer sits at combatFadeTime, main music is silenced anyway by its volume term
        	// below.
        	PlayMusic();
        }

        if (isFadingOut) {
            // The fade-out ends once the timer has reached 0. At that point both tracks stop, the
            // queued clips are installed, and clearing isFadingOut lets fadeTimer climb again, so
            // the new track fades in over fadeTime.
            if (fadeTimer <= 0) {
                fadeTimer = 0;
                _sourcePreLoopMusic.Stop();
                _sourceMainMusic.Stop();

                // Unity's bool conversion treats a missing intro clip as false.
                if (!_introClip) {
                    // no intro in this clip, kill the loop and play the new clip's loop
                    _sourceMainMusic.clip = _nextClip;
                    _nextClip = null;
                    playIntro = false;
                    
                } else {
                    // We have an intro, so play it
                    _sourcePreLoopMusic.clip = _introClip;
                    _introClip = null;
                    playIntro = true;
                    // The loop clip is installed alongside the intro; PlayMusic schedules it to
                    // start when the intro ends.
                    _sourceMainMusic.clip = _nextClip;
                    _nextClip = null;
                }
                
                isFadingOut = false;
                
                PlayMusic();
            } else {
            	PlayMusic();
            }

            fadeTimer -= timeSinceLastUpdate;
        }
        else {
            fadeTimer += timeSinceLastUpdate;
            PlayMusic();
        }

        // Clamping keeps both ratios below within 0..1, so fadeTime and combatFadeTime must be
        // positive.
        combatTimer = Mathf.Clamp(combatTimer, 0, combatFadeTime);
        fadeTimer = Mathf.Clamp(fadeTimer, 0, fadeTime);
        
        // Main and intro tracks fade with the swap timer and out with the combat timer, and the
        // combat track fades the other way. For example, with fadeTimer 0.5 of 1, combatTimer 1 of
        // 2 and music 0.8 (0.2 after the modifier), main plays at 0.5*0.5*0.2 = 0.05 and combat at
        // 0.5*0.2 = 0.1.
        _sourceMainMusic.volume = fadeTimer / fadeTime * (1 - combatTimer/combatFadeTime) * MainAudioController.ModMusicVolume;
        _sourceCombatMusic.volume = combatTimer / combatFadeTime * MainAudioController.ModMusicVolume;
        _sourcePreLoopMusic.volume = fadeTimer / fadeTime * (1 - combatTimer/combatFadeTime) * MainAudioController.ModMusicVolume;

        previousTime = Time.realtimeSinceStartup;
	}

    /// <summary>
    /// When an intro is pending and both tracks are idle, the intro starts now and the loop is
    /// scheduled on the DSP clock at the intro's length, so the two join without a gap. Otherwise
    /// the loop starts only if both tracks are idle. Mute only blocks starting; volumes are still
    /// updated in Update.
    /// </summary>
    private void PlayMusic() {
        if (MainAudioController.isMute) {
            return;
        }
        if (!_sourcePreLoopMusic.isPlaying && playIntro && !_sourceMainMusic.isPlaying) {
            _sourcePreLoopMusic.Play();
            _sourceMainMusic.PlayScheduled(AudioSettings.dspTime + _sourcePreLoopMusic.clip.length);
            playIntro = false;
        } else if (!_sourcePreLoopMusic.isPlaying && !_sourceMainMusic.isPlaying && !playIntro) {
            _sourceMainMusic.Play();
        }
    }

    /// <summary>
    /// All three static sources must be assigned.
    /// </summary>
    public static bool IsPlayingMusic {
        get {
            return _sourcePreLoopMusic.isPlaying || _sourceMainMusic.isPlaying || _sourceCombatMusic.isPlaying;
        }
    }

	/// <summary>
	/// Clearing the intro stops a pending intro from an earlier ChangeMusicWithIntro from playing
	/// before this clip. The actual swap waits until Update has faded out.
	/// </summary>
	public static void ChangeMusic(AudioClip clip)
	{
        _introClip = null;
        MainAudioController._nextClip = clip;
        MainAudioController.isFadingOut = true;
	}
    public static void ChangeMusicWithIntro(AudioClip intro, AudioClip clip)
    {
        _introClip = intro;
        MainAudioController._nextClip = clip;
        MainAudioController.isFadingOut = true;
    }
    /// <summary>
    /// The clip changes immediately, without a fade, and is heard from the next Play of the combat
    /// source.
    /// </summary>
    public static void ChangeCombat(AudioClip clip)
    {
        MainAudioController._sourceCombatMusic.clip = clip;
    }
    public static void EndCombat()
    {
        MainAudioController.goingToCombat = false;
    }

    public static void StartCombat() {
        MainAudioController.goingToCombat = true;
    }

    /// <summary>
    /// Types with no registered sound are ignored.
    /// </summary>
    public static void PlaySound(SoundType type) {
        	soundPlayer.PlaySound(type);
    }
    public static void PlaySound(SoundType type, Vector3 pos) {
        	soundPlayer.PlaySound(type, pos);
    }

    /// <summary>
    /// Loads the player's audio settings. If the first attempt fail,
    /// it tries to load a backup file. If it fails again, then it
    /// reads the settings from the default file, which should always
	/// work, barring any change by the developers or the user.
    /// </summary>
    public static void LoadAudioSettings() {
        bool loadDefaults = false;

        var fileProvider = VirtualFiles.FileProvider.Instance;

        // First attempt: Load the custom file
        if (fileProvider.ExistsCustomFile(DataFile.Audio)) {
            // Try to read the custom file
            var file = fileProvider.GetCustomFile(DataFile.Audio);
            // ReadAudioSettings applies valid lines even when it fails, so a later backup or
            // default read overwrites those values.
            if (!ReadAudioSettings(file.Contents)) {
                
                if (file.HasBackup) {
                    // Second attempt: Load from backup
                    Debug.LogWarning("Error loading custom audio settings. Loading backup.");
                    if (!ReadAudioSettings(file.Backup)) {
                        // Final attempt: Load the default setting
                        Debug.LogWarning("Error loading custom audio settings backup. Loading default values.");
                        loadDefaults = true;
                    }
                } else {
                    // Final attempt: Load the default setting
                    Debug.LogWarning("Error loading custom audio settings. No backup present. Reading default values.");
                    loadDefaults = true;
                }
            }
        } else {
            // Final attempt: Load the default setting
            Debug.Log("No customized audio settings found. Loading default values.");
            loadDefaults = true;
        }


        if (loadDefaults) {
            // Try to read the default file
            var file = fileProvider.GetDefaultFile(DataFile.Audio);
            if (!ReadAudioSettings(file.Contents)) {
                // If this doesn't work, the game is broken: The default file is corrupted.
                Debug.LogError("Error loading default audio settings. " +
                               "Please, check your installation.");
            }
        }
    }

    /// <summary>
    /// Reads the audio settings from a text string.
    /// </summary>
    /// <returns><c>true</c>, if the audio settings was read correctly, 
    /// <c>false</c> otherwise. When this function returns, all the valid
    /// audio settings have already been applied, even if it returned false.</returns>
    /// <param name="text">Text.</param>
    private static bool ReadAudioSettings(string text)
    {
        bool readOk = true;
        // Parsing runs inside the same VirtualFiles.InvariantCulture scope that SaveAudioSettings
        // writes under, so both agree on number format.
        using (new VirtualFiles.InvariantCulture())
        {
            // Blank lines are dropped, including those left between "\r\n" endings.
            string[] lines = text.Split(
                new string[] { "\n", "\r\n" },
                StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < lines.Length; ++i)
            {
                var settingArr = lines[i].Split(
                    new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                // "fx:0.5" splits into two parts and is accepted. "fx:" gives one part and "a:b:c"
                // gives three, so both are logged and skipped. Like unknown keys, they do not
                // clear readOk; only unparsable numbers do.
                if (settingArr.Length != 2)
                {
                    Debug.LogError("Invalid audio setting '" + lines[i] + "'");
                    continue;
                }

                // Keys are matched case-insensitively after trimming, so " FX : 0.5" is read as
                // fx.
                var setting = settingArr[0].Trim().ToLower();
                var value = settingArr[1].Trim();

                switch (setting)
                {
                    case "fx":
                        {
                            float newValue;
                            if (!float.TryParse(value, out newValue))
                            {
                                readOk = false;
                                Debug.LogError("Invalid sound volume value '" + value +"'");
                            }
                            else
                            {
                                // Out-of-range values are clamped, so 1.5 becomes 1. The setter
                                // also writes to the static sources.
                                MainAudioController.BaseSoundVolume = Mathf.Clamp01(newValue);
                            }
                        }
                    break;
                    case "music":
                    {
                        float newValue;
                        if (!float.TryParse(value, out newValue))
                        {
                            readOk = false;
                            Debug.LogError("Invalid music volume value '" + value +"'");
                        }
                        else
						{
							// Stored only; Update applies it to the music sources every frame.
							MainAudioController.musicVolume = Mathf.Clamp01(newValue);
						}
                    }
                    break;
                    default:
                    Debug.LogError("Unknown audio setting '" + lines[i] + "'");
                    break;
                }
            }
        }
        return readOk;
    }

    /// <summary>
    /// Saves the current audio settings to a custom file.
    /// </summary>
	public static void SaveAudioSettings()
	{
		using (new VirtualFiles.InvariantCulture())
		{
			StringBuilder sb = new StringBuilder(string.Empty);
			// Two decimals are written, so 0.754 is saved as "fx:0.75", which the reader accepts.
			sb.AppendLine(string.Format("fx:{0:0.00}", BaseSoundVolume));
			sb.AppendLine(string.Format("music:{0:0.00}", musicVolume));

			var customFile = VirtualFiles.FileProvider.Instance.GetCustomFile(VirtualFiles.DataFile.Audio);
			customFile.ModifyContents(sb.ToString());
		}
	}
	
	/////////////////////////////////////////
	// Footsteps
	/////////////////////////////////////////
	
	public enum StepSize {
		SMALL = 0, MEDIUM = 1, BIG = 2
	}
	
	[System.Serializable]
	public class Steps
	{
		/// <summary>
		/// Compared exactly against the tag passed to GetStep.
		/// </summary>
		public string ground_tag;
		public AudioClip[] smallSteps;
		public AudioClip[] mediumSteps;
		public AudioClip[] bigSteps;
	}

	/// <summary>
	/// Stays null until CopyConfig copies a table; GetStep iterates it, so a table must be set
	/// first.
	/// </summary>
	static MainAudioController.Steps[] stepSounds = null;

	public static AudioClip[] GetStep(StepSize size, string ground_tag)
	{
		Steps step = null;
		// The first entry is kept as a fallback and replaced by any entry whose tag matches, so
		// the last match wins. With tags [grass, stone, grass], "stone" selects the stone entry
		// and "sand" falls back to the first grass entry. An empty table gives null.
		foreach(Steps compare in stepSounds)
		{
			if (step == null || compare.ground_tag == ground_tag)
			{
				step = compare;
			}
		}
		
		AudioClip[] steps = null;
		
		// No entry, or a size outside the three cases, returns null.
		if (step != null) switch(size)
		{
		case StepSize.SMALL:
			steps = step.smallSteps;
			break;
		case StepSize.MEDIUM:
			steps = step.mediumSteps;
			break;
		case StepSize.BIG:
			steps = step.bigSteps;
			break;
		}
		
		return steps;
	}
}
