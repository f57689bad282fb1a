/*
 * Indexed list of speeches, with a count and a check for whether an index holds one.
 */
namespace Cinematics.Dialog
{
    public interface IDialog
    {
        int SpeechCount { get; }
        bool HasSpeechAt(int idx);
        Speech GetSpeech(int idx);
    }
}
