/*
 * Runs one app-level action picked in the inspector: quit, load a level, stop the music, or set
 * the next level from the parameter string. Quit and StopMusic both clear the music through
 * MainAudioController first.
 */
using System;
using UnityEngine;

public class ApplicationCommand : MonoBehaviour
{
    public Command command;
    public string parameter = string.Empty;

    public enum Command
    {
        Quit,
        LoadLevel,
        StopMusic,
        ConfigureLevel,
    }

    public void Execute()
    {
        switch (command)
        {
            case Command.Quit:
                MainAudioController.ChangeMusic(null);
                Application.Quit();
                break;
            case Command.LoadLevel:
                // Uses the first LevelLoader found in the scene.
                FindObjectOfType<LevelLoader>().LoadLevel();
                break;
            case Command.StopMusic:
                MainAudioController.ChangeMusic(null);
                break;
            case Command.ConfigureLevel:
                // Enum.Parse throws if parameter matches no Level name. The match ignores case.
                LevelLoader.Level level = (LevelLoader.Level)Enum.Parse(typeof(LevelLoader.Level), this.parameter, true);
                FindObjectOfType<LevelLoader>().SetNextLevel(level);
                break;
            default:
                throw new InvalidOperationException(string.Concat("Unknown command '", command, "'"));
        }
    }
}
