/*
 * Notification kinds; it holds only OnNext, matching the observer's single callback.
 */
namespace SimpleRx
{
    public enum NotificationKind
    {
        OnNext,
    }
}
