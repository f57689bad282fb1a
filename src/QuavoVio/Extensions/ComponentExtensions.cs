using UnityEngine;

namespace QuavoVio.Extensions {
	public static class ComponentExtensions {
		/// <summary>
		/// The first T on this object or, failing that, on the nearest ancestor that has one;
		/// null when none has, or when called on no component (a root's missing parent).
		/// </summary>
		public static T GetComponentInAncestor<T>(this Component component) where T : Component {
			for (Transform current = component != null ? component.transform : null; current != null; current = current.parent) {
				T found = current.GetComponent<T>();
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public static T GetComponentInAncestor<T>(this GameObject gameObject) where T : Component {
			return gameObject.transform.GetComponentInAncestor<T>();
		}
	}
}
