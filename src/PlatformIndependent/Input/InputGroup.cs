namespace PlatformIndependent.Input
{
    /// <summary>
    /// Everything one device binds to one InputButton, read as a single control: pressed when any
    /// binding is, and as strong as the strongest one. Update must run once per frame before the
    /// state is read, so that this frame can be told from the last one.
    /// </summary>
    public abstract class InputGroup
    {
        /// <summary>
        /// The names of the bound controls, for showing to the player.
        /// </summary>
        public abstract string[] Names { get; }

        public abstract bool State { get; }

        public abstract bool LastState { get; }

        /// <summary>
        /// From 0 (released) to 1 (fully pressed or deflected).
        /// </summary>
        public abstract float Value { get; }

        public abstract float LastValue { get; }

        public abstract bool HasChanged { get; }

        public abstract bool IsPressed { get; }

        /// <summary>
        /// Pressed this frame and not in the last one.
        /// </summary>
        public abstract bool WasPressed { get; }

        /// <summary>
        /// Released this frame after being pressed in the last one.
        /// </summary>
        public abstract bool WasReleased { get; }

        public abstract void Update();
    }
}
