/*
 * Holds only a public int array, incompatibleInsertors, set in the inspector.
 */
using UnityEngine;

public class IncompatibleInsertorList : MonoBehaviour {

	public int[] incompatibleInsertors;
}
