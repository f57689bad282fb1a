/*
 * Anything that can be skipped through a single Skip call.
 */
namespace Sequences
{
    public interface ISkippable
    {
        void Skip();
    }
}
