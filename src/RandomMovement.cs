/*
 * Makes the object drift between random points inside a cube of half-size maxDistance around its
 * start position. Each leg takes a random time between half of maxTime and maxTime.
 */
using UnityEngine;

public class RandomMovement : MonoBehaviour
{
    [SerializeField]
    private float maxDistance = .5f;

    [SerializeField]
    private float maxTime = 1;

    private Vector3 initial;
    private Vector3 origin;
    private Vector3 target;

    private float time;
    private float targetTime;

    void Start()
    {
        initial = transform.position;
        origin = initial;
        target = initial;
        time = 0;
        targetTime = Random.Range(maxTime*.5f, maxTime);
    }
    void Update()
    {
        if (time >= targetTime)
        {
            // Each new leg starts from wherever the object is now, so the motion stays continuous
            // between legs.
            origin = transform.position;
            target = initial + new Vector3(Random.Range(-maxDistance, maxDistance), Random.Range(-maxDistance, maxDistance), Random.Range(-maxDistance, maxDistance));
            time = 0;
            targetTime = Random.Range(maxTime*.5f, maxTime);
        }
        else
        {
            // The lerp factor time/targetTime reaches 1 only at the end of the leg. On the frame
            // that picks a new target, the position is left unchanged.
            transform.position = Vector3.Lerp(origin, target, time / targetTime);
            time += Time.deltaTime;
        }
    }

}
