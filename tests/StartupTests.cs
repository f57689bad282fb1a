/*
 * Start-up and translation tests run against the global engine and translator statics, driving
 * time through EngineLoop. The constructor resets every static these tests touch before anything
 * is built, and points the persistent data path at a per-instance temporary folder so saved
 * settings start empty. Bootstrap is wired by reflection to a LevelLoader built by
 * BootstrapLevelLoader, then stepped until it asks for a level transition. Dispose resets the loop
 * again and deletes the folder, so no settings file reaches the next test.
 */
using System;
using System.IO;
using System.Reflection;
using Camera_GUI.Menu;
using GameFlow.Bootstrap;
using LocaleLib;
using Multiplatform;
using SimpleRx;
using UnityEngine;
using VirtualFiles;
using Xunit;
using static Fields;

// Start-up (Bootstrap, its jobs, LevelLoader) and languages (Translator, LabelTranslator, ToggleLanguage).
public class StartupTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty folder named
    /// with a fresh GUID.
    /// </summary>
    readonly string saves = Path.Combine(Path.GetTempPath(), "startup-tests-" + Guid.NewGuid().ToString("N"));

    public StartupTests()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = saves;
        // These statics outlive a test because all tests share one process, so each is reset here
        // rather than trusted to hold its initial value.
        SetStatic(typeof(FileProvider), "instance", null);
        SetStatic(typeof(Translator), "currentLanguage", null);
        SetStatic(typeof(Translator), "enabledIDs", false);
        ((System.Collections.IList)GetStatic(typeof(Translator), "replacers")).Clear();
        // Returning the loader's statics to the main menu and to idle means IsLoadInProgress,
        // asserted later, can only have been set by the current test.
        LevelLoader.lastLevelLoaded = LevelLoader.Level.MainMenu;
        SetStatic(typeof(LevelLoader), "isLoadingSceneBeingPrepared", false);
        SetStatic(typeof(LevelLoader), "isLoadInProgress", false);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = null;
        if (Directory.Exists(saves))
        {
            // Recursive delete, because tests write a Settings subfolder with files in it.
            Directory.Delete(saves, true);
        }
    }

    /// <summary>
    /// Registers one scene per Level value, named after it, so Level.DemoWrapper maps to scene
    /// "DemoWrapper", plus a single loading transition from Bootstrap to DemoWrapper.
    /// </summary>
    static LevelLoader BootstrapLevelLoader()
    {
        LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        LevelLoader.Level[] levels = (LevelLoader.Level[])Enum.GetValues(typeof(LevelLoader.Level));
        Set(loader, "levels", Array.ConvertAll(levels, l => new LevelLoader.SceneSelector(l, l.ToString())));
        Type bindType = typeof(LevelLoader).GetNestedType("SceneBind", BindingFlags.NonPublic);
        // SceneBind is a private nested type, so it is built with the non-public constructor
        // allowed.
        object bind = Activator.CreateInstance(bindType, true);
        Set(bind, "fromLevel", LevelLoader.Level.Bootstrap);
        Set(bind, "toLevel", LevelLoader.Level.DemoWrapper);
        // The array must have SceneBind as its exact element type to fit the field; an object[]
        // holding the same bind would not assign.
        Array transitions = Array.CreateInstance(bindType, 1);
        transitions.SetValue(bind, 0);
        Set(loader, "loadingTransitions", transitions);
        return loader;
    }

    [Fact]
    public void BootstrapRunsItsJobsThenAsksForTheLoadingScreenWithTheDemosNextLevel()
    {
        // A language chosen in an earlier run.
        Directory.CreateDirectory(Path.Combine(saves, "Settings"));
        File.WriteAllText(Path.Combine(saves, "Settings", "SystemSettings.brw"), "language:Spanish\n");
        Application.LoadLevel("Bootstrap");
        EngineLoop.Step(0f);

        LevelLoader loader = BootstrapLevelLoader();
        Bootstrap boot = new GameObject("Bootstrap").AddComponent<Bootstrap>();
        Set(boot, "levelLoader", loader);
        Set(boot, "nextLevel", LevelLoader.Level.Wrapper);
        Set(boot, "nextLevelDemo", LevelLoader.Level.DemoWrapper);
        UISprite progress = new GameObject("progress").AddComponent<UISprite>();
        Set(boot, "progressSprite", progress);
        Set(boot, "progressGradient", new Gradient());
        foreach (string logo in new[] { "badlandTexture", "logoTexture", "logoBGTexture", "blackBGTexture" })
        {
            Set(boot, logo, new GameObject(logo).AddComponent<UITexture>());
        }
        foreach (string curve in new[] { "badlandAlphaCurve", "logoAlphaTime", "logoBGAlphaTime", "blackAlphaTime" })
        {
            Set(boot, curve, AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }
        Set(boot, "logoTime", 2f);
        Set(boot, "extraTime", 1f);
        LabelTranslator autoSave = new GameObject("autoSave").AddComponent<LabelTranslator>();
        Set(boot, "autoSaveTranslator", autoSave);

        LevelLoader.LevelTransition asked = null;
        float askedAt = 0f;
        // Records the first transition asked for and the real time it came; the using block ends
        // the subscription once stepping stops.
        using (LevelLoader.OnLevelTransition.Subscribe(t => { asked = t; askedAt = Time.realtimeSinceStartup; }))
        {
            // The cap of 1000 frames, about 35 s at 0.035 s a frame, ends the loop if no
            // transition is ever asked for, and the asserts below then fail.
            while (asked == null && Time.frameCount < 1000)
            {
                EngineLoop.Step(0.035f);
            }
            // One more step lets the asked-for transition go through before the loaded scene is
            // checked.
            EngineLoop.Step(0.035f);
        }

        Assert.True(Platform.Current.IsDemo);
        Assert.Equal(LevelLoader.Level.Bootstrap, asked.From);
        Assert.Equal(LevelLoader.Level.DemoWrapper, asked.To);
        // Two logo intros of logoTime 2 s each, plus extraTime 1 s, plus a 10 s minimum, give 15
        // s.
        Assert.True(askedAt >= 2f * 2f + 1f + 10f, "asked at " + askedAt + " s, before the intros and the minimum time");
        Assert.Equal(1f, progress.fillAmount);
        // The loader lives on in the loading screen, which goes on to the demo's level.
        Assert.Equal("LoadingScreen", Application.loadedLevelName);
        Assert.True(loader != null && LevelLoader.IsLoadInProgress);
        Assert.Equal(LevelLoader.Level.DemoWrapper, loader.NextLevel);
        // Spanish comes from the settings file written before the Bootstrap scene loaded, which
        // the bootstrap jobs read.
        Assert.StartsWith("Este juego guarda", autoSave.GetComponent<UILabel>().text);
    }

    [Fact]
    public void LabelTranslatorShowsTheTranslationOfItsIdOrTheIdWhileIdsAreShown()
    {
        Translator.CurrentLanguage = LanguageName.English;
        LabelTranslator locked = new GameObject("locked").AddComponent<LabelTranslator>();
        UILabel label = locked.GetComponent<UILabel>();
        locked.Text = "{Menu_Locked}";
        Assert.Equal("Locked", label.text);
        Assert.NotNull(label.bitmapFont);

        // Flipping the flag changes labels that are already shown straight away, without a frame
        // step.
        Translator.EnabledIDs = true;
        Assert.Equal("{Menu_Locked}", label.text);
        // A label that comes alive while IDs are shown shows its ID at once.
        GameObject later = new GameObject("later");
        later.SetActive(false);
        // The field is set by reflection while the object is off, so the label has no text until
        // it wakes.
        Set(later.AddComponent<LabelTranslator>(), "text", "{And}");
        later.SetActive(true);
        Assert.Equal("{And}", later.GetComponent<UILabel>().text);

        // IDs hidden again: shown labels and one that was off meanwhile show the texts.
        later.SetActive(false);
        Translator.EnabledIDs = false;
        Assert.Equal("Locked", label.text);
        later.SetActive(true);
        Assert.Equal("and", later.GetComponent<UILabel>().text);
    }

    [Fact]
    public void ToggleLanguageSwitchesTheLabelsAndKeepsTheChoiceInTheSystemSettings()
    {
        Translator.CurrentLanguage = LanguageName.English;
        LabelTranslator locked = new GameObject("locked").AddComponent<LabelTranslator>();
        locked.Text = "{Menu_Locked}";
        UILabel languageName = new GameObject("languageName").AddComponent<UILabel>();
        GameObject option = new GameObject("toggle");
        option.SetActive(false);
        ToggleLanguage toggle = option.AddComponent<ToggleLanguage>();
        Set(toggle, "languageLabel", languageName);
        option.SetActive(true);
        Assert.Equal("ENGLISH", languageName.text);

        // From English one cycle lands on French, as the asserts below show.
        toggle.CycleLanguage();

        Assert.Equal("FRANÇAIS (FRENCH)", languageName.text);
        Assert.Equal("Verrouillé", locked.GetComponent<UILabel>().text);
        // The system settings, read again as at the next start, give the new language.
        SetStatic(typeof(Translator), "currentLanguage", null);
        // The language was cleared just before, so only the saved settings file can supply French
        // here.
        new ReadSystemConfigCommand().Begin();
        Assert.Equal(LanguageName.French, Translator.CurrentLanguage);
    }

    // The loading screen's tip field shows a tip from the tips file in the chosen language, and
    // another one when it refreshes.
    [Fact]
    public void TheLoadingScreensTipFieldShowsATranslatedTipAndAnotherAtItsRefresh()
    {
        Translator.CurrentLanguage = LanguageName.French;
        TipField field = new GameObject("Tip").AddComponent<TipField>();
        // A single step lets the field choose its first tip.
        EngineLoop.Step(0.02f);
        string first = field.text;
        Assert.StartsWith("ASTUCE : ", first);
        Assert.DoesNotContain("{", first);
        Assert.True(first.Length > "ASTUCE : ".Length, first);

        // 280 steps of 0.02 s advance 5.6 s, long enough for the field to refresh.
        for (int i = 0; i < 280; i++)
        {
            EngineLoop.Step(0.02f);
        }
        Assert.StartsWith("ASTUCE : ", field.text);
        Assert.NotEqual(first, field.text);
    }

    [Fact]
    public void TextsMissingInTheLanguageFallBackToEnglishAndUnknownIdsStayAsWritten()
    {
        Translator.CurrentLanguage = LanguageName.German;

        // German has no configuration of its own, so the current configuration falls back to
        // English.
        Assert.Equal(LanguageName.English, Translator.CurrentLanguageConfig.Name);
        // {Space} becomes "Space" and {And} becomes "and", while the unknown ID keeps its braces.
        Assert.Equal("Space and {No_Such_Text}", Translator.Translate("{Space} {And} {No_Such_Text}"));
    }
}
