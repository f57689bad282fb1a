// Stand-in for the NGUI interface kit: a bitmap font (nothing is drawn).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
