/*
 * A serializable dialog tree node that holds an optional bool condition, a SpeechSequence and
 * child nodes. The tree is turned into a runnable graph elsewhere in the dialog code. Children is
 * never resized in place: adding and removing build a new array and swap it in through the private
 * setter.
 */
namespace Cinematics.Dialog
{

    using System;

    using UnityEngine;

    [Serializable]
    public class DialogNode
    {

        [Serializable]
        public class BoolEventFunc : QuavoVio.EventFunc<bool> {}

        [SerializeField]
        BoolEventFunc   condition;
        public BoolEventFunc Condition
        {
            get
            {
                return condition;
            }
        }

        [SerializeField]
        SpeechSequence    speeches;
        public SpeechSequence Speeches
        {
            get
            {
                return speeches;
            }
            set
            {
                speeches = value;
            }
        }
        
        [SerializeField]
        DialogNode[]    children = new DialogNode[0];
        public DialogNode[] Children
        {
            get
            {
                return children;
            }
            private set
            {
                children = value;
            }
        }

        public void AddChild()
        {
            // For example, with 2 children a 3-slot array is made, the old two are copied to slots
            // 0 and 1, and a fresh node goes in slot 2.
            var newChildren = new DialogNode[Children.Length+1];
            Children.CopyTo( newChildren, 0 );
            newChildren[ newChildren.Length - 1 ] = new DialogNode();
            Children = newChildren;           
        }

        public void RemoveChild( int idx )
        {

            // With no children, any index of 0 or more throws here.
            if ( idx >= Children.Length )
                throw new ArgumentOutOfRangeException( "idx", "Out of children range. Received " + idx + ", but length is " + Children.Length );

            var newChildren = new DialogNode[Children.Length-1];
            
            for ( int i = 0; i < idx; ++i )
                newChildren[i] = Children[i];

            // Removing index 1 from [A,B,C] copies A in the first loop, then puts Children[2],
            // which is C, into slot 1, giving [A,C].
            for ( int i = idx; i < newChildren.Length; ++i )
                newChildren[i] = Children[ i + 1 ];

            Children = newChildren;

        }

    }

}
