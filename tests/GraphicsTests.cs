/*
 * Checks how graphics choices reach the screen: the options component stepping through resolutions
 * and toggles, Game_Controller applying video settings read from disk, the HUD safety area
 * following the resolution, and dynamic resolution and the FPS counter reacting to frame times.
 * Static state in Screen, QualitySettings, CameraController and the HUD singleton is reset in the
 * constructor and again in Dispose. Console output is captured so that NoErrors can fail a test on
 * any logged exception. Scene helpers build each component on an inactive GameObject, fill its
 * private fields by reflection, and only then activate it.
 */
using System;
using System.IO;
using Camera_GUI.GUI.HUD;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static Fields;

// Graphics options: the options screen, the saved video settings a level applies, the HUD's layout and dynamic resolution.
public class GraphicsTests : IDisposable
{
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// A fresh folder for each test instance, so saved settings never carry over between tests.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "graphics-tests", Guid.NewGuid().ToString("N"));

    public GraphicsTests()
    {
        EngineLoop.Reset();
        // Console output lands in log, which NoErrors and the fallback assertion search.
        Console.SetOut(log);
        Application.persistentDataPath = dataPath;
        // Cleared after the data path changes, as Relaunch also does, so a provider left by an
        // earlier test is not reused.
        SetStatic(typeof(VirtualFiles.FileProvider), "instance", null);
        // Calling Dispose here gives each test at its start the same defaults it leaves behind at
        // its end.
        Dispose();
    }

    // The screen and the video settings are static: each test starts from, and leaves, the defaults.
    public void Dispose()
    {
        SetStatic(typeof(GUI_HUD), "instance", null);
        MainAudioController.Clear();
        // 1280x720 windowed with vSyncCount 1 is the baseline the assertions measure against, for
        // example the 1200 safety width.
        Screen.SetResolution(1280, 720, false);
        QualitySettings.vSyncCount = 1;
        CameraController._instance = null;
        CameraController.resolutionW = CameraController.resolutionH = 0;
        CameraController.forceResolutionWidth = CameraController.forceResolutionHeight = 0;
        CameraController.isWindowed = CameraController.useVsync = CameraController.useAntialiasing = true;
        CameraController.useBloom = CameraController.useAmbientOclussion = CameraController.UseShadows = true;
        CameraController.UseDynamicResolution = false;
    }

    [Fact]
    public void OptionsScreenAppliesTheChosenResolutionWindowAndVSyncAndTheHudFollows()
    {
        new GameObject("HUD").AddComponent<GUI_HUD>();
        GraphicsConfiguration options = Options();
        Frames(1);
        Assert.Equal("1280x720", Label(options).text);
        // Both cases here leave the safety area 80 pixels narrower than the screen: 1280 gives
        // 1200, and later 1920 gives 1840.
        Assert.Equal(1200f, GUI_HUD.SafetyArea.width);

        // Two steps up from 1280x720 reach 1920x1080. The changes stay pending until
        // ApplyConfiguration, as the unchanged 1280 screen width shows.
        options.ResolutionUp();
        options.ResolutionUp();
        options.ToggleWindowed();
        options.ToggleVSync();
        Assert.Equal("1920x1080", Label(options).text);
        Assert.False(((UIToggle)Get(options, "toggleWindowed")).value);
        Assert.Equal(1280, Screen.width);

        options.ApplyConfiguration();
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Screen.height);
        Assert.True(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.vSyncCount);
        // The HUD picks up the new width only after a frame has passed.
        Frames(1);
        Assert.Equal(1840f, GUI_HUD.SafetyArea.width);

        // Opened again, the screen shows what is in force; going up from the last mode wraps to the first.
        options.gameObject.SetActive(false);
        // Re-enabling the object refreshes the label and toggles from the settings in force, not
        // from the last pending choice.
        options.gameObject.SetActive(true);
        Assert.Equal("1920x1080", Label(options).text);
        Assert.False(((UIToggle)Get(options, "toggleVsync")).value);
        options.ResolutionUp();
        Assert.Equal("1280x720", Label(options).text);
        NoErrors();
    }

    [Fact]
    public void LevelStartAppliesTheSavedVideoSettingsAndFallsBackOnABrokenFile()
    {
        // One key:value line per setting.
        SaveVideo("resolutionWidth:1600\nresolutionHeight:900\nwindowed:False\nvsync:False\n");
        new GameObject("Game").AddComponent<Game_Controller>();
        Frames(1);
        Assert.Equal(1600, Screen.width);
        Assert.True(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.vSyncCount);

        // A mode the screen does not offer falls back to the largest one.
        Relaunch("resolutionWidth:1024\nresolutionHeight:768\n");
        // 1024x768 is not offered, so the largest mode, 1920x1080, is used.
        Assert.Equal(1920, Screen.width);

        // An unreadable file falls back to the shipped defaults.
        Relaunch("resolutionWidth:wide\n");
        // A single non-numeric value rejects the whole file, so width, window mode and vSync all
        // return to 1280x720 windowed with vSyncCount 1.
        Assert.Equal(1280, Screen.width);
        Assert.False(Screen.fullScreen);
        Assert.Equal(1, QualitySettings.vSyncCount);
        // The fallback must happen without this message reaching the log.
        Assert.DoesNotContain("Error loading default video settings", log.ToString());
    }

    [Fact]
    public void DynamicResolutionShrinksTheRenderTextureWhileFramesAreSlowAndRestoresIt()
    {
        SaveVideo("resolutionWidth:1600\nresolutionHeight:900\ndynamicResolution:True\n");
        RenderTexture target = new RenderTexture();
        // The dynamic-resolution helper is given this texture, so the texture's width shows the
        // render resolution it picks.
        BuildCamera(target);
        Hud().hudElements = new HUDElement[] { FpsCounter() };
        new GameObject("Game").AddComponent<Game_Controller>();
        Frames(1);
        Assert.Equal(1600, target.width);

        // 120 frames of 0.05 s (20 fps, 6 s) lower the width from 1600 to 1500 while the height
        // stays at 900.
        Frames(120, 0.05f);
        Assert.Equal(1500, target.width);
        Assert.Equal(900, target.height);

        // 300 frames of 0.02 s (50 fps, 6 s) bring the width back to the saved 1600.
        Frames(300, 0.02f);
        Assert.Equal(1600, target.width);
        NoErrors();
    }

    [Fact]
    public void TheFpsCounterWarnsWhileTheGameRunsSlowAndHidesWhenItRecovers()
    {
        HUDFPSCounter counter = FpsCounter();
        Hud().hudElements = new HUDElement[] { counter };
        UILabel fps = (UILabel)Get(counter, "fpsLabel");
        UILabel warning = (UILabel)Get(counter, "warningLabel");

        // 400 frames at 10 fps (40 s) show the warning and turn the fps label red. 400 frames at
        // 50 fps then hide both.
        Frames(400, 0.1f);
        Assert.True(warning.enabled);
        Assert.True(fps.enabled);
        Assert.Equal(Color.red, fps.color);

        Frames(400, 0.02f);
        Assert.False(warning.enabled);
        Assert.False(fps.enabled);
        NoErrors();
    }

    // ---- the scene

    GraphicsConfiguration Options()
    {
        GameObject go = new GameObject("Options");
        // Created inactive and activated only after the label and every toggle are set, so
        // activation finds them all in place.
        go.SetActive(false);
        GraphicsConfiguration options = go.AddComponent<GraphicsConfiguration>();
        Set(options, "resolutionLabel", new GameObject("Resolution").AddComponent<UILabel>());
        foreach (string toggle in new[] { "toggleWindowed", "toggleVsync", "toggleAntialiasing", "toggleBloom", "toggleShadows", "toggleAmbientOcclusion", "toggleDynamicResolution" })
        {
            Set(options, toggle, new GameObject(toggle).AddComponent<UIToggle>());
        }
        go.SetActive(true);
        return options;
    }

    static UILabel Label(GraphicsConfiguration options)
    {
        return (UILabel)Get(options, "resolutionLabel");
    }

    CameraController BuildCamera(RenderTexture target)
    {
        GameObject go = new GameObject("Camera");
        go.SetActive(false);
        CameraController camera = go.AddComponent<CameraController>();
        camera.colorCorrector = go.AddComponent<ColorCorrectionLookup>();
        camera.tempColorCorrector = go.AddComponent<ColorCorrectionLookup>();
        camera.edges = go.AddComponent<EdgeDetection>();
        camera.bloom = go.AddComponent<BloomOptimized>();
        camera.ambientO = go.AddComponent<ScreenSpaceAmbientOcclusion>();
        camera.antialiasing = go.AddComponent<Antialiasing>();
        Set(camera, "gameCamera", go.AddComponent<Camera>());
        // The helper object is read from a private field of the controller and given the target
        // texture.
        Set(Get(camera, "dynamicResolution"), "renderTexture", target);
        go.SetActive(true);
        return camera;
    }

    GUI_HUD Hud()
    {
        GameObject go = new GameObject("HUD");
        go.SetActive(false);
        GUI_HUD hud = go.AddComponent<GUI_HUD>();
        go.SetActive(true);
        return hud;
    }

    HUDFPSCounter FpsCounter()
    {
        HUDFPSCounter counter = new GameObject("FPS").AddComponent<HUDFPSCounter>();
        counter.widgets = new UIWidget[0];
        Set(counter, "fpsLabel", new GameObject("FPSLabel").AddComponent<UILabel>());
        Set(counter, "warningLabel", new GameObject("Warning").AddComponent<UILabel>());
        return counter;
    }

    // The video settings a previous session left on disk.
    void SaveVideo(string text)
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "Settings"));
        // Settings/VideoSettings.brw under the data path is the file Game_Controller reads at
        // level start in these tests.
        File.WriteAllText(Path.Combine(dataPath, "Settings", "VideoSettings.brw"), text);
    }

    void Relaunch(string text)
    {
        // Reset drops every object, including the previous Game_Controller. The data path and the
        // cleared provider are then set again before the new file is written.
        EngineLoop.Reset();
        Application.persistentDataPath = dataPath;
        SetStatic(typeof(VirtualFiles.FileProvider), "instance", null);
        SaveVideo(text);
        new GameObject("Game").AddComponent<Game_Controller>();
        Frames(1);
    }

    // ---- frames, log and reflection

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(dt);
    }

    void NoErrors()
    {
        string text = log.ToString();
        int at = text.IndexOf("Exception:", StringComparison.Ordinal);
        // Fails on the first logged "Exception:" and shows up to 1500 characters from that point
        // as the failure message.
        Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(1500, text.Length - at)));
    }
}
