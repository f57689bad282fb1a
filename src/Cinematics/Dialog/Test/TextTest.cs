/*
 * Keyboard harness for an ITextWriter: keys 1 to 5 write one of the sample texts, holding J speeds
 * writing up fourfold, and K jumps to the end.
 */
using UnityEngine;

namespace Cinematics.Dialog.Test
{
    public class TextTest : MonoBehaviour
    {

        public ITextWriterProxy textWriter;
        /// <summary>
        /// Resolves the writer through the proxy on every access.
        /// </summary>
        public ITextWriter TextWriter { get { return textWriter.Result; } }

        public float time = 5f;
        public float secondsPerWord = 1f;

        /// <summary>
        /// The fourth sample holds literal backslash characters, not line breaks.
        /// </summary>
        public string[] texts = new string[]
        {
            "Simple string to be displayed.",
            "String with line wrappings\nof one character",
            "String with line wrappings\r\nof two characters",
            "String with fake \\r\\n line wrappings",
            "Considerably longer line than usual,\n with end lines and\nall that Jazz..."
        };

        void Update()
        {
	        bool write = false;
	        int idx = 0;

	        if (Input.GetKeyDown(KeyCode.Alpha1))
	        {
	            write = true;
	            idx = 0;
	        }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                write = true;
                idx = 1;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                write = true;
                idx = 2;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                write = true;
                idx = 3;
            }
	        else if (Input.GetKeyDown(KeyCode.Alpha5))
	        {
		        write = true;
		        idx = 4;
	        }

            if (write)
			{
				TextWriter.Write(texts[idx]);
			}

	        if (Input.GetKeyDown(KeyCode.J))
	        {
		        // J multiplies speed by 4 on press and by 0.25 on release, so the two cancel out.
		        TextWriter.MultiplySpeed(4f);
	        }
	        else if (Input.GetKeyUp(KeyCode.J))
	        {
		        TextWriter.MultiplySpeed(0.25f);
	        }
	        else if (Input.GetKeyDown(KeyCode.K))
	        {
		        // Because of the else-if chain, K is ignored in a frame where J is pressed or
		        // released.
		        TextWriter.JumpToEnd();
	        }
        }

    }

}
