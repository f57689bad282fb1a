using UnityEngine;

/// <summary>
/// Something an activator (timed or trigger) switches on and off. The activator passes the object
/// that caused the switch (the one entering a trigger, or the activator itself).
/// </summary>
public abstract class ActivableBehaviour : MonoBehaviour
{
	public abstract void Activate(GameObject newTarget = null);

	public abstract void Deactivate(GameObject currentTarget = null);
}
