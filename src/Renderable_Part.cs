using UnityEngine;

/// <summary>
/// Marks a mesh of a collectible part that the player moves onto its own bones while the part is
/// worn; collectible_Part is where it goes back when the part is dropped.
/// </summary>
public class Renderable_Part : MonoBehaviour
{
	public Transform collectible_Part;
}
