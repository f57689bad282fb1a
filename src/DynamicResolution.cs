/*
 * Scales the size of a render texture to follow frame rate. Update receives an average FPS. At
 * most once every checkTime seconds it lowers the size by one step when FPS is below lowThreshold,
 * and raises it by one step when FPS is at or above highThreshold. Reset takes the camera
 * controller's resolution, or the forced one, as the maximum, returns to step 0 and sets the
 * camera aspect. ChangeResolution turns the step into a size, and SetTextureSize rebuilds the
 * texture at that size.
 */
using System;
using UnityEngine;
using Resolution = Camera_GUI.GUI.Resolution;

[Serializable]
public class DynamicResolution
{
    [Tooltip("Time to pass between changes or checks.")]
    [SerializeField]
    private float checkTime = 5;
    [SerializeField]
    private RenderTexture renderTexture;
    [SerializeField]
    private int lowThreshold = 25;
    [SerializeField]
    private int highThreshold = 40;
    [SerializeField]
    private bool enabled;
    [SerializeField]
    private int steps = 8;
    [SerializeField]
    private float minHorizontalResRatio = 0.5f;
    [SerializeField]
    private float minVerticalResRatio = 1f;

    private int currentStep = 0;
    private Resolution? maxResolution = null;
    private Resolution? currentResolution = null;
    private float lastCheck;

    public bool Enabled
    {
        get { return enabled; }
        set
        {
            enabled = value;
            // Switching either way calls Reset, so the size returns to the maximum.
            Reset();
        }
    }

    internal Resolution CurrentResolution
    {
        // Reading this before Reset has run throws InvalidOperationException, because the nullable
        // has no value yet.
        get { return currentResolution.Value; }
    }

    public void Reset()
    {
        int width = CameraController.resolutionW;
        int height = CameraController.resolutionH;

        if (CameraController.ForceResolution)
        {
            Debug.Log("Forcing render resolution to " + CameraController.forceResolutionWidth + "x" +
                      CameraController.forceResolutionHeight);
            width = CameraController.forceResolutionWidth;
            height = CameraController.forceResolutionHeight;
        }
        Debug.Log("Setting render resolution to " + width + "x" + height);
        this.maxResolution = new Resolution(width, height);
        this.currentResolution = new Resolution(width, height);
        this.currentStep = 0;
        CameraController.GameCamera.aspect = (float)width / height;
        this.SetTextureSize();
    }

    public void Update(int avgFPS)
    {
        if(!this.Enabled)
            return;

        if (!this.maxResolution.HasValue || !this.currentResolution.HasValue)
        {
            // On the first enabled Update the two sizes are still unset, so they are set up here.
            this.Reset();
        }

        if (Time.time > lastCheck + checkTime)
        {
            lastCheck = Time.time;
            // The gap between the thresholds is a band where nothing changes: 25 to 39 FPS with
            // the defaults. The step is also kept within 0 to steps.
            if (avgFPS < lowThreshold && this.currentStep < steps)
            {
                this.currentStep++;
                ChangeResolution();
            }
            else if (avgFPS >= highThreshold && this.currentStep > 0)
            {
                this.currentStep--;
                ChangeResolution();
            }
        }

    }

    private void ChangeResolution()
    {
        Resolution max = this.maxResolution.Value;
        int maxWidth = max.Width, maxHeight = max.Height;
        int minWidth = (int)(maxWidth * minHorizontalResRatio), minHeight = (int)(maxHeight * minVerticalResRatio);
        // Example: with steps 8 and currentStep 2, ratio is 0.75. With a 1920x1080 maximum and
        // ratios 0.5 and 1, the width is 960 + 720 = 1680, and the height stays 1080.
        float ratio = 1 - ((float)this.currentStep / this.steps);

        int newWidth = minWidth + (int)((maxWidth - minWidth) * ratio);
        int newHeight = minHeight + (int)((maxHeight - minHeight) * ratio);

        this.currentResolution = new Resolution(newWidth, newHeight);
        this.SetTextureSize();
    }

    private void SetTextureSize()
    {
        if (this.renderTexture)
        {
            // Release frees the texture before the new size is set, and Create allocates it again
            // at that size.
            this.renderTexture.Release();
            this.renderTexture.width = this.currentResolution.Value.Width;
            this.renderTexture.height = this.currentResolution.Value.Height;
            this.renderTexture.Create();
        }
    }
}
