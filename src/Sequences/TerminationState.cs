/*
 * How a sequence ended: success, cancellation or failure.
 */
namespace Sequences
{
    public enum TerminationState
    {
        Success,
        Cancelled,
        Failure
    }
}
