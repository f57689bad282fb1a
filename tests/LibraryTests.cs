/*
 * Tests of the shared libraries as the game uses them: LevelLoader's transition event, a JobWorker
 * Worker running FileProvider's start-up commands, ObjectPool reuse and FlagsHelper. The
 * constructor resets the EngineLoop scene, points persistentDataPath at a per-instance temp folder
 * and clears FileProvider's private static instance. Dispose deletes that folder.
 */
using System;
using System.IO;
using System.Reflection;
using JobWorker;
using Pool;
using SimpleRx;
using UnityEngine;
using VirtualFiles;
using Xunit;
using static Fields;

// The makers' shared libraries as the game's own code joins them.
public class LibraryTests : IDisposable
{
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "library-tests-" + Guid.NewGuid());

    public LibraryTests()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = saveFolder;
        // Clearing the cached instance keeps a later FileProvider.Instance from reusing a provider
        // set up for another folder.
        typeof(FileProvider).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }

    [Fact]
    public void LevelLoaderHandsTheTransitionToItsSubscriber()
    {
        var loader = new GameObject("loader").AddComponent<LevelLoader>();
        Set(loader, "levels", new[]
        {
            new LevelLoader.SceneSelector(LevelLoader.Level.MainMenu, "MainMenu"),
            new LevelLoader.SceneSelector(LevelLoader.Level.Credits, "Credits"),
        });
        // SceneBind is a non-public nested type, so an empty array of it has to be made by
        // reflection.
        var bindType = typeof(LevelLoader).GetNestedType("SceneBind", BindingFlags.NonPublic);
        Set(loader, "loadingTransitions", Array.CreateInstance(bindType, 0));
        LevelLoader.lastLevelLoaded = LevelLoader.Level.MainMenu;
        LevelLoader.LevelTransition seen = null;

        // The subscription is disposed right after LoadLevel returns, so the transition must be
        // published during that call for seen to be set.
        using (LevelLoader.OnLevelTransition.Subscribe(t => seen = t))
        {
            loader.LoadLevel(LevelLoader.Level.Credits);
        }

        Assert.Equal(LevelLoader.Level.MainMenu, seen.From);
        Assert.Equal(LevelLoader.Level.Credits, seen.To);
    }

    [Fact]
    public void WorkerRunsTheFileJobsToTheEnd()
    {
        var queue = new JobsQueue();
        var commands = FileProvider.Instance.Initialize();
        foreach (var command in commands)
        {
            queue.Enqueue(command);
        }
        var worker = new GameObject("worker").AddComponent<Worker>();
        worker.AddJobsQueue(queue);

        // Capped at 30 steps, so a job that never finishes fails the asserts instead of looping
        // forever.
        for (int i = 0; i < 30 && worker.HasJobsPending; i++)
        {
            EngineLoop.Step(0.02f);
        }

        Assert.False(worker.HasJobsPending);
        Assert.Equal(0, worker.PendingJobs);
        Assert.All(commands, c => Assert.Equal(Status.Success, c.Status));
    }

    [Fact]
    public void PoolLendsAReturnedObjectAgain()
    {
        var prefab = new GameObject("bullet");
        prefab.SetActive(false);
        var pool = new GameObject("pool").AddComponent<ObjectPool>();
        Set(pool, "prefabs", new[] { prefab.AddComponent<PooledObject>() });
        Set(pool, "poolSize", 1);
        pool.Initialize();

        var first = pool.Provide();
        PooledObject last = first;
        // Provide is called until it returns null, so the pool is empty and the next Provide can
        // only hand back the object returned to it.
        while (last != null)
        {
            last = pool.Provide();
        }
        // Disposing the pooled object gives it back to the pool.
        first.Dispose();

        Assert.Same(first, pool.Provide());
    }

    [Fact]
    public void FlagsHelperTestsAStateAgainstTheTypesItCancelsFrom()
    {
        var state = new GameObject("combo").AddComponent<CharacterState>();
        state.stateTypesCancelsFrom = CharacterState.StateType.WALK | CharacterState.StateType.JUMP;

        // WALK | JUMP includes JUMP but not RUN.
        Assert.True(FlagsHelper.IsSet(state.stateTypesCancelsFrom, CharacterState.StateType.JUMP));
        Assert.False(FlagsHelper.IsSet(state.stateTypesCancelsFrom, CharacterState.StateType.RUN));
    }
}
