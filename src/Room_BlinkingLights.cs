/*
 * A light group whose intensity eases between currentIntensity and minIntensity times that value,
 * once SetBlinking starts the clock.
 */
using UnityEngine;

public class Room_BlinkingLights : Room_Lights {
    public float blinkPeriod = 0.3f;
    public float minIntensity;
    public bool isBlinking;
    private float time;

    public void SetBlinking() {
        isBlinking = true;
        time = 0;
    }

    private void Update() {
        if (isBlinking) {
            time += Time.deltaTime;
        }
        float minIntensityScaled = minIntensity * currentIntensity;

        // This is a cosine wave with period 4 * blinkPeriod. With intensity 1, minIntensity 0.2
        // and period 0.3, values are 1 at 0 s, 0.6 at 0.3 s, 0.2 at 0.6 s and 1 again at 1.2 s.
        float newIntensity = minIntensityScaled + (currentIntensity - minIntensityScaled) * 0.5f * (1.0f + Mathf.Sin((Mathf.PI / 2.0f) + ((Mathf.PI / 2.0f) * (time / blinkPeriod))));
        if (!Mathf.Approximately(prevIntensity, newIntensity)) {
            prevIntensity = newIntensity;

            foreach (LightController lightController in LightControllers) {
                lightController.Intensity = newIntensity;
            }
        }
    }
}
