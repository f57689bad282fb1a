/*
 * Keeps instantiated interest-marker objects keyed by their InterestMarker and places them into a
 * fixed set of holder transforms. Adding replaces any marker for the same room and marker type,
 * and after each change RefreshMarkers reassigns the holders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MarkerContainer : MonoBehaviour {
	#region Attributes
	[SerializeField]
	Transform[] markerHolders;
	
	Dictionary<Level_Controller.InterestMarker, GameObject> markers = new Dictionary<Level_Controller.InterestMarker, GameObject>();

	#endregion
	#region public methods
	public void AddMarker(Level_Controller.InterestMarker mark) {
		foreach (Level_Controller.InterestMarker m in markers.Keys) {
			if (mark.Room == m.Room && mark.Marker.Type == m.Marker.Type) {
				GameObject gm = markers[m];
				GameObject.Destroy(gm);
				// The loop breaks right after Remove, because changing the dictionary and then
				// continuing the enumeration would throw.
				markers.Remove(m);
				break;
			}
		}
		GameObject mo = GameObject.Instantiate(mark.Marker.Mark) as GameObject;
		markers.Add(mark, mo);
		RefreshMarkers();
	}
	
	public void RemoveMarker(Level_Controller.InterestMarker mark) {
		foreach (Level_Controller.InterestMarker m in markers.Keys) {
			// Unlike AddMarker, removal also requires the same Marker, so a marker of the same
			// type but a different Marker is left in place.
			if (mark.Room == m.Room && mark.Marker.Type == m.Marker.Type && mark.Marker == m.Marker) {
				GameObject gm = markers[m];
				GameObject.Destroy(gm);
				markers.Remove(m);
				RefreshMarkers();
				break;
			}
		}
	}
	#endregion
	#region private methods
	private void RefreshMarkers() {
		List<GameObject> markerTypes = new List<GameObject>();
		int i = 0;
		foreach(KeyValuePair<Level_Controller.InterestMarker, GameObject> me in markers) {
			GameObject mo = me.Value;
			// Holders are handed out in the dictionary's enumeration order. A marker whose prefab
			// is already shown, or any marker after the holders run out, is hidden under the
			// container. With 3 holders and markers A, B, A2, C, D, where A2 shares A's prefab, A,
			// B and C get holders 0 to 2, while A2 and D are hidden.
			if (i >=this.markerHolders.Length || markerTypes.Contains(me.Key.Marker.Mark)) {
				mo.transform.parent = transform;
				mo.SetActive(false);
			}else {
				mo.SetActive(true);
				mo.transform.parent = this.markerHolders[i];
				mo.transform.position = this.markerHolders[i].position;
				mo.transform.localRotation = Quaternion.identity;
				markerTypes.Add(me.Key.Marker.Mark);
				i++;
			}
		}
	}
	#endregion
}
