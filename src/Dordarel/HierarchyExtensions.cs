using UnityEngine;

namespace Dordarel
{
    /// <summary>
    /// Lookups and set-up helpers over the object hierarchy, used to capture a component's
    /// dependencies.
    /// </summary>
    public static class HierarchyExtensions
    {
        /// <summary>
        /// The T nearest to this component, searched ever wider up to the scope: this object and
        /// its children (Subtree); then each ancestor in turn with its children (Ancestor); then
        /// the whole scene (Scene). Null when none is found within the scope.
        /// </summary>
        public static T FindClosestComponent<T>(this Component component, Scope scope = Scope.Scene) where T : Component
        {
            Transform start = component.transform;
            T found = start.GetComponentInChildren<T>(true);
            if (found != null || scope == Scope.Subtree)
            {
                return found;
            }

            for (Transform ancestor = start.parent; ancestor != null; ancestor = ancestor.parent)
            {
                found = ancestor.GetComponentInChildren<T>(true);
                if (found != null)
                {
                    return found;
                }
            }

            if (scope == Scope.Ancestor)
            {
                return null;
            }

            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// The direct child of that name, created (at the parent's origin) when there is none.
        /// </summary>
        public static GameObject GetOrAddChild(this GameObject gameObject, string name)
        {
            Transform parent = gameObject.transform;
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }

            var created = new GameObject(name);
            created.layer = gameObject.layer;
            created.transform.SetParent(parent, false);
            return created;
        }

        public static GameObject GetOrAddChild(this Component component, string name)
        {
            return component.gameObject.GetOrAddChild(name);
        }

        /// <summary>
        /// The object's T, added when it has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T found = gameObject.GetComponent<T>();
            if (found == null)
            {
                found = gameObject.AddComponent<T>();
            }
            return found;
        }

        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }
    }
}
