namespace XInputDotNetPure
{
    /// <summary>
    /// Player identifier.
    /// </summary>
    public enum PlayerIndex
    {
        /// <summary>
        /// Values start at zero, so a player index converts directly to a zero-based slot.
        /// </summary>
        One     = 0,
        Two     = 1,
        Three   = 2,
        Four    = 3
    }
}
