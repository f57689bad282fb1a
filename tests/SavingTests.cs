/*
 * Tests of progress saving. They cover unlock values written to disk by a FileSupervisor, read
 * back by the start-up jobs, recovered from a .bak backup, reset by cheats and the reset menu,
 * plus quests, the cheats menu and the character unlock cheat. NewRun clears the scene, the file
 * provider and the stored unlock values, and StartUp then runs the provider's commands and
 * RetrieveAchievementsCommand on a Worker. Together they let a test write, restart and check what
 * was read. CheatButtons puts a cheat on the Cheats resource prefab and sets up CheatInstantiate.
 * Hold then presses Q and E for a number of 0.3 s frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CheatSystem;
using Cheats;
using GameFlow.Quests;
using GameFlow.Unlocks;
using JobWorker;
using UnityEngine;
using VirtualFiles;
using Xunit;
using static Fields;

// Progress kept through the VirtualFiles classes, quests, and the cheats that change progress.
public class SavingTests : IDisposable
{
    readonly string dir;

    public SavingTests()
    {
        dir = Path.Combine(Path.GetTempPath(), "saving-tests-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dir;
        NewRun();
    }

    public void Dispose()
    {
        NewRun();
        // Also clears the input capture, the UI selection and the data path, so no input or UI
        // state from the cheat and menu tests reaches the next test.
        SetStatic(typeof(GameInput), "inputCapture", null);
        UICamera.selectedObject = null;
        Application.persistentDataPath = null;
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
    }

    string UnlocksPath
    {
        get { return dir + "/Unlocks/Unlocks.brw"; }
    }

    static int Value(string unlock)
    {
        return Unlock_System.GetUnlock(unlock).unlock_value;
    }

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(dt);
        }
    }

    // A new start of the game: an empty scene, no file provider yet, no progress read, nothing set for the run.
    static void NewRun()
    {
        EngineLoop.Reset();
        SetStatic(typeof(FileProvider), "instance", null);
        SetStatic(typeof(Unlock_System), "savedValues", null);
        SystemConfig.IgnoreAchievements = false;
        ((Dictionary<string, int>)typeof(Unlock_System).GetField("sessionValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    // The start-up jobs as Bootstrap queues them (the file provider's commands, then the achievements).
    static void StartUp()
    {
        var worker = new GameObject("boot").AddComponent<Worker>();
        var queue = new JobsQueue();
        foreach (var command in FileProvider.Instance.Initialize())
        {
            queue.Enqueue(command);
        }
        queue.Enqueue(new RetrieveAchievementsCommand());
        worker.AddJobsQueue(queue);
        // Up to 100 frames. If jobs are still pending after that, the assert fails.
        for (int i = 0; i < 100 && worker.HasJobsPending; i++)
        {
            Frames(1);
        }
        Assert.False(worker.HasJobsPending);
    }

    static FileSupervisor Supervisor()
    {
        var supervisor = new GameObject("files").AddComponent<FileSupervisor>();
        foreach (string icon in new[] { "errorIcon", "noticeIcon" })
        {
            var sprite = new GameObject(icon).AddComponent<UISprite>();
            sprite.gameObject.SetActive(false);
            Set(supervisor, icon, sprite);
        }
        // One frame lets the supervisor start before the test changes any unlock.
        Frames(1);
        return supervisor;
    }

    static string Log(Action action)
    {
        // Console output is captured so the tests can check the loader's messages. The finally
        // block restores it even if the action throws.
        TextWriter old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    // The cheats prefab carries the cheat; CheatInstantiate brings it in while the cheat buttons are held.
    static void CheatButtons<T>() where T : CheatBehaviour
    {
        // The cheat goes onto the loaded prefab itself, so it is present on whatever copy
        // CheatInstantiate brings in.
        Resources.Load<Cheater>("Cheats/Cheats").gameObject.AddComponent<T>();
        new GameObject("input").AddComponent<GameInput>();
        var cheats = new GameObject("cheats").AddComponent<CheatInstantiate>();
        // Hold presses Q and E for these two buttons.
        Set(cheats, "buttons", new[] { InputButton.WeaponLeft, InputButton.WeaponRight });
    }

    static void Hold(float seconds)
    {
        Input.SetKey(KeyCode.Q, true);
        Input.SetKey(KeyCode.E, true);
        // Frames of 0.3 s: 6 s is 20 frames and 12 s is 40. The cast truncates, so the hold is a
        // whole number of frames, followed by one frame with the keys up.
        Frames((int)(seconds / 0.3f), 0.3f);
        Input.SetKey(KeyCode.Q, false);
        Input.SetKey(KeyCode.E, false);
        Frames(1);
    }

    static T HoldCheatButtons<T>() where T : CheatBehaviour
    {
        CheatButtons<T>();
        Hold(12f);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    [Fact]
    public void AnUnlockIsWrittenByTheSupervisorAndReadBackAtTheNextStart()
    {
        Supervisor();
        Unlock_System.SetUnlock("JUMPS", 3, true);

        // Twenty one-second frames aren't enough for the supervisor to write the file. After
        // fifteen more, it holds the line JUMPS:3.
        Frames(20, 1f);
        Assert.False(File.Exists(UnlocksPath));
        Frames(15, 1f);
        Assert.Contains("JUMPS:3", File.ReadAllText(UnlocksPath));

        NewRun();
        StartUp();
        Assert.Equal(3, Value("JUMPS"));
    }

    [Fact]
    public void AFailedWriteShowsTheErrorIconAndIsRetriedUntilItSucceeds()
    {
        var supervisor = Supervisor();
        var error = Get<UISprite>(supervisor, "errorIcon");
        var notice = Get<UISprite>(supervisor, "noticeIcon");
        Unlock_System.SetUnlock("JUMPS", 3, true);
        // A directory standing at the file's path makes every write fail until it is removed.
        Directory.CreateDirectory(UnlocksPath);

        Frames(35, 1f);
        Assert.True(error.gameObject.activeSelf);
        Assert.False(notice.gameObject.activeSelf);

        Directory.Delete(UnlocksPath);
        // Retries are waited for in 0.25 s frames, up to 200 of them.
        for (int i = 0; i < 200 && !File.Exists(UnlocksPath); i++)
        {
            Frames(1, 0.25f);
        }
        Assert.Contains("JUMPS:3", File.ReadAllText(UnlocksPath));
        // Once the write succeeds, the error icon gives way to the notice icon, which is gone
        // again after one more second.
        Frames(1, 0.1f);
        Assert.False(error.gameObject.activeSelf);
        Assert.True(notice.gameObject.activeSelf);
        Frames(1, 1f);
        Assert.False(notice.gameObject.activeSelf);
    }

    [Fact]
    public void ADamagedSaveIsReadFromItsBackup()
    {
        var supervisor = Supervisor();
        Unlock_System.SetUnlock("JUMPS", 3, true);
        supervisor.Flush();
        Unlock_System.SetUnlock("JUMPS", 4, true);
        // After the second flush, the backup holds the first save's value, 3.
        supervisor.Flush();
        // A non-numeric value damages the main file, so the loader falls back to the backup.
        File.WriteAllText(UnlocksPath, "JUMPS:lots\n");

        NewRun();
        string log = Log(StartUp);

        Assert.Contains("Error loading unlocks. Loading backup.", log);
        Assert.Equal(3, Value("JUMPS"));
    }

    [Fact]
    public void AMissingOrDamagedSaveWithoutBackupGivesTheStartValues()
    {
        string log = Log(StartUp);
        Assert.Contains("No file Unlock at path", log);
        // 6 is MIN_HEARTS's start value when there is no save.
        Assert.Equal(6, Value("MIN_HEARTS"));

        Directory.CreateDirectory(dir + "/Unlocks");
        // One garbage line damages the whole file, even though MIN_HEARTS:2 is readable. With no
        // backup, the start value 6 is used instead of 2.
        File.WriteAllText(UnlocksPath, "MIN_HEARTS:2\ngarbage\n");
        NewRun();
        log = Log(StartUp);
        Assert.Contains("Error loading unlocks. No backup present. Loading default values.", log);
        Assert.Equal(6, Value("MIN_HEARTS"));
    }

    [Fact]
    public void HoldingTheCheatButtonsWithoutABreakForTheWaitTimeBringsInTheCheatsOnce()
    {
        CheatButtons<ResetProgress>();
        // Two 6 s holds with a release in between don't add up to the wait time.
        Hold(6f);
        Hold(6f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Cheater>());

        Hold(12f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResetProgress>());
        // A second full hold doesn't bring in a second Cheater.
        Hold(12f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Cheater>());
    }

    [Fact]
    public void ResetProgressCheatGoesBackToTheStartValuesAndDeletesTheSave()
    {
        var supervisor = Supervisor();
        Unlock_System.SetUnlock("JUMPS", 3, true);
        supervisor.Flush();
        Unlock_System.SetUnlock("JUMPS", 4, true);
        supervisor.Flush();
        Assert.True(File.Exists(UnlocksPath + ".bak"));

        HoldCheatButtons<ResetProgress>().Execute();

        Assert.Equal(0, Value("JUMPS"));
        Assert.False(File.Exists(UnlocksPath));
        Assert.False(File.Exists(UnlocksPath + ".bak"));

        Unlock_System.SetUnlock("ROOMS_VISITED", 1, true);
        // Thirty-five one-second frames, as in the write test, let the supervisor save
        // ROOMS_VISITED after the reset. The restart then shows that JUMPS stays 0.
        Frames(35, 1f);
        NewRun();
        StartUp();
        Assert.Equal(0, Value("JUMPS"));
        Assert.Equal(1, Value("ROOMS_VISITED"));
    }

    [Fact]
    public void TheProgressResetMenuResetsOnItsLastConfirmationAndKeepsAchievementsOut()
    {
        var supervisor = Supervisor();
        Unlock_System.SetUnlock("JUMPS", 3, true);
        var menu = new GameObject("reset");
        menu.SetActive(false);
        menu.AddComponent<Menu>();
        var confirmation = menu.AddComponent<ProgressResetConfirmation>();
        Set(confirmation, "textLabel", new GameObject("text").AddComponent<LabelTranslator>());
        Set(confirmation, "rejectLabel", new GameObject("no").AddComponent<UIWidget>());
        // Two confirmation texts: the first Countdown leaves JUMPS at 3, and the second resets it
        // and hides the menu.
        Set(confirmation, "confirmationTexts", new[] { "Sure?", "Really?" });
        menu.SetActive(true);
        menu.GetComponent<Menu>().Show();

        confirmation.Countdown();
        Assert.Equal(3, Value("JUMPS"));
        confirmation.Countdown();
        Assert.Equal(0, Value("JUMPS"));
        Assert.False(menu.activeSelf);

        supervisor.Flush();
        NewRun();
        StartUp();
        // IgnoreAchievements is still set after the restart, so the reset keeps achievements out
        // in later runs too.
        Assert.True(SystemConfig.IgnoreAchievements);
        Assert.Equal(0, Value("JUMPS"));
    }

    [Fact]
    public void AQuestIsDoneOnceItsUnlockReachesItsValue()
    {
        StartUp();
        Assert.False(QuestSystem.IsQuestComplete("Unscathed"));
        Assert.Contains("Unscathed", QuestSystem.GetIncompleteQuestsNames());

        // Setting LEVEL_UNSCATHED to 1 completes the quest at once, with no frame in between.
        Unlock_System.SetUnlock("LEVEL_UNSCATHED", 1, true);

        Assert.True(QuestSystem.IsQuestComplete("Unscathed"));
        Assert.DoesNotContain("Unscathed", QuestSystem.GetIncompleteQuestsNames());
    }

    // The cheats menu lists its groups ("Unlocks", then "Navigation"); in a group, a click on a
    // persistent cheat switches it on, the next one off, and the back button returns to the groups.
    [Fact]
    public void TheCheatsMenuOpensAGroupWhoseCheatAClickSwitchesOnAndOff()
    {
        // A second cheat on the prefab gives the menu a second group.
        Resources.Load<Cheater>("Cheats/Cheats").gameObject.AddComponent<UnlockCharacters>();
        var cheat = HoldCheatButtons<MinimapShowSecrets>();

        // The first click at 175 opens the group holding MinimapShowSecrets, so the cheat is still
        // off after it.
        Click(175f);
        Assert.False(cheat.IsActive);
        Click(175f);
        Assert.True(cheat.IsActive);
        Assert.True(MinimapSinks.ShowSecretsSink.LastValue);
        Click(175f);
        Assert.False(cheat.IsActive);
        Assert.False(MinimapSinks.ShowSecretsSink.LastValue);

        // Two clicks at 125: the back button, then the other group. A click at 175 in that group
        // runs UnlockCharacters.
        Click(125f);
        Click(125f);
        Assert.Equal(0, Value("ALL_CHARACTERS_UNLOCKED"));
        Click(175f);
        Assert.Equal(1, Value("ALL_CHARACTERS_UNLOCKED"));
    }

    // A left click at the menu's buttons' left edge, at the given height from the top of the screen.
    static void Click(float y)
    {
        // x 60 is the buttons' left edge. mousePosition is measured from the bottom of the screen,
        // so the height from the top is turned into Screen.height - y.
        Input.mousePosition = new Vector3(60f, Screen.height - y, 0f);
        Input.SetKey(KeyCode.Mouse0, true);
        Frames(1);
        Input.SetKey(KeyCode.Mouse0, false);
        Frames(1);
    }

    [Fact]
    public void UnlockCharactersShowsTheCharactersAsUnlockedForThisRunOnly()
    {
        var supervisor = Supervisor();
        var locked = new Texture2D { name = "locked" };
        // The holders only answer what is locked here; their views stay off.
        var enemies = new GameObject("enemies");
        enemies.SetActive(false);
        var enemy = new GameObject("enemy").AddComponent<EnemyButton>();
        enemy.holder = enemies.AddComponent<EnemyHolder>();
        enemy.enemy = new EnemyHolder.SelectableEnemy { unlocks = new[] { "ALL_CHARACTERS_UNLOCKED" } };
        enemy.sprite = new GameObject("enemySprite").AddComponent<UISprite>();
        enemy.lockedTexture = locked;
        enemy.unlockedTexture = new Texture2D { name = "enemyIcon" };

        var grid = new GameObject("grid").AddComponent<CharacterSelectGrid>();
        var hero = Resources.Load<CollectiblePart>("Characters/Hero");
        hero.indicatorTexture = new Texture2D { name = "heroIcon" };
        grid.characters = new[] { new MenuCharacterHolder.SelectableCharacter { characterPart = hero, unlock = "ALL_CHARACTERS_UNLOCKED" } };
        grid.columns = 1;
        grid.lockedTexture = locked;
        grid.descriptor = new GameObject("descriptor").AddComponent<UILabel>();
        grid.panelUI = new GameObject("panel").AddComponent<UIWidget>();
        grid.panel = grid.panelUI.transform;
        grid.panelUI.gameObject.SetActive(false);
        grid.characterButton = new GameObject("template").AddComponent<UIButton>().gameObject;

        // Before the cheat, both the enemy button and the grid cell show the locked texture's
        // name.
        enemy.SetSprite(false);
        grid.Populate();
        Assert.Equal("locked", enemy.sprite.spriteName);
        Assert.Equal("locked", grid.grid[0, 0].GetComponent<UISprite>().spriteName);

        // After the cheat, the same calls show each character's own icon.
        HoldCheatButtons<UnlockCharacters>().Execute();
        enemy.SetSprite(false);
        grid.Populate();
        Assert.Equal("enemyIcon", enemy.sprite.spriteName);
        Assert.Equal("heroIcon", grid.grid[0, 0].GetComponent<UISprite>().spriteName);

        // After a flush and a restart, ALL_CHARACTERS_UNLOCKED reads 0, so the cheat's value
        // wasn't saved.
        supervisor.Flush();
        NewRun();
        StartUp();
        Assert.Equal(0, Value("ALL_CHARACTERS_UNLOCKED"));
    }
}
