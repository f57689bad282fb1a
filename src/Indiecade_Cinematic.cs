/*
 * A scripted cinematic that runs for duration seconds. It locks the room's corridors, moves the
 * camera through timed phases, shows an end label, fades out and loads the next level. Meanwhile
 * it flickers lights, raises a door and shakes the camera along animation curves. The phases
 * assume cameraSecondTime < timeToThirdCamera < timeToEndCamera < duration, since the else-if
 * chain picks the first matching phase and the level load runs only after timeToEndCamera.
 */
using UnityEngine;
using System.Collections;

public class Indiecade_Cinematic : Cinematic {

    public Room_Controller room;

    public float duration;

    private float timeEllapsed = 0f;

    public Texture lightTextureOff;

    public Texture lightTextureOn;

    public GameObject lightGeometry;

    public AnimationCurve mainLightsCurve;

    public float timeDoorClose = 2f;

    public Transform cameraSecondPosition;

    public float cameraSecondTime;

    public Transform cameraThirdPosition;

    public Transform CameraThirdTarget;

    public float timeToThirdCamera;

    public float timeToEndCamera;

    public AnimationCurve EndCameraAnimationCurve;

    public AnimationCurve EndLabelAnimationCurve;

    private UILabel endLabel;

    public UIFont font;

    public Static_CameraState cameraState;

    public AnimationCurve doorCurve;

    public AnimationCurve shakeCurve;

    public Transform doorToOpen;

    public float timeToFourthCamera;

    public LevelLoader.Level nextLevel; 


    public override IEnumerator PlayCinematic()
    {
        using (TimeWrapper.OverrideTime(1f))
        {
            MainAudioController.ChangeMusic(null);

            Level_Controller.player.currentState.moveDir = -transform.forward;
            
            // Each frame places the door relative to this start position, so the offset never
            // accumulates.
            Vector3 doororiginal = doorToOpen.position;
            
            CameraController._instance.SetState(cameraState);
            Vector3 camPos = cameraState.position.position;
            // The loop also ends early once isPlaying turns false.
            while (timeEllapsed < duration && isPlaying)
            {
                timeEllapsed += Time.deltaTime;

                if (timeEllapsed > timeDoorClose)
                {
                    // Corridors are locked again on every frame after timeDoorClose, not only
                    // once.
                    foreach (Door_Controller door in room.doors)
                    {
                        if (door.corridor != null)
                        {
                            door.corridor.Locked = true;
                        }
                    }
                }

                if (timeEllapsed < cameraSecondTime)
                {
                    // Eases from the start position along a quarter sine. With cameraSecondTime 2,
                    // the camera is sin(π/4) ≈ 71% of the way there at 1 s.
                    cameraState.position.position = Vector3.Lerp(camPos, cameraSecondPosition.position,
                        Mathf.Sin(Mathf.PI / 2f * timeEllapsed / cameraSecondTime));
                }
                else if (timeEllapsed < timeToThirdCamera)
                {
                    cameraState.position.position = cameraThirdPosition.position;
                    cameraState.t = CameraThirdTarget;
                }
                else if (timeEllapsed < timeToEndCamera)
                {
                    // From here the lerp starts at the third target's position, not the original
                    // camera position, and the camera stops tracking a target.
                    camPos = CameraThirdTarget.position;
                    cameraState.t = null;
                    float endAmm = (timeEllapsed - timeToThirdCamera)/(timeToEndCamera - timeToThirdCamera);

                    cameraState.position.position = Vector3.Lerp(camPos, Level_Controller.player.transform.position + Vector3.up, EndCameraAnimationCurve.Evaluate(endAmm));
                    // The label is created on the first frame of this phase; it is enabled and
                    // follows EndLabelAnimationCurve from the next frame.
                    if (endLabel != null)
                    {
                        endLabel.enabled = true;
                        endLabel.alpha = EndLabelAnimationCurve.Evaluate(endAmm);
                    }
                    else
                    {
                        endLabel = NGUITools.AddWidget<UILabel>(Camera_GUI.GUI.HUD.GUI_NGUI_Manager._instance.panel.gameObject);
                        endLabel.name = "End_Label";
                        endLabel.text = "MISSING BOSS FIGHT HERE...";
                        endLabel.height = 500;
                        endLabel.width = 500;
                        endLabel.depth = 500;
                        endLabel.bitmapFont = font;
                        endLabel.fontSize = 32;
                    }

                    // Once fewer than 2.4 s remain, a 0.4 s fade-out is requested again on every
                    // frame of that window.
                    if ((timeToEndCamera - timeEllapsed) < (2400/1000f))
                    {
                       Camera_GUI.GUI.HUD.HUDFade._instance.SetFadeOut(400/1000f);
                    }
                }
                else
                {
                    // Runs on every loop iteration in this phase until the loop ends.
                    FindObjectOfType<LevelLoader>().SetNextLevel(nextLevel);
                    FindObjectOfType<LevelLoader>().LoadLevel();
                }

                // Progress through the whole cinematic, from 0 to 1; only the lower bound is
                // clamped.
                float amm = timeEllapsed/duration;
                if (amm < 0)
                {
                    amm = 0;
                }

                // One random value per frame is shared by all renderers, so the lights switch on
                // or off together; the curve value is the chance that they are on.
                float rand = Random.value;
                foreach (var r in lightGeometry.GetComponentsInChildren<Renderer>())
                {
                    if (rand < mainLightsCurve.Evaluate(amm))
                    {
                        r.material.mainTexture = lightTextureOn;
                    }
                    else
                    {
                        r.material.mainTexture = lightTextureOff;
                    }
                }
                doorToOpen.position = doororiginal + Vector3.up*doorCurve.Evaluate(amm);
                // Shakes the camera around the door's start position whenever the shake curve
                // exceeds 0.2.
                if (shakeCurve.Evaluate(amm) > 0.2f)
                {
                    Level_Controller.ShakeCam(0.5f, doororiginal);
                }

                yield return null;
            }

            // Marks the cinematic as finished once the loop exits.
            isPlaying = false;
        }
    }
}
