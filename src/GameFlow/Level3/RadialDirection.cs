/*
 * Two rotation senses: clockwise and counterclockwise.
 */
namespace GameFlow.Level3
{
    public enum RadialDirection
    {
        Clock,
        CounterClock
    }
}
