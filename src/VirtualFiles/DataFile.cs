/*
 * Identifiers for data files, numbered from zero, that the file provider accepts.
 */
namespace VirtualFiles
{
    public enum DataFile
    {
        Audio,
        Video,
        Input,
        Keyboard,
        Gamepad,
        Unlock,
        Quests,
        Tips,
        Arbitrary, // For single usage files
        System
    }
}
