/*
 * Death cutscene event that runs even when skipped: it shakes the camera at the grid, plays the
 * explosion, hides the grid and swaps the full floor for the half floor.
 */
using UnityEngine;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Event: Boss 1_2 (Frank) Death Sequence")]
	public class Boss1_2_DeathSequence : EventBehaviour
	{
		public ParticleSystem explosion;
		public Renderer grid;
		public GameObject fullFloor;
		public GameObject halfFloor;
		
		public override bool RunIfSkipping { get { return true; } }
		public override void Run()
		{
			Level_Controller.ShakeCam(0.75f,grid.transform.position,0.25f);
			explosion.Play();
			grid.enabled = false;
			fullFloor.SetActive(false);
			halfFloor.SetActive(true);
		}
	}
}
