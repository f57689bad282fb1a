namespace Cinematics.Dialog
{
    /// <summary>
    /// One line of a dialog: who says it (name and portrait) and what. reset marks a break before
    /// it, where a new speaker is introduced; isTalking marks the end of a speaker's turn, after
    /// which the speech box closes.
    /// </summary>
    public struct Speech
    {
        public readonly string portraitName;
        public readonly string name;
        public readonly string text;
        public readonly bool isTalking;
        public readonly bool reset;

        public Speech(string portraitName, string name, string text, bool isTalking, bool reset)
        {
            this.portraitName = portraitName;
            this.name = name;
            this.text = text;
            this.isTalking = isTalking;
            this.reset = reset;
        }
    }
}
