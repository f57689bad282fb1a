using System;
using System.Collections.Generic;
using GameFlow.Unlocks;
using UnityEngine;
using VirtualFiles;

/// <summary>
/// Settings of the system file, "key:value" a line (read at start-up by
/// Multiplatform.ReadSystemConfigCommand), and the changes the game keeps in that file.
/// </summary>
public static class SystemConfig
{
    /// <summary>
    /// From "ignoreSystemUnlocks": achievements the platform reports are not brought into the
    /// progress.
    /// </summary>
    public static bool IgnoreAchievements { get; set; }

    /// <summary>
    /// From "useLegacyThirdLevel": the third level starts from its alternate first room.
    /// </summary>
    public static bool LegacyThirdLevel { get; set; }

    /// <summary>
    /// Clears the progress. The platform keeps its achievements, so from then on they are
    /// ignored, or the next start would bring the progress back from them.
    /// </summary>
    public static void ResetProgress()
    {
        Unlock_System.ResetProgression();
        IgnoreAchievements = true;
        Store("ignoreSystemUnlocks", "true");
        Debug.Log("Progress reset");
    }

    /// <summary>
    /// Sets one key in the player's system file, starting from the default file when the player
    /// has none; the other lines are kept.
    /// </summary>
    internal static void Store(string key, string value)
    {
        IWritableFile file = FileProvider.Instance.GetCustomFile(DataFile.System);
        string contents = file.Exists ? file.Contents : FileProvider.Instance.GetDefaultFile(DataFile.System).Contents;
        List<string> lines = new List<string>(contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        int index = lines.FindIndex(line => line.StartsWith(key + ":"));
        if (index < 0)
        {
            lines.Add(key + ":" + value);
        }
        else
        {
            lines[index] = key + ":" + value;
        }
        file.ModifyContents(string.Join("\n", lines.ToArray()) + "\n");
    }
}
