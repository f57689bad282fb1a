// Stand-in for the Unity engine (UnityEngine): Application (levels with no scenes, paths, quitting) and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>
        /// Progress jumps straight from 0 to 1, unlike Unity, which reports values in between while
        /// a level loads.
        /// </summary>
        public float progress
        {
            get { return done ? 1f : 0f; }
        }
    }

    public static class Application
    {
        static string persistentPath;
        static bool quitting;
        static int level;
        static string levelName = "";
        static readonly List<KeyValuePair<int, string>> pendingLevels = new List<KeyValuePair<int, string>>();
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();

        /// <summary>Where the game keeps its files; a folder under the temp dir unless the start program or a test sets it.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "engine-stand-in", "persistent");
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        /// <summary>
        /// This is the program's base directory, whereas Unity gives the game's data folder (the
        /// Assets folder in the editor).
        /// </summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        // There are no scenes.
        public static int levelCount
        {
            get { return 0; }
        }

        public static int loadedLevel
        {
            get { return level; }
        }

        public static string loadedLevelName
        {
            get { return levelName; }
        }

        public static void LoadLevel(int index)
        {
            LoadLevelAsync(index);
        }

        public static void LoadLevel(string name)
        {
            LoadLevelAsync(name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return QueueLoad(index, "");
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return QueueLoad(-1, levelName);
        }

        // The load happens at the end of the current frame.
        static AsyncOperation QueueLoad(int index, string name)
        {
            AsyncOperation op = new AsyncOperation();
            pendingLevels.Add(new KeyValuePair<int, string>(index, name));
            pendingOps.Add(op);
            return op;
        }

        internal static void FinishLoads()
        {
            while (pendingLevels.Count > 0)
            {
                KeyValuePair<int, string> next = pendingLevels[0];
                AsyncOperation op = pendingOps[0];
                pendingLevels.RemoveAt(0);
                pendingOps.RemoveAt(0);
                EngineLoop.ClearScene();
                level = next.Key;
                levelName = next.Value;
                Time.LevelLoaded();
                op.done = true;
                EngineLoop.SendToAll("OnLevelWasLoaded", level);
            }
        }

        internal static void Reset()
        {
            level = 0;
            levelName = "";
            quitting = false;
            pendingLevels.Clear();
            pendingOps.Clear();
        }

        // Sends OnApplicationFocus(false) and OnApplicationQuit; the frames go on for whoever steps them.
        public static void Quit()
        {
            if (quitting)
            {
                return;
            }
            quitting = true;
            EngineLoop.SendToAll("OnApplicationFocus", false);
            EngineLoop.SendToAll("OnApplicationQuit", null);
        }

        /// <summary>
        /// The URL is ignored, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
        }

        /// <summary>
        /// This does nothing: no file is written, whereas Unity saves a PNG screenshot under the
        /// given name.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
