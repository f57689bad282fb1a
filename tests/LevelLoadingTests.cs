using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Camera_GUI.GUI.HUD;
using Cinematics.Events;
using Cutscene;
using GameFlow.Alpha;
using UnityEngine;
using Xunit;
using static Fields;

// Level loading and transitions: LevelLoader, the loading screen that resumes the load, DelayedSceneChange.
public class LevelLoadingTests
{
    public LevelLoadingTests()
    {
        EngineLoop.Reset();
        LevelLoader.lastLevelLoaded = LevelLoader.Level.MainMenu;
        LevelLoader.startingDangerLevel = 0;
        SetStatic(typeof(LevelLoader), "isLoadingSceneBeingPrepared", false);
        SetStatic(typeof(LevelLoader), "isLoadInProgress", false);
        Level_Controller.roomList = new List<Room_Controller>();
        Level_Controller.player = null;
        // A hurt player: the unscathed unlock (and its save) stays out of these tests.
        Level_Controller.playerDamaged = true;
        MainAudioController.goingToCombat = false;
        CutsceneSelector.sequenceToPlay = CutsceneSelector.SequenceToPlay.NONE;
        HUDFade._instance = null;
        TimeWrapper.ResetTime();
    }

    // The scene's loader with its level table (each level's scene named after it), bar the levels left out.
    static LevelLoader Loader(params LevelLoader.Level[] missing)
    {
        LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        LevelLoader.Level[] levels = ((LevelLoader.Level[])Enum.GetValues(typeof(LevelLoader.Level))).Except(missing).ToArray();
        Set(loader, "levels", Array.ConvertAll(levels, l => new LevelLoader.SceneSelector(l, l.ToString())));
        Set(loader, "loadingTransitions", Array.CreateInstance(typeof(LevelLoader).GetNestedType("SceneBind", BindingFlags.NonPublic), 0));
        return loader;
    }

    // Opens a scene as the engine would and steps the frame in which its loader starts.
    static LevelLoader OpenScene(LevelLoader.Level level)
    {
        Application.LoadLevel(level.ToString());
        EngineLoop.Step(0f);
        LevelLoader loader = Loader();
        EngineLoop.Step(0.02f);
        return loader;
    }

    [Fact]
    public void ALevelAskedForFromAPlayableLevelGoesThroughTheLoadingScreenWhichResumesTheLoad()
    {
        LevelLoader loader = OpenScene(LevelLoader.Level.Tutorial);
        Assert.Equal(LevelLoader.Level.Tutorial, LevelLoader.lastLevelLoaded);

        loader.LoadLevel(LevelLoader.Level.Factory);
        EngineLoop.Step(0.02f);

        // The loader outlives the change to the loading screen and waits there.
        Assert.Equal("LoadingScreen", Application.loadedLevelName);
        Assert.True(loader != null && LevelLoader.IsLoadInProgress);
        Assert.Equal(LevelLoader.Level.Tutorial, LevelLoader.lastLevelLoaded);

        // The loading screen's objects: its cutscene selector plays the sequence that resumes the load.
        CutsceneSelector selector = new GameObject("CutsceneSelector").AddComponent<CutsceneSelector>();
        selector.SequenceNoInterstitial = new GameObject("resume").AddComponent<EventResumeLoading>();
        new GameObject("LoadingScene").AddComponent<LoadingScene>().selector = selector;
        for (int i = 0; i < 10 && Application.loadedLevelName == "LoadingScreen"; i++)
        {
            EngineLoop.Step(0.02f);
        }

        Assert.Equal("Factory", Application.loadedLevelName);
        Assert.True(loader == null);
        Assert.Equal(LevelLoader.Level.Factory, LevelLoader.lastLevelLoaded);
        Assert.True(LevelLoader.IsLoadInProgress);
        // The engine sends OnLevelWasLoaded to the new scene's objects (which the stand-in has not got):
        // the destination's loader ends the load.
        Loader().gameObject.SendMessage("OnLevelWasLoaded", Application.loadedLevel);
        Assert.False(LevelLoader.IsLoadInProgress);
    }

    [Fact]
    public void TheDemosCountDownFadesOutSlowingTimeThenLoadsItsLevel()
    {
        OpenScene(LevelLoader.Level.Factory);
        HUDFade fade = new GameObject("fade").AddComponent<HUDFade>();
        fade.widgets = new UIWidget[] { new GameObject("fade sprite").AddComponent<UISprite>() };
        HUDFade._instance = fade;
        DemoCountDownEvent countDown = new GameObject("countdown").AddComponent<DemoCountDownEvent>();
        Set(countDown.GetComponent<DelayedSceneChange>(), "nextLevel", LevelLoader.Level.DemoEnding);

        countDown.Run();
        for (int i = 0; i < 39; i++)
        {
            EngineLoop.Step(1f);
        }
        Assert.False(fade.isFading);

        EngineLoop.Step(1f);
        EngineLoop.Step(1f);
        Assert.True(fade.isFading);
        Assert.InRange(Time.timeScale, 0.25f, 0.99f);
        Assert.Equal("Factory", Application.loadedLevelName);

        EngineLoop.Step(1f);
        EngineLoop.Step(1f);
        Assert.Equal("DemoEnding", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheDemoSendsALaterStageToItsEndingStraightFromTheMenu()
    {
        LevelLoader loader = OpenScene(LevelLoader.Level.MainMenu);

        loader.LoadLevel(LevelLoader.Level.City);
        EngineLoop.Step(0.02f);

        Assert.Equal(LevelLoader.Level.DemoEnding, LevelLoader.lastLevelLoaded);
        Assert.Equal("DemoEnding", Application.loadedLevelName);
    }

    [Fact]
    public void ALevelMissingFromTheTableStopsTheLoadWhereItIs()
    {
        Application.LoadLevel("LoadingScreen");
        EngineLoop.Step(0f);
        LevelLoader loader = Loader(LevelLoader.Level.Tutorial);
        loader.SetNextLevel(LevelLoader.Level.Tutorial);

        Assert.Throws<ArgumentException>(() => loader.ResumeLoad());
        EngineLoop.Step(0.02f);

        Assert.Equal("LoadingScreen", Application.loadedLevelName);
        Assert.True(loader != null);
    }
}
