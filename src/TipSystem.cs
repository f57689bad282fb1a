using System;
using VirtualFiles;

/// <summary>
/// Hands out the game's tips, one per line of the tips data file, picked at random and never the
/// same one twice in a row. Without a tips file there is no tip (an empty string).
/// </summary>
public static class TipSystem
{
    private static string[] tips;

    private static int lastTip = -1;

    public static string GetTip()
    {
        if (tips == null)
        {
            IReadableFile file = FileProvider.Instance.GetDefaultFile(DataFile.Tips);
            tips = file.Exists
                ? file.Contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                : new string[0];
        }

        if (tips.Length == 0)
        {
            return string.Empty;
        }

        int tip = UnityEngine.Random.Range(0, tips.Length);
        if (tip == lastTip)
        {
            tip = (tip + 1) % tips.Length;
        }
        lastTip = tip;
        return tips[tip].Trim();
    }
}
