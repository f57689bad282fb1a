/*
 * Tests the audio controller by building its scene objects by hand, stepping the engine loop 0.02
 * s per frame and asserting on audio sources, static volumes and the saved settings file. Each
 * test instance gets its own temporary data folder, and the constructor and Dispose put the static
 * audio and level state back to defaults around it. Console output is captured, so a test can look
 * for log messages and fail on any logged "Exception:". Relaunch stands in for a new session,
 * writing a settings file before the audio object wakes and reads it.
 */
using System;
using System.IO;
using Cinematics.Events;
using UnityEngine;
using Xunit;
using static Fields;

// Audio: the sounds game events name, the volume settings and their file, and the music's fades.
public class AudioTests : IDisposable
{
    /// <summary>
    /// Console output goes here from the constructor on; NoErrors and the backup check read it
    /// back.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// A unique folder per test instance, so settings files written by one test never reach
    /// another.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "audio-tests", Guid.NewGuid().ToString("N"));
    MainAudioController audio;
    AudioSource menu, combat;

    public AudioTests()
    {
        EngineLoop.Reset();
        Console.SetOut(log);
        Application.persistentDataPath = dataPath;
        // Nulls the provider's static instance field by reflection, so no provider left by an
        // earlier test is reused.
        SetStatic(typeof(VirtualFiles.FileProvider), "instance", null);
        // Running Dispose here makes the test start from the same defaults it will leave.
        Dispose();
    }

    // The volumes and the music state are static: each test starts from, and leaves, the defaults.
    public void Dispose()
    {
        MainAudioController.Clear();
        // soundVolume is written by reflection, not assigned like musicVolume below.
        SetStatic(typeof(MainAudioController), "soundVolume", 0f);
        MainAudioController.musicVolume = 0f;
        MainAudioController.goingToCombat = MainAudioController.isFadingOut = MainAudioController.isMute = false;
        AudioListener.volume = 1f;
        Level_Controller.outOfGameplay = false;
        Level_Controller.player = null;
    }

    [Fact]
    public void GameEventsPlayTheirSoundsAtTheVolumeTheOptionsSet()
    {
        WakeAudio();
        // With no settings file in this fresh folder, the effects volume starts at 1 and the menu
        // source at 0.5.
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(0.5f, menu.volume);

        // A cinematic names the hit sound at a place: the combat source plays it there.
        SoundEvent hit = new GameObject("Hit").AddComponent<SoundEvent>();
        Transform place = new GameObject("Place").transform;
        place.position = new Vector3(3f, 0f, 4f);
        Set(hit, "target", place);
        hit.Run();
        Assert.True(combat.isPlaying);
        Assert.Equal(place.position, combat.transform.position);
        Assert.False(menu.isPlaying);

        // The player heals: the heal clip (0.25 s) plays on the menu source.
        Player_CharacterController player = Player();
        player.CurrentHealth += 2;
        Assert.True(menu.isPlaying);
        // 15 frames of 0.02 s are 0.3 s, past the 0.25 s heal clip, so the menu source has
        // stopped.
        Frames(15);
        Assert.False(menu.isPlaying);

        // The options' sliders set the effects and music volumes, tick, and save them.
        VolumeModifier effects = Slider(VolumeModifier.SoundType.Effects);
        VolumeModifier music = Slider(VolumeModifier.SoundType.Music);
        Frames(1);
        Assert.False(menu.isPlaying);
        // Each slider change fires onChange, wired to ValueChanged in Slider; the effects change
        // sets the listener volume and plays the tick on the menu source.
        effects.slider.value = 0.4f;
        music.slider.value = 0.6f;
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.True(menu.isPlaying);
        Frames(60);
        // 60 frames are 1.2 s; 0.15 is 0.6 times the 0.25 the music test expects at music volume
        // 1.
        Assert.Equal(0.15f, audio.sourceMainMusic.volume, 3);
        string saved = VirtualFiles.FileProvider.Instance.GetCustomFile(VirtualFiles.DataFile.Audio).Contents;
        Assert.Contains("fx:0.40", saved);
        Assert.Contains("music:0.60", saved);
        NoErrors();
    }

    [Fact]
    public void SavedVolumesComeBackNextSessionAndABrokenFileFallsBackToItsBackupThenTheDefaults()
    {
        // Written before WakeAudio, so Initialize finds it.
        SaveAudio("fx:0.25\nmusic:0.5\n");
        WakeAudio();
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.5f, MainAudioController.musicVolume);

        // "loud" does not parse, so the backup's 0.3 is used.
        Relaunch("fx:loud\n", "fx:0.3\n");
        Assert.Equal(0.3f, AudioListener.volume);

        // The music value does not parse and there is no backup, so both volumes fall back to 1,
        // even though fx:0.2 was readable.
        Relaunch("fx:0.2\nmusic:quiet\n", null);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1f, MainAudioController.musicVolume);
        Assert.Contains("No backup present", log.ToString());
        NoErrors();
    }

    [Fact]
    public void NewMusicFadesInAfterTheOldHasFadedOutAndCombatMusicTakesOver()
    {
        // At music volume 1 the sources settle at 0.25.
        SaveAudio("fx:1\nmusic:1\n");
        AudioClip calm = Clip("calm", 60f), intro = Clip("intro", 2f), loop = Clip("loop", 60f), fight = Clip("fight", 60f);
        WakeAudio();
        // Setting the clip and waiting 60 frames (1.2 s) is enough for the main source to play at
        // its full 0.25.
        audio.sourceMainMusic.clip = calm;
        Frames(60);
        Assert.True(audio.sourceMainMusic.isPlaying);
        Assert.Equal(0.25f, audio.sourceMainMusic.volume, 3);

        MainAudioController.ChangeMusicWithIntro(intro, loop);
        // After 25 frames (0.5 s) the old clip is still on, partway down its fade.
        Frames(25);
        Assert.Same(calm, audio.sourceMainMusic.clip);
        Assert.InRange(audio.sourceMainMusic.volume, 0.05f, 0.2f);
        // By 55 frames (1.1 s) the loop clip is on the main source and the 2 s intro plays on the
        // pre-loop source.
        Frames(30);
        Assert.Same(loop, audio.sourceMainMusic.clip);
        Assert.True(audio.sourcePreLoopMusic.isPlaying);
        // 100 more frames (2 s) outlast the 2 s intro, so only the main source is still playing.
        Frames(100);
        Assert.False(audio.sourcePreLoopMusic.isPlaying);
        Assert.True(audio.sourceMainMusic.isPlaying);

        MainAudioController.ChangeCombat(fight);
        MainAudioController.StartCombat();
        // 120 frames (2.4 s) let the crossfade finish: combat at 0.25, main silent; EndCombat
        // reverses it.
        Frames(120);
        Assert.True(audio.sourceCombatMusic.isPlaying);
        Assert.Equal(0.25f, audio.sourceCombatMusic.volume, 3);
        Assert.Equal(0f, audio.sourceMainMusic.volume, 3);
        MainAudioController.EndCombat();
        Frames(120);
        Assert.Equal(0f, audio.sourceCombatMusic.volume, 3);
        Assert.Equal(0.25f, audio.sourceMainMusic.volume, 3);
        NoErrors();
    }

    // A state draws its sounds at random but never plays one clip twice in a row.
    [Fact]
    public void AStateNeverPlaysTheSameOfItsClipsTwiceInARow()
    {
        // Registers an inactive player as Level_Controller.player before the state is made.
        Player();
        CharacterState state = new GameObject("Jump").AddComponent<Telly_Jump_State>();
        AudioSource source = new GameObject("Voice").AddComponent<AudioSource>();
        // The clips last 1 s and 2 s, so the returned length tells which was played; previous
        // starts at 0, which matches neither.
        AudioClip[] clips = { Clip("grunt", 1f), Clip("shout", 2f) };
        float previous = 0f;
        // With two clips, 40 draws that never repeat must alternate.
        for (int i = 0; i < 40; i++)
        {
            float played = state.PlaySoundLength(source, clips, new StateAudioEditor.StateAudioSetting());
            Assert.NotEqual(previous, played);
            previous = played;
        }
    }

    // ---- the scene

    string AudioFile
    {
        get { return Path.Combine(dataPath, "Settings", "AudioSettings.brw"); }
    }

    // The audio object of a level, set up as the level controller does when it wakes.
    void WakeAudio()
    {
        GameObject go = new GameObject("Audio");
        // Kept inactive while its fields are wired, and activated only once all are set.
        go.SetActive(false);
        audio = go.AddComponent<MainAudioController>();
        menu = new GameObject("Menu").AddComponent<AudioSource>();
        combat = new GameObject("Combat").AddComponent<AudioSource>();
        Set(audio, "menuSoundSource", menu);
        Set(audio, "combatSoundSource", combat);
        audio.sourceMainMusic = Music("Main");
        audio.sourcePreLoopMusic = Music("Intro");
        // The intro source does not loop, so it stops at the end of its clip.
        audio.sourcePreLoopMusic.loop = false;
        audio.sourceCombatMusic = Music("Combat music");
        AudioConfig config = go.AddComponent<AudioConfig>();
        config.HealthIncrease = Clip("heal", 0.25f);
        config.ChangeSelectionSound = Clip("tick", 0.1f);
        config.hitSounds = new[] { Clip("hit1", 0.5f), Clip("hit2", 0.5f) };
        Set(audio, "config", config);
        go.SetActive(true);
        // Initialize runs after activation and reads the saved volumes.
        audio.Initialize();
    }

    static AudioSource Music(string name)
    {
        AudioSource source = new GameObject(name).AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = true;
        return source;
    }

    static AudioClip Clip(string name, float length)
    {
        // Clips carry only a name and a length; the length sets how long a source plays in these
        // tests.
        return new AudioClip { name = name, length = length };
    }

    static Player_CharacterController Player()
    {
        GameObject go = new GameObject("Player");
        // The player object is left inactive; the tests only need it registered.
        go.SetActive(false);
        Player_CharacterController player = go.AddComponent<Player_CharacterController>();
        Level_Controller.player = player;
        return player;
    }

    static VolumeModifier Slider(VolumeModifier.SoundType sound)
    {
        GameObject go = new GameObject(sound + " volume");
        VolumeModifier modifier = go.AddComponent<VolumeModifier>();
        Set(modifier, "sound", sound);
        modifier.slider = go.AddComponent<UISlider>();
        // Wires onChange to ValueChanged by name, so setting slider.value reaches the modifier.
        modifier.slider.onChange.Add(new EventDelegate(modifier, "ValueChanged"));
        return modifier;
    }

    // The audio settings a previous session left on disk, with the backup of the one before.
    void SaveAudio(string text, string backup = null)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(AudioFile));
        File.WriteAllText(AudioFile, text);
        if (backup != null)
        {
            File.WriteAllText(AudioFile + ".bak", backup);
        }
        else if (File.Exists(AudioFile + ".bak"))
        {
            File.Delete(AudioFile + ".bak");
        }
    }

    /// <summary>
    /// Same data folder, fresh engine loop, provider and controller state; the log is kept, so the
    /// backup message can be found afterwards.
    /// </summary>
    void Relaunch(string text, string backup)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = dataPath;
        SetStatic(typeof(VirtualFiles.FileProvider), "instance", null);
        MainAudioController.Clear();
        SaveAudio(text, backup);
        WakeAudio();
    }

    // ---- frames, log and reflection

    static void Frames(int count, float dt = 0.02f)
    {
        // At the default 0.02 s, 50 frames are one second.
        for (int i = 0; i < count; i++) EngineLoop.Step(dt);
    }

    void NoErrors()
    {
        string text = log.ToString();
        int at = text.IndexOf("Exception:", StringComparison.Ordinal);
        // The failure message shows up to 1500 characters from the first logged exception.
        Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(1500, text.Length - at)));
    }
}
