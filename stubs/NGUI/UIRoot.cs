// Stand-in for the NGUI interface kit: the root of an interface hierarchy.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
