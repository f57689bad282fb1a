using UnityEngine;

/// <summary>
/// Switches its activables on and off after random or fixed delays and durations.
/// </summary>
public class TimedActivator : MonoBehaviour
{
    public bool randomized = true;
    public float minDelay = 4;
    public float maxDelay = 5;
    public float minDuration = 2;
    public float maxDuration = 4;
    public float startDelay;
    /// <summary>
    /// Each read draws a fresh value when randomized.
    /// </summary>
    float Delay => randomized ? Random.Range(minDelay, maxDelay) : minDelay;
    float Duration => randomized ? Random.Range(minDuration, maxDuration) : minDuration;
    public ActivableBehaviour[] activables; 


    /// <summary>
    /// To state if it has been activated on the last check.
    /// </summary>
    private bool activated = false; //To state if it has been activated on the last check.

    /// <summary>
    /// The moment in time in which the next switch should take place.
    /// </summary>
    private float nextChangeTime = 0; //The moment in time in which the next switch should take place
    void Start()
    {
        // Always false at start, so it begins deactivated and waits startDelay plus one delay.
        if (!activated)
        {
            nextChangeTime = startDelay + Time.time + Delay;
            Deactivate();
        }
        else
        {
            nextChangeTime = startDelay + Time.time + Duration;
            Activate();
        }
    }
    private void Switch()
    {
        if (!activated)
        {
            nextChangeTime = Time.time + Duration;
            Activate();
            activated = true;
        }
        else
        {
            nextChangeTime = Time.time + Delay;
            Deactivate();
            activated = false;
        }
    }
    private void Activate()
    {
        for (int i = 0; i < activables.Length; i++)
        {
            activables[i].Activate(gameObject);
        }
    }
    private void Deactivate()
    {
        for (int i = 0; i < activables.Length; i++)
        {
            activables[i].Deactivate(gameObject);
        }
    }

    void Update()
    {
        // At most one switch per frame, so a gap shorter than a frame still takes one frame per
        // switch.
        if (nextChangeTime < Time.time)
        {
            Switch();
        }
    }
}
