using UnityEngine;

/// <summary>
/// Tanooki Bracers defence sphere GameObject.
/// </summary>
public class TanookiSphere : MonoBehaviour {

    /// <summary>
    /// Colour of the sphere when energy has been gathered to part of max defence.
    /// </summary>
    public Color firstSphereColor;

    /// <summary>
    /// Colour of the sphere when energy has gathered to max.
    /// </summary>
    public Color secondSphereColor;

    /// <summary>
    /// Colour of the sphere when max defence has been reached.
    /// </summary>
    public Color finalSphereColor;

    [SerializeField]
    TanookiBracers_Controller tanookiController;

    /// <summary>
    /// How much the sphere "wobbles" when changing sizes
    /// </summary>
    public float sphereWobbleSize = .1f;

    /// <summary>
    /// Defence sphere particles.
    /// </summary>
    public ParticleSystem defenceParticles;
    
    /// <summary>
    /// Scales sphere size. 
    /// </summary>
    /// <param name="ratio">Normalized amount of defence gathered.</param>
    /// <param name="size">Sphere size.</param>
    public void SetSphereSize(float ratio, float size)
    {
        // An eased ratio: 1 + sin(-π/2 + π/2·r) is 0 at r = 0 and 1 at r = 1.
        float scale = 1 + Mathf.Sin(-(Mathf.PI * 0.5f) + (Mathf.PI * 0.5f) * ratio);

        // The wobble term adds up to sphereWobbleSize at full ratio.
        scale = scale * size + Mathf.Sin(Mathf.PI * 0.5f * ratio) * sphereWobbleSize;


        // The scale never drops below 0.1.
        scale = Mathf.Max(0.1f, scale);

        // Below 0.99 the colour moves from the first to the second colour along the same eased
        // curve. At 0.99 and above the final colour is used.
        Color tmp = ratio < .99f ? Color.Lerp(firstSphereColor, secondSphereColor, 1+Mathf.Sin(-(Mathf.PI * 0.5f) + (Mathf.PI * 0.5f) * ratio)) : finalSphereColor;

        transform.localScale = new Vector3(scale, scale, scale);
        // Reading .material makes a copy of the material for this renderer.
        GetComponent<MeshRenderer>().material.SetColor("_TintColor", tmp);
 
        // The sphere and particles are lifted to half the controller's sphere size.
        transform.localPosition = new Vector3(0, tanookiController.SphereSize / 2, 0);
        defenceParticles.gameObject.transform.localPosition = new Vector3(0, tanookiController.SphereSize / 2, 0);
    }

    /// <summary>
    /// Plays defence particles.
    /// </summary>
    public void PlayParticles()
    {
        defenceParticles.Play();
    }

    /// <summary>
    /// Stops defence particles.
    /// </summary>
    public void StopParticles()
    {
        defenceParticles.Stop();
    }
}
