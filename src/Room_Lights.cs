using UnityEngine;

/// <summary>
/// A room's lights: every LightController below this object shines at currentIntensity, the
/// room's share of light from 0 to 1 that the room sets, times maxIntensity, the room's light
/// level that events set. For example, 0.5 of a level 2 gives 1. The lights are pushed in Update,
/// and only when that product changes.
/// </summary>
public class Room_Lights : MonoBehaviour {
    public float currentIntensity;
    public float maxIntensity = 1f;

    /// <summary>
    /// The intensity last pushed; it starts below any real one so the first is always pushed.
    /// </summary>
    protected float prevIntensity = -1f;

    /// <summary>
    /// Looked up on every read, so lights moved under this object later are driven too.
    /// </summary>
    protected LightController[] LightControllers {
        get { return GetComponentsInChildren<LightController>(); }
    }

    public void SetLights(float ammount) {
        currentIntensity = ammount;
    }

    public void SetLightsIntensity(float ammount) {
        maxIntensity = ammount;
    }

    private void Update() {
        float newIntensity = currentIntensity * maxIntensity;
        if (!Mathf.Approximately(prevIntensity, newIntensity)) {
            prevIntensity = newIntensity;

            foreach (LightController lightController in LightControllers) {
                lightController.Intensity = newIntensity;
            }
        }
    }
}
