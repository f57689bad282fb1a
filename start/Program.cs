// The start program: it plays the engine's part for the game's first scene.
using System;
using System.Reflection;
using GameFlow.Bootstrap;
using SimpleRx;
using UnityEngine;

public static class Program
{
    // 35 ms frames. (Frames that end exactly on the 10 s minimum fill the bar on time alone a frame
    // early, and the game then skips its "Loading finished" line.)
    private const float FrameTime = 0.035f;
    private const int MaxFrames = 3000;

    public static int Main()
    {
        // The engine opens the first scene of the build and builds its objects.
        Application.LoadLevel("Bootstrap");
        EngineLoop.Step(0f);
        CreateBootstrap(CreateLevelLoader());

        LevelLoader.LevelTransition transition = null;
        LevelLoader.OnLevelTransition.Subscribe(t => transition = t);
        for (int frame = 0; transition == null && frame < MaxFrames; frame++)
        {
            EngineLoop.Step(FrameTime);
        }
        if (transition == null)
        {
            Console.WriteLine("The game asked for no level within " + (MaxFrames * FrameTime) + " s.");
            return 1;
        }

        // The asked-for scene loads at the end of the frame.
        EngineLoop.Step(FrameTime);
        Console.WriteLine("Level asked for: " + transition.To + " (from " + transition.From + "), through the scene '" + Application.loadedLevelName + "'");
        return 0;
    }

    // The scene's level loader: each level's scene is named after it, and the way from the
    // bootstrap to the game's first level goes through the loading screen.
    private static LevelLoader CreateLevelLoader()
    {
        LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        LevelLoader.Level[] levels = (LevelLoader.Level[])Enum.GetValues(typeof(LevelLoader.Level));
        Set(loader, "levels", Array.ConvertAll(levels, level => new LevelLoader.SceneSelector(level, level.ToString())));

        Type bindType = typeof(LevelLoader).GetNestedType("SceneBind", BindingFlags.NonPublic);
        Array transitions = Array.CreateInstance(bindType, 2);
        LevelLoader.Level[] firstLevels = { LevelLoader.Level.Wrapper, LevelLoader.Level.DemoWrapper };
        for (int i = 0; i < firstLevels.Length; i++)
        {
            object bind = Activator.CreateInstance(bindType, true);
            Set(bind, "fromLevel", LevelLoader.Level.Bootstrap);
            Set(bind, "toLevel", firstLevels[i]);
            transitions.SetValue(bind, i);
        }
        Set(loader, "loadingTransitions", transitions);
        return loader;
    }

    // The bootstrap object with what its fields point to: the level loader, the logo textures,
    // the progress bar, the auto-save notice, the curves and timings. (Its video fields are not
    // read on PC.)
    private static void CreateBootstrap(LevelLoader levelLoader)
    {
        Bootstrap bootstrap = new GameObject("Bootstrap").AddComponent<Bootstrap>();
        Set(bootstrap, "levelLoader", levelLoader);
        Set(bootstrap, "nextLevel", LevelLoader.Level.Wrapper);
        Set(bootstrap, "nextLevelDemo", LevelLoader.Level.DemoWrapper);

        Set(bootstrap, "progressSprite", new GameObject("Progress").AddComponent<UISprite>());
        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.green, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        Set(bootstrap, "progressGradient", gradient);

        foreach (string logo in new string[] { "badlandTexture", "logoTexture", "logoBGTexture", "blackBGTexture" })
        {
            Set(bootstrap, logo, new GameObject(logo).AddComponent<UITexture>());
        }
        // Two logos of 2 s each, fading in and out, on a black background that lifts at the end.
        Set(bootstrap, "logoTime", 2f);
        Set(bootstrap, "extraTime", 1f);
        AnimationCurve fadeInOut = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));
        Set(bootstrap, "badlandAlphaCurve", fadeInOut);
        Set(bootstrap, "logoAlphaTime", fadeInOut);
        Set(bootstrap, "logoBGAlphaTime", fadeInOut);
        Set(bootstrap, "blackAlphaTime", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0f)));

        GameObject autoSave = new GameObject("AutoSaveWarning");
        LabelTranslator translator = autoSave.AddComponent<LabelTranslator>();
        Set(translator, "label", autoSave.GetComponent<UILabel>());
        Set(bootstrap, "autoSaveTranslator", translator);
    }

    // A [SerializeField] field, set as the scene's data sets it.
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
