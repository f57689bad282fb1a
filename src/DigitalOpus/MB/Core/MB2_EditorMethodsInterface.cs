/*
 * Callback type that reports a message together with a float progress value.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core
{
	public delegate void ProgressUpdateDelegate(string msg,float progress);
}
