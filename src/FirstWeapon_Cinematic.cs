/*
 * A room cinematic that reacts when the player picks up the default weapon. Set records the room's
 * original fog and light colours and turns every monitor off. PlayCinematic must run after it,
 * because the alarm fade starts from those recorded values. PlayCinematic locks the room's
 * corridors and waits until Update sees the weapon. It then runs the alarm, monitor and blinking
 * coroutines in parallel. After four seconds, it unlocks the corridors and clears isPlaying.
 */
using System.Collections;
using UnityEngine;

public class FirstWeapon_Cinematic : Cinematic
{
    public Room_Controller room;

    public Texture tallMonitorTextureOff;
    public Texture tallMonitorTextureOn;
    public GameObject tallMonitorGeometry;


    public Texture wideMonitorTextureOff;
    public Texture wideMonitorTextureOn;
    public GameObject wideMonitorGeometry;

    public Color newFogColor;
    public float newFogDensity;

    /// <summary>
    /// Captured in Set and used as the start point of the alarm fade.
    /// </summary>
    Color originalFogColor;
    float originalFogDensity;

    public Color newMainLightColor;
    public Color newSecondaryLightColor;
    /// <summary>
    /// These are public, but Set overwrites them with the lights' current colours.
    /// </summary>
    public Color originalMainLightColor;
    public Color originalSecondaryLightColor;

    public GameObject mainLight;
    public GameObject secondaryLight;

    /// <summary>
    /// Set by Update. PlayCinematic polls it every 0.15 s.
    /// </summary>
    bool isTaken = false;

    bool hasPlayedSecondPart = false;

    public AudioClip music;

    public override IEnumerator PlayCinematic()
    {
        foreach (Door_Controller door in room.doors)
        {
            if (door.corridor != null)
            {
                door.corridor.Locked = true;
            }
        }

        while (!isTaken)
        {
            yield return new WaitForSeconds(0.15f);
        }

        StartCoroutine(AlarmLightsOn());
        StartCoroutine(TallMonitorsOn());
        StartCoroutine(WideMonitorsOn());
        StartCoroutine(BlinkLights());

        // The four seconds cover the longest effect, because the monitor coroutines end after
        // about 2.5 s.
        yield return new WaitForSeconds(4);

        foreach (Door_Controller door in room.doors)
        {
            if (door.corridor)
            {
                door.corridor.Locked = false;
            }
        }

        isPlaying = false;
    }

    void Update()
    {
        if (!isTaken)
        {
            if (Level_Controller.player.defaultWeapon != null)
            {
                if (!isTaken)
                    isTaken = true;
            }
        }
    }




    IEnumerator TallMonitorsOn()
    {
        float timeToFullyOn = 1.5f;
        float timeToStart = 1f;
        float timeEllapsed = 0;

        // The on-chance rises from 0 at 1 s to 1 at 2.5 s. At 1.75 s, amm is 0.5, so each frame
        // has a 50% chance of showing the on texture. One random value per frame is shared by
        // every renderer, so they flicker together. The loop exits only after a pass with amm
        // above 1, so the monitors always end on.
        while (timeEllapsed <= (timeToFullyOn + timeToStart))
        {
            timeEllapsed += Time.deltaTime;
            float amm = (timeEllapsed - timeToStart) / timeToFullyOn;
            if (amm < 0)
                amm = 0;

            float rand = Random.value;

            foreach (Renderer r in tallMonitorGeometry.GetComponentsInChildren<Renderer>())
            {
                if (rand < amm)
                {
                    r.material.mainTexture = tallMonitorTextureOn;
                }
                else
                {
                    r.material.mainTexture = tallMonitorTextureOff;
                }
            }
            yield return null;
        }

    }

    /// <summary>
    /// Same flicker as the tall monitors, but it starts at 1.5 s and is fully on 1 s later.
    /// </summary>
    IEnumerator WideMonitorsOn()
    {
        float timeToFullyOn = 1f;
        float timeToStart = 1.5f;
        float timeEllapsed = 0;

        while (timeEllapsed <= (timeToFullyOn + timeToStart))
        {
            timeEllapsed += Time.deltaTime;
            float amm = (timeEllapsed - timeToStart) / timeToFullyOn;
            if (amm < 0)
                amm = 0;

            float rand = Random.value;

            foreach (Renderer r in wideMonitorGeometry.GetComponentsInChildren<Renderer>())
            {
                if (rand < amm)
                {
                    r.material.mainTexture = wideMonitorTextureOn;
                }
                else
                {
                    r.material.mainTexture = wideMonitorTextureOff;
                }
            }
            yield return null;
        }

    }


    IEnumerator AlarmLightsOn()
    {
        float timeToFullyOn = 1f;
        float timeToStart = 0;
        float timeEllapsed = 0;



        while (timeEllapsed <= (timeToFullyOn + timeToStart))
        {
            timeEllapsed += Time.deltaTime;
            // amm can pass 1 on the last frame, but Color.Lerp and Mathf.Lerp clamp it, so the
            // fade stops at the new values.
            float amm = (timeEllapsed - timeToStart) / timeToFullyOn;

            room.fogColor = Color.Lerp(originalFogColor, newFogColor, amm);
            room.fogDensity = Mathf.Lerp(originalFogDensity, newFogDensity, amm);

            // The room values are pushed into the global render settings and the camera background
            // every frame, so the change shows immediately.
            RenderSettings.fogColor = room.fogColor;
            CameraController.GameCamera.backgroundColor = room.fogColor;
            RenderSettings.fogDensity = room.fogDensity;
            RenderSettings.ambientLight = room.ambientColor;

            mainLight.GetComponent<Light>().color = Color.Lerp(originalMainLightColor, newMainLightColor, amm);
            secondaryLight.GetComponent<Light>().color = Color.Lerp(originalSecondaryLightColor, newSecondaryLightColor, amm);

            yield return null;
        }
        // The music changes only after the one-second fade has finished.
        MainAudioController.ChangeMusic(music);
        yield return null;
    }


    IEnumerator BlinkLights()
    {
        room.main_Lights.gameObject.GetComponent<Room_BlinkingLights>().SetBlinking();
        yield return null;
    }


    public override void Set()
    {
        foreach (Renderer r in wideMonitorGeometry.GetComponentsInChildren<Renderer>())
        {

            r.material.mainTexture = wideMonitorTextureOff;
        }

        foreach (Renderer r in tallMonitorGeometry.GetComponentsInChildren<Renderer>())
        {

            r.material.mainTexture = tallMonitorTextureOff;
        }
        originalFogColor = room.fogColor;
        originalFogDensity = room.fogDensity;
        originalMainLightColor = mainLight.GetComponent<Light>().color;
        originalSecondaryLightColor = secondaryLight.GetComponent<Light>().color;
    }

}
