/*
 * Shows only the third configured option at startup and hides the first two.
 */
using UnityEngine;

namespace Camera_GUI.Menu {
		public class PlatformChooser : MonoBehaviour {
				[SerializeField]
				private GameObject[] options;

		void Start () {
				options [0].SetActive (false);
						options [1].SetActive (false);
						options [2].SetActive (true);
		}
		}

}
