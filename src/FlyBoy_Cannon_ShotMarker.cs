/*
 * Fades and scales a shot marker in and out each physics step. While growing is set, a timer rises
 * toward timeToGrow and the line is shown; otherwise the timer falls and the line is hidden at
 * zero. The timer's fraction of timeToGrow sets both the scale and the line alpha.
 */
using UnityEngine;

public class FlyBoy_Cannon_ShotMarker : MonoBehaviour 
{
    public float timeToGrow = 0.2f;
    private float currentMarkerTime = 0.0f;
    private float growSlow = 4.0f; //Divisor for slower grow time

    public bool growing = false;
    public float size = 2;

    public LineRenderer lineRenderer;

    public Color startColor;
    public Color endColor;

    void FixedUpdate()
    {
        if (growing)
        {
            lineRenderer.enabled = true;
            // Growing runs at a quarter of real time, so with timeToGrow 0.2 a full grow takes 0.8
            // seconds while shrinking takes 0.2.
            currentMarkerTime += Time.deltaTime / growSlow;
            if (currentMarkerTime > timeToGrow)
                currentMarkerTime = timeToGrow;
        }
        else
        {
            currentMarkerTime -= Time.deltaTime;
            if (currentMarkerTime<0)
            {
                currentMarkerTime = 0;
                lineRenderer.enabled = false;
            }
        }
        float mult = currentMarkerTime / timeToGrow;
        transform.localScale = new Vector3(size * mult, size * mult, size * mult);
        // Alpha peaks at 0.5 when the marker is fully grown.
        startColor.a = 0.5f * mult;
        endColor.a = 0.5f * mult;

        lineRenderer.SetColors(startColor, endColor);
    }
}
