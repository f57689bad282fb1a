/*
 * Empty MonoBehaviour with no fields or methods, usable only as a marker component.
 */
using UnityEngine;

public class BossQuestMarker : MonoBehaviour {

}
