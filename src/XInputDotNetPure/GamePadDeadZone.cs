namespace XInputDotNetPure
{
    /// <summary>
    /// Dead zone policies.
    /// </summary>
    public enum GamePadDeadZone
    {
        /// <summary>
        /// Use a circular dead zone.
        /// </summary>
        Circular,
        /// <summary>
        /// Use independent dead zones for each axis.
        /// </summary>
        IndependentAxes,
        /// <summary>
        /// Process all input signals.
        /// </summary>
        None
    }
}
