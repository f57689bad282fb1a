namespace XInputDotNetPure
{
    /// <summary>
    /// State of a controller button.
    /// </summary>
    public enum ButtonState
    {
        /// <summary>
        /// Button is pressed.
        /// </summary>
        Pressed,
        /// <summary>
        /// Button is released.
        /// </summary>
        Released
    }
}
