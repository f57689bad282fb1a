/*
 * Spins the object each frame about its own right, up and forward axes, at the given rates scaled
 * by frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float Xrotation;
    public float Yrotation;
    public float Zrotation;

    public bool absolute;
    Quaternion previousRot;

    void Start()
    {
        previousRot = transform.rotation;
    }

    void Update()
    {
        if(absolute)
        {
            // In absolute mode the rotation stored last frame is applied first, which overrides
            // any rotation set elsewhere since then.
            transform.rotation = previousRot;
        }
        transform.RotateAround(transform.right, Xrotation * Time.deltaTime);
        transform.RotateAround(transform.up, Yrotation * Time.deltaTime);
        transform.RotateAround(transform.forward, Zrotation * Time.deltaTime);
        previousRot = transform.rotation;
    }
}
