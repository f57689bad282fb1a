/*
 * Holds an indexed list of optional speeches, copied from the given list at construction so later
 * changes to the caller's list do not affect it; any slot may be empty.
 */
namespace Cinematics.Dialog
{

    using System.Collections.Generic;

    public class Dialog : IDialog
    {

        private List<Speech?> speeches;

        public Dialog( IList<Speech?> speeches )
        {
            this.speeches = new List<Speech?>( speeches );
        }

        public int SpeechCount
        { 
            get
            {
                return speeches.Count;
            }
        }

        public bool HasSpeechAt( int idx )
        {
            // An index at or beyond Count returns false instead of throwing; for example, with 3
            // speeches, index 5 returns false.
            return speeches.Count > idx && speeches[idx].HasValue;
        }

        public Speech GetSpeech( int idx )
        {
            // An index out of the list's range throws from the list, and an empty slot throws
            // InvalidOperationException.
            var speech = speeches[idx];

            if ( !speech.HasValue )
                throw new System.InvalidOperationException( "No speech available for index " + idx + "." );

            return speeches[idx].Value;
        }

    }
    
}
