using System;

/// <summary>
/// Bit tests on [Flags] enum values such as CharacterState.StateType masks.
/// </summary>
public static class FlagsHelper
{
    /// <summary>
    /// True when the mask holds any bit of the flag, e.g. WALK | RUN holds RUN but not JUMP.
    /// </summary>
    public static bool IsSet<T>(T flags, T flag) where T : struct, Enum
    {
        long flagsValue = Convert.ToInt64(flags);
        long flagValue = Convert.ToInt64(flag);
        return (flagsValue & flagValue) != 0;
    }
}
