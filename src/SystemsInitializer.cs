/*
 * Loads saved unlock progression once, when this component starts.
 */
using UnityEngine;
using GameFlow.Unlocks;
	
public class SystemsInitializer : MonoBehaviour
{
	private void Start()
	{
		Unlock_System.ReadProgression();
	}
}
