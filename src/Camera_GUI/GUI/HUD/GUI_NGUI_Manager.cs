/*
 * Keeps one static reference to this component with its NGUI panel, root and atlas; Awake
 * registers it, a second instance throws, and OnDestroy clears it.
 */
using UnityEngine;

namespace Camera_GUI.GUI.HUD {
	public sealed class GUI_NGUI_Manager : MonoBehaviour {
	       public static GUI_NGUI_Manager _instance;

	       public UIPanel panel;

	       public UIRoot root;

	       public UIAtlas atlas;


	       void Awake() {

	              if (_instance == null)

	              {

	                     _instance = this;

	              }

	              else

	              {

	                     throw new System.NotImplementedException("There is already a GUI_HUD instance");

	              }

	       }

	       void OnDestroy() {

	              // Only the registered instance may clear the reference.
	              if (_instance == this) {

	                     _instance = null;

	              }

	       }
}
}
