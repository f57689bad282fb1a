using UnityEngine;

public class QuassyCenter : MonoBehaviour
{

    /// <summary>
    /// Static, so only one centre is kept; it stays at its default until Start runs.
    /// </summary>
    public static Vector3 pos;

    // Use this for initialization
    void Start()
    {
        pos = transform.position;
    }

}
