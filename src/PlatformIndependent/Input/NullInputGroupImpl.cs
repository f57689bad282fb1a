namespace PlatformIndependent.Input
{
    /// <summary>
    /// The group of a button that nothing is bound to: never pressed, always 0. It still has one
    /// name, "-" (the mark of an empty binding), so texts that show a button's first name can show
    /// an unbound one.
    /// </summary>
    public class NullInputGroupImpl : InputGroup
    {
        public override string[] Names
        {
            get { return new string[] { "-" }; }
        }

        public override bool State
        {
            get { return false; }
        }

        public override bool LastState
        {
            get { return false; }
        }

        public override float Value
        {
            get { return 0f; }
        }

        public override float LastValue
        {
            get { return 0f; }
        }

        public override bool HasChanged
        {
            get { return false; }
        }

        public override bool IsPressed
        {
            get { return false; }
        }

        public override bool WasPressed
        {
            get { return false; }
        }

        public override bool WasReleased
        {
            get { return false; }
        }

        public override void Update()
        {
        }
    }
}
