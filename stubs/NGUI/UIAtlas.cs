// Stand-in for the NGUI interface kit: a sprite atlas (sprites are referred to by name; nothing is drawn).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
