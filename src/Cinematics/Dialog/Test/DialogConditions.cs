/*
 * Provides boolean condition methods: two return constants, and Alternating flips stored state on
 * each call, returning true, false, true and so on.
 */
using UnityEngine;

namespace Cinematics.Dialog.Test
{
	class DialogConditions : MonoBehaviour
	{
        private bool prevAlternation = false;

        public bool True()
        {
            return true;
        }

        public bool False()
        {
            return false;
        }

        public bool Alternating()
        {
            prevAlternation = !prevAlternation;
            return prevAlternation;
        }
	}
}
