/*
 * Graphics options screen. OnEnable reads the current settings from CameraController and finds the
 * desktop size among Screen.resolutions. The buttons then cycle the resolution index and flip each
 * option, keeping every toggle widget in step. Nothing reaches CameraController until
 * ApplyConfiguration copies all the values, then saves and loads the camera settings.
 */
using UnityEngine;

public class GraphicsConfiguration : MonoBehaviour {
    [SerializeField]
    private UILabel resolutionLabel;
    /// <summary>
    /// Index into Screen.resolutions, or -1 until a matching entry is found.
    /// </summary>
    private int currentResolution = -1;

    [SerializeField] 
    private bool windowed;
    [SerializeField]
    private UIToggle toggleWindowed;
    [SerializeField]
    private bool vsync = true;
    [SerializeField]
    private UIToggle toggleVsync;
    [SerializeField]
    private bool antialiasing = true;
    [SerializeField]
    private UIToggle toggleAntialiasing;
    [SerializeField]
    private bool bloom = true;
    [SerializeField]
    private UIToggle toggleBloom;
    [SerializeField]
    private bool shadows = true;
    [SerializeField]
    private UIToggle toggleShadows;
    [SerializeField]
    private bool ambientOcclusion = true;
    [SerializeField]
    private UIToggle toggleAmbientOcclusion;

    [SerializeField]
    private bool dynamicResolution;
    [SerializeField]
    private UIToggle toggleDynamicResolution;

    private int CurrentResolution
    {
        get { return this.currentResolution; }
        // Setting the index refreshes the label from Resolution and logs the new size.
        set
        {
            this.currentResolution = value;
            this.resolutionLabel.text = Resolution.width + "x" + Resolution.height;
            Debug.Log("Resolution: " + this.resolutionLabel.text);
        }
    }

    public Resolution Resolution
    {
        get
        {
            // With index -1 this falls back to Screen.currentResolution, so ApplyConfiguration
            // still has a size.
            return this.CurrentResolution != -1 ? Screen.resolutions[this.CurrentResolution] : Screen.currentResolution;
        }
    }

    public bool Windowed
    {
        get { return windowed; }
        // Each option setter also updates its toggle, so the widget matches the stored flag.
        set
        {
            this.windowed = value;
            this.toggleWindowed.value = this.windowed;
        }
    }

    public bool VSync
    {
        get { return vsync; }
        set
        {
            this.vsync = value;
            this.toggleVsync.value = this.vsync;
        }
    }

    public bool Antialiasing
    {
        get { return antialiasing; }
        set
        {
            this.antialiasing = value;
            this.toggleAntialiasing.value = this.antialiasing;
        }
    }

    public bool Bloom
    {
        get { return bloom; }
        set
        {
            this.bloom = value;
            this.toggleBloom.value = this.bloom;
        }
    }

    public bool Shadows
    {
        get { return shadows; }
        set
        {
            this.shadows = value;
            this.toggleShadows.value = this.shadows;
        }
    }

    public bool AmbientOcclusion
    {
        get { return ambientOcclusion; }
        set
        {
            this.ambientOcclusion = value;
            this.toggleAmbientOcclusion.value = this.ambientOcclusion;
        }
    }

    public bool DynamicResolution
    {
        get { return dynamicResolution; }
        set
        {
            this.dynamicResolution = value;
            this.toggleDynamicResolution.value = this.dynamicResolution;
        }
    }

    void OnEnable()
    {
        var currentResolution = Screen.currentResolution;
        // Logs every available resolution with a two-digit index.
        for (int i = 0; i < Screen.resolutions.Length; i++)
		{
            var res = Screen.resolutions[i];
            Debug.Log(string.Format("{0:00} ", i) + res.width + "x" + res.height);
        }

        // Picks the first entry whose width and height match the desktop. Refresh rate is not
        // compared, so the first of several same-size entries wins.
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if(Screen.resolutions[i].width == currentResolution.width && Screen.resolutions[i].height == currentResolution.height)
            {
                this.CurrentResolution = i;
                break;
            }
        }

        // On a first enable with no match, the index stays -1 and the label keeps its old text.
        if (this.currentResolution == -1)
        {
            Debug.LogWarning("Current resolution " + currentResolution.width + "x" + currentResolution.height + " not found in available ones.");
        }

        this.windowed = CameraController.isWindowed;
        this.toggleWindowed.value = this.windowed;

        this.vsync = CameraController.useVsync;
        this.toggleVsync.value = this.vsync;

        this.antialiasing = CameraController.useAntialiasing;
        this.toggleAntialiasing.value = this.antialiasing;

        this.bloom = CameraController.useBloom;
        this.toggleBloom.value = this.bloom;

        this.shadows = CameraController.UseShadows;
        this.toggleShadows.value = this.shadows;

        this.ambientOcclusion = CameraController.useAmbientOclussion;
        this.toggleAmbientOcclusion.value = this.ambientOcclusion;

        // DynamicResolution goes through its property, which already sets the toggle.
        this.DynamicResolution = CameraController.UseDynamicResolution;
        this.toggleDynamicResolution.value = DynamicResolution;
    }

    public void ResolutionDown()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        // Wraps around: stepping down from 0, and also from -1, goes to the last entry.
        if (this.CurrentResolution > 0)
        {
            this.CurrentResolution -= 1;
        }
        else
        {
            this.CurrentResolution = Screen.resolutions.Length - 1;
        }
    }

    public void ResolutionUp()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        // Stepping up from the last entry wraps to 0, and from -1 it steps to 0.
        if (this.CurrentResolution < Screen.resolutions.Length - 1)
        {
            this.CurrentResolution += 1;
        }
        else
        {
            this.CurrentResolution = 0;
        }
    }

    /// <summary>
    /// Every toggle action plays the selection sound first and changes only the local copy.
    /// </summary>
    public void ToggleWindowed()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.Windowed = !this.Windowed;
    }

    public void ToggleVSync()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.VSync = !this.VSync;
    }

    public void ToggleAntialiasing()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.Antialiasing = !this.Antialiasing;
    }

    public void ToggleBloom()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.Bloom = !this.Bloom;
    }

    public void ToggleShadows()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.Shadows = !this.Shadows;
    }

    public void ToggleAmbientOcclusion()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.AmbientOcclusion = !this.AmbientOcclusion;
    }

    public void ToggleDynamicResolution()
    {
        MainAudioController.PlaySound(Audio.SoundType.ChangeSelection);
        this.DynamicResolution = !this.DynamicResolution;
    }

    public void ApplyConfiguration()
    {
        // Width and height come from the selected entry, or from the desktop size when none is
        // selected.
        var res = this.Resolution;
        CameraController.resolutionW = res.width;
        CameraController.resolutionH = res.height;
        CameraController.isWindowed = this.windowed;
        CameraController.useVsync = this.vsync;
        CameraController.useAntialiasing = this.antialiasing;
        CameraController.useBloom = this.bloom;
        CameraController.UseShadows = this.shadows;
        CameraController.useAmbientOclussion = this.ambientOcclusion;
        CameraController.UseDynamicResolution = this.DynamicResolution;

        CameraController.SaveCameraSettings();
        CameraController.LoadCameraSettings();
    }
}
