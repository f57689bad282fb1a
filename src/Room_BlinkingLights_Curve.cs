/*
 * While isBlinking is set, loops time over blinkPeriod and sends the curve value, scaled by the
 * inherited intensities, to every child LightController. When not blinking, the curve is held at
 * its value at zero.
 */
using UnityEngine;

public class Room_BlinkingLights_Curve : Room_Lights {
    public bool isBlinking;
    public float blinkPeriod = 0.3f;
    private float time;
    public AnimationCurve blinkCurve;
    public void SetBlinking()
    {
        isBlinking = true;
        time = 0;
    }
    public void SetNotBlinking()
    {
        isBlinking = false;
        time = 0;
    }
    void Update()
    {
        if (isBlinking)
        {
            time += Time.deltaTime;
        }
        else
        {
            time = 0;
        }
        if (time > blinkPeriod)
        {
            // Subtracting the period instead of resetting to zero keeps the leftover time, so the
            // blink phase does not drift.
            time -= blinkPeriod;
        }

        float cIntensity = blinkCurve.Evaluate(time/blinkPeriod)*currentIntensity*maxIntensity;

        // Lights are only looked up and written when the intensity actually changes.
        if (!Mathf.Approximately(prevIntensity, cIntensity))
        {
            prevIntensity = cIntensity;

            LightController[] lights = GetComponentsInChildren<LightController>();
            foreach (LightController lControl in lights)
            {
                lControl.Intensity = cIntensity;
            }
        }
    }
}
