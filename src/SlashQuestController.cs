using GameFlow.Unlocks;
using Sequences;

/// <summary>
/// Keeps the state of Slash's quests: the sequences that start and end the quest of the current
/// level (cleared with the level), and the unlocks that record each quest.
/// </summary>
public static class SlashQuestController
{
    public static IEvent Slash_StartSequence;
    public static IEvent Slash_EndSequence;

    /// <summary>
    /// Records quest number quest as done (SLASH_QUEST&lt;quest&gt;_DONE at 1) or not done (at 0);
    /// persistent keeps it in the saved progress.
    /// </summary>
    public static void SetUnlocks(int quest, bool done, bool persistent)
    {
        Unlock_System.SetUnlock("SLASH_QUEST" + quest + "_DONE", done ? 1 : 0, persistent);
    }
}
