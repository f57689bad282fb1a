/*
 * Drives one player action or pose from entry to exit as a component that the player controller
 * switches between: SetState starts its animations, attacks, particles and start sound,
 * UpdateState advances a clock scaled by the player's speed factor once per tick, and EndState
 * tears everything down. The clock is measured against duration, where a negative value means no
 * fixed length, and it opens the input-cancel window, toggles invulnerability, feeds attack
 * progress and ends the state by calling SetEndState. UpdateDraw and LateUpdateDraw pose the
 * model, FixedUpdate turns the player toward moveDir, and subclasses add behaviour through the
 * empty virtual hooks and collision callbacks. Layer masks, movement and ground tuning are static,
 * so every state shares them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterState : MonoBehaviour
{
    /// <summary>
    /// Each member is a distinct power of two, so a field can hold several types at once;
    /// EclipseController tests membership with FlagsHelper.IsSet.
    /// </summary>
    [System.Flags]
    public enum StateType
    {
        WALK = 1, RUN = 2, BLOCK = 4,
        SOFT_ATTACK_GROUND_START = 8, SOFT_ATTACK_GROUND_MIDDLE = 16, SOFT_ATTACK_GROUND_END = 32,
        HARD_ATTACK_GROUND_START = 64, HARD_ATTACK_GROUND_MIDDLE = 128, HARD_ATTACK_GROUND_END = 256,
        FALL_RECOVERY = 512,
        EVADE = 1024,
        JUMP = 2048, RUNNING_JUMP = 4096, FALL = 8192, DOUBLE_JUMP = 16384,
        SOFT_ATTACK_AIR_START = 32768, SOFT_ATTACK_AIR_MIDDLE = 65536, SOFT_ATTACK_AIR_END = 131072,
        HARD_ATTACK_AIR_START = 262144, HARD_ATTACK_AIR_MIDDLE = 524288, HARD_ATTACK_AIR_END = 1048576,
        SPECIAL_ATTACK = 2097152,
        HIT_STUN = 4194304,
        KNOCKED_DOWN = 8388608,
        DEATH = 16777216
    }


    /// <summary>
    /// How many times the animation plays within duration; it feeds the speed formula in SetState.
    /// </summary>
    public float animationLoops = 1;
    public string uniqueName;
    public bool specialInput;
    public InputBeat specialInputBeat;
    [EnumFlagsAttribute]
	public StateType stateType = StateType.SOFT_ATTACK_GROUND_START;
    /// <summary>
    /// A mask of state types; it is not read in this class.
    /// </summary>
    [EnumFlagsAttribute]
    [SerializeField]
	public StateType stateTypesCancelsFrom = new StateType();
	public CharacterState[] statesCancelsFrom = new CharacterState[0];
	public bool useDefaultCancels = true;
    public bool allowsFastEvadeJumpCancel = true;
	/// <summary>
	/// A negative value means the state has no fixed length: it never ends by itself and keeps the
	/// initial canInput value. A positive value is the time, in speed-factor-scaled seconds, after
	/// which SetEndState runs.
	/// </summary>
	public UpgradeFloat duration = new UpgradeFloat(-1);
    public bool needsRecover = true;
	public bool needsRecover_Hard = false;
	public bool recoversOnEnter = false;
    /// <summary>
    /// The fraction of duration after which input is accepted again.
    /// </summary>
    public float cancelPoint = 0.5f;
    public bool canInput = true;
	public CharacterState alternativeState = null;
    protected CollectiblePart statePart = null;

    #region Movement Vars
        /// <summary>
        /// The rate of rotation smoothing, multiplied by deltaTime as a Lerp factor; LateUpdateDraw
        /// doubles it for the model.
        /// </summary>
        public static float directionInterpolation = 15.0f;
        public static float moveThreshold = 0.15f;
	#endregion	

    #region Ground Vars
        /// <summary>
        /// The extra reach added to ground casts beyond the capsule's bottom.
        /// </summary>
        public static float groundSkinCheck = 0.15f;
        public static float maxSlope = 45f;
        public static float fallRecoverySpeedLimit = 15.5f;
    #endregion

    #region Animation Vars
        public AnimationClip[] animations = new AnimationClip[0];
        /// <summary>
        /// A copy of the clips as set in the inspector, so UpdateDraw can restore a slot when its
        /// overrides are removed.
        /// </summary>
        private AnimationClip[] originalAnimations;
        /// <summary>
        /// The override clips per animation slot; the first entry in a slot replaces that slot's
        /// clip.
        /// </summary>
        private List<AnimationClip>[] addedAnimations;
        
        /// <summary>
        /// Per-slot playback speeds, rebuilt in SetState; UpdateDraw and PlaySteps read them.
        /// </summary>
        public float[] animationsSpeeds = new float[0];
        public float verticalOffset = 0;
        public float crossFadeSpeed = 0.25f;
        public ParticleSystem[] particles = new ParticleSystem[0];
        public bool autoPlaceParticles = true;
        public Quaternion previousRot = Quaternion.identity; 
    #endregion

	#region Misc Vars
        public bool activeState = false;
        public Player_Attack[] attacks = new Player_Attack[0];
        /// <summary>
        /// Both values are fractions of the absolute duration, not seconds.
        /// </summary>
        public Vector2[] invulnerabilityThresholds = new Vector2[0]; //x-> start timing; y-> end timing
	    public float currentTimeInOperation = 0;
        public Vector3 moveDir = Vector3.zero;
        public Vector3 upDir = Vector3.zero;
    #endregion

    #region Camera Vars
        public CameraController.CameraStates camera_State = CameraController.CameraStates.STANDARD;
        public CameraState custom_Camera_State = null;
    #endregion

    #region Property Vars
        /// <summary>
        /// Static, so the masks copied in SetState are shared by every state, including CheckGround
        /// in any of them.
        /// </summary>
        public static LayerMask groundLayerMask;
        public static LayerMask inverseGroundLayerMask;
        public static LayerMask enemyLayerMask;
        public static Player_CharacterController player { get { return Level_Controller.player; } }
    #endregion

    #region Audio
        public float stepVolume = 1;
        public StateAudioEditor.StateAudioSetting StartAudio;
        public StateAudioEditor.StateAudioSetting LoopingAudio;
        public StateAudioEditor.StateAudioSetting EndAudio;
        protected bool hasPlayedStart = false;
        private bool hasPlayedLoop = false;
        private bool hasPlayedEnd = false;
        /// <summary>
        /// The clock value before the latest advance, used to detect the frame that crosses the
        /// cancel point.
        /// </summary>
        private float previousTime = 0.0f;
        public bool strictCancel = false;
        /// <summary>
        /// Time since the current loop clip started; it goes slightly negative once a follow-up
        /// clip is due.
        /// </summary>
        private float previousLoopTime = 0.0f;
        /// <summary>
        /// The length and DSP start time of the loop clip now playing; these let the next clip be
        /// scheduled without a gap.
        /// </summary>
        private double loopSoundLength = 0.0f;
        private double previousLoopDsp = 0.0f;
        /// <summary>
        /// Points within one animation cycle, as fractions from 0 to 1, at which a footstep plays.
        /// </summary>
        public float[] soundStepPositions = new float[0];
        private float previousStepTime = 0.0f;
        /// <summary>
        /// The animation slot whose playback paces the footsteps.
        /// </summary>
        protected int animationToCheck = 0;
        private float currentStepTimer = 0.0f;
        /// <summary>
        /// The last clip played by any PlaySound variant, shared among them so that consecutive
        /// sounds avoid repeats.
        /// </summary>
        private AudioClip previouslyPlayed = null;
    #endregion

	#region General
        /// <summary>
        /// AwakeBehaviour runs first, so a subclass sees the raw duration. A zero base duration
        /// becomes -1, which makes an unset duration mean "no fixed length" instead of producing a
        /// division by zero in SetState.
        /// </summary>
        private void Awake()
        {
            AwakeBehaviour();
    		if (duration.Base == 0)
    		{
    			duration.Base = -1;
    		}
    		foreach (Player_Attack attack in attacks)
    		{
    			attack.AwakeAttack();
    		}
            // The snapshot requires animations to be fully assigned before Awake; AddClipAt and
            // UpdateDraw index these arrays by the same slot numbers.
            originalAnimations = new AnimationClip[animations.Length];
            addedAnimations = new List<AnimationClip>[animations.Length];
            for (int i = 0; i < animations.Length; i++)
            {
                originalAnimations[i] = animations[i];
                addedAnimations[i] = new List<AnimationClip>();
            }
        }

        /// <summary>
        /// A duplicate clip is ignored. The earliest added clip wins: adding A then B to slot 0
        /// shows A, and after A is removed, B.
        /// </summary>
        public void AddClipAt(AnimationClip clip, int index)
        {
            if (!addedAnimations[index].Contains(clip)) addedAnimations[index].Add(clip);
        }

        public void RemoveClipAt(AnimationClip clip, int index)
        {
            if (addedAnimations[index].Contains(clip)) addedAnimations[index].Remove(clip);
        }

        public void SetPart(CollectiblePart p)
        {
            statePart = p;
        }

        /// <summary>
        /// Entry point for the state; it must run before UpdateState because it resets the clock,
        /// the speeds and the audio flags.
        /// </summary>
        public void SetState()
        {
            groundLayerMask = player.groundLayerMask;
            inverseGroundLayerMask = player.inverseGroundLayerMask;

            currentTimeInOperation = 0;
            activeState = true;
            // A timed state blocks input until UpdateState reaches the cancel point; an untimed
            // one keeps the current canInput.
            if (duration >= 0)
            {
                canInput = false;
            }
            animationsSpeeds = new float[animations.Length];

            //Setup Animations:
            for (int i = 0; i < animations.Length; i++)
            {
                // A clip of 2 s with animationLoops 1 and duration 0.5 gets speed 4, so it plays
                // exactly once in the state's time. With duration -1 the result is -2, which is
                // flipped to 2 below.
                animationsSpeeds[i] = (animationLoops * animations[i].length) / duration;
                if (animationsSpeeds[i] < 0)
                {
                    animationsSpeeds[i] = animationsSpeeds[i] * -1;
                }
                if (player.model_animation[animations[i].name] != null)
                {
                    player.model_animation[animations[i].name].speed = animationsSpeeds[i] * player.speedFactor;
                }
            }
            // Stopping first makes re-entering a state that is still playing restart the clip
            // instead of continuing it; slot 0 is the main clip, so animations must hold at least
            // one.
            if (player.model.GetComponent<Animation>().IsPlaying(animations[0].name))
            {
                player.model_animation.Stop(animations[0].name);
            }
            // The fade time is divided by the speed factor, so a faster player blends faster too.
            player.model_animation.CrossFade(animations[0].name, crossFadeSpeed * (1f / player.speedFactor));

            // The subclass hook runs after the animations start but before attacks are enabled.
            SetBehaviour();

            foreach (Player_Attack attack in attacks)
            {
                attack.enabled = true;
                attack.SetAttack(player);
            }

            //Particles and VFX
            foreach (ParticleSystem particle in particles)
            {
                if (autoPlaceParticles)
                {
                    particle.transform.position = player.transform.position;
                    particle.transform.rotation = Quaternion.LookRotation(player.currentNormal, moveDir);
                    particle.transform.parent = transform;
                }
				particle.Simulate(0.0005f, true);
                particle.Play();
                particle.enableEmission = true;
            }

            //Audio
            hasPlayedStart = false;
            // The start sound may be delayed; if it does not play now, UpdateState retries it
            // every tick.
            hasPlayedLoop = false;
            hasPlayedEnd = false;
            PlayStartSound();
            previousLoopTime = 0.0f;
        }

        /// <summary>
        /// Override clips are resolved every frame, and speeds are reapplied so that a change in
        /// speedFactor takes effect mid-state.
        /// </summary>
        public virtual void UpdateDraw()
        {
            for (int i = 0; i < animations.Length; i++)
            {
                if (addedAnimations[i].Count > 0) animations[i] = addedAnimations[i][0];
                else animations[i] = originalAnimations[i];
            }

            for (int i = 0; i < animations.Length; i++)
            {
                if (player.model_animation[animations[i].name] != null)
                {
                    player.model_animation[animations[i].name].speed = animationsSpeeds[i] * player.speedFactor;
                }
            }
            UpdateAnimation();
        }

        /// <summary>
        /// The model follows the player, shifted along its up axis by verticalOffset. Rotation is
        /// smoothed from previousRot at twice the body's rate, so rotations set on the model
        /// elsewhere are overwritten.
        /// </summary>
        public virtual void LateUpdateDraw()
        {
            player.model.transform.position = player.transform.position + (player.transform.up * verticalOffset);
            Vector3 dir = player.transform.forward;
            Vector3 up = player.transform.up;
            player.model.transform.rotation = Quaternion.Lerp(previousRot, Quaternion.LookRotation(dir, up), (directionInterpolation * 2) * Time.deltaTime);
            previousRot = player.model.transform.rotation;
        }

        /// <summary>
        /// Runs on every CharacterState component, active or not, and steers the player body toward
        /// moveDir around upDir.
        /// </summary>
        void FixedUpdate()
        {
            Vector3 tempDir = moveDir;
            Vector3 tempUp = upDir;

            // Orthonormalizing forces the facing direction to be perpendicular to up. Below the
            // threshold, or when the state is inactive, the raw vectors go to LookRotation
            // unchanged.
            if (moveDir.magnitude > moveThreshold && activeState) // Orthogonalize the directions
            {
                tempUp.Normalize();
                tempDir.Normalize();
                Vector3.OrthoNormalize(ref tempUp, ref tempDir);
            }

            Quaternion targetRotation = Quaternion.Lerp(player.transform.rotation, Quaternion.LookRotation(tempDir, tempUp), directionInterpolation * Time.deltaTime);
            player.transform.rotation = targetRotation;
        }

        /// <summary>
        /// The order matters: clock, cancel window, invulnerability, attacks, the subclass hook,
        /// the end check, then audio.
        /// </summary>
        public void UpdateState()
        {
            previousTime = currentTimeInOperation;
            currentTimeInOperation += Time.deltaTime * player.speedFactor;

            // With strictCancel off, input opens once the clock passes the cancel point; for
            // example, duration 0.8 and cancelPoint 0.5 open it after 0.4. With strictCancel on,
            // only the tick that crosses 0.4 qualifies, and the next tick closes it again through
            // the else branch, giving a one-frame window.
            if ((currentTimeInOperation > cancelPoint * duration) && (duration >= 0) && (!strictCancel || (previousTime < cancelPoint * duration)))
            {
                canInput = true;
            } else if (duration > 0)
            {
                canInput = false;
            }

            bool invulnerable = false;

            // Windows may overlap; the player is invulnerable if any one contains the clock.
            // Duration 1.2 with window (0.25, 0.5) covers 0.3 to 0.6.
            foreach (Vector2 t in invulnerabilityThresholds)
            {
                if (currentTimeInOperation >= t.x * Mathf.Abs(duration) && currentTimeInOperation <= t.y * Mathf.Abs(duration))
                {
                    invulnerable = true;
                }
            }

            // Invulnerability and interruptibility are always set as opposites, and this runs
            // every tick, so another source's flags are overwritten while the state is active.
            if (invulnerable)
            {
                player.invulnerable = true;
                player.interruptible = false;
            }
            else
            {
                player.invulnerable = false;
                player.interruptible = true;
            }

            foreach (Player_Attack attack in attacks)
            {
                // Attacks receive normalized progress, where 1 means the end of duration.
                attack.UpdateAttack(currentTimeInOperation / duration);
            }

            UpdateBehaviour();

            // The end check comes after UpdateBehaviour so the hook sees the final tick; states
            // without a fixed length never end here.
            if (currentTimeInOperation >= duration && duration > 0)
            {
                SetEndState();
            }

            if (!hasPlayedStart)
            {
                PlayStartSound();
            }
            PlayLoopSound();
            PlaySteps();
        }

        /// <summary>
        /// By default a finished state hands over to falling; subclasses choose another successor.
        /// </summary>
        public virtual void SetEndState()
        {
            player.SetFall();
        }

        /// <summary>
        /// Flags are reset in case the state ends inside an invulnerability window. Particles are
        /// reparented to this state so that they do not stay attached elsewhere.
        /// </summary>
        public virtual void EndState()
        {
            player.invulnerable = false;
            player.interruptible = true;

            foreach (ParticleSystem particle in particles)
            {
                particle.Stop();
                particle.enableEmission = false;
                if (autoPlaceParticles)
                {
                    particle.transform.parent = transform;
                }
            }


            foreach (Player_Attack attack in attacks)
            {
                attack.SetAttackEnd(player);
                attack.enabled = false;
            }
            PlayEndSound();
            EndBehaviour();
        }

        public virtual void PlayStartSound()
        {
            // hasPlayedStart makes this fire at most once per entry. With delayRatio 0.5 and
            // duration 1, the sound waits until the clock passes 0.5.
            if (!hasPlayedStart && StartAudio != null && StartAudio.enabled && StartAudio.numberClips > 0 && (!StartAudio.PlaysDelayed || (currentTimeInOperation > StartAudio.delayRatio * duration)))
            {
                if (StartAudio.PlaysDelayed) Debug.Log("Playing delayed. Ratio: " + StartAudio.delayRatio + " Duration: " + duration.Value + " Time: " + currentTimeInOperation);
                hasPlayedStart = true;
                PlaySound(player.audioSource, StartAudio.clipsToChooseFrom, StartAudio);
            }
        }

        /// <summary>
        /// Plays at most once per entry, since SetState clears the flag.
        /// </summary>
        public virtual void PlayEndSound()
        {
            if (EndAudio != null && EndAudio.enabled && EndAudio.numberClips > 0 && !hasPlayedEnd)
            {
                hasPlayedEnd = true;
                PlaySound(player.audioSource, EndAudio.clipsToChooseFrom, EndAudio);
            }
        }


        /// <summary>
        /// Chains clips back to back. The first clip plays immediately and its DSP start time is
        /// stored; when fewer than 0.2 s of it remain, the time counter drops below zero and the
        /// next call schedules the follow-up at the exact end on the audio clock.
        /// </summary>
        public virtual void PlayLoopSound()
        {
            if (LoopingAudio != null && LoopingAudio.enabled && LoopingAudio.numberClips > 0 && (!LoopingAudio.PlaysDelayed || (currentTimeInOperation > LoopingAudio.delayRatio * duration)))
            {
                if (!hasPlayedLoop)
                {
                    hasPlayedLoop = true;

                    // A negative counter means a follow-up is due. For example, with a 1.0 s clip
                    // the counter at 0.81 becomes -0.19, and the next clip is scheduled at the
                    // previous start plus 1.0.
                    if (previousLoopTime < 0.0f)
                    {
                        double startDsp = previousLoopDsp + loopSoundLength;
                        loopSoundLength = PlaySoundLength(player.audioSource, LoopingAudio.clipsToChooseFrom, LoopingAudio, startDsp);
                        previousLoopDsp = startDsp;
                    } else
                    {
                        loopSoundLength = PlaySoundLength(player.audioSource, LoopingAudio.clipsToChooseFrom, LoopingAudio);
                        previousLoopDsp = AudioSettings.dspTime;
                    }
                }
                previousLoopTime += Time.deltaTime;
                // Without the loop setting, the clip plays once and is never rescheduled.
                if (LoopingAudio.loop && previousLoopTime > loopSoundLength - 0.2f)
                {
                    previousLoopTime -= (float)loopSoundLength;
                    hasPlayedLoop = false;
                }

            }
        }

        /// <summary>
        /// Tracks the animation's phase within one cycle, from 0 to 1, and plays a footstep
        /// whenever the phase crosses a value in soundStepPositions while the body is moving.
        /// </summary>
        public virtual  void PlaySteps()
        {
            // If the pacing clip is not playing, the phase resets to the start of a cycle.
            if (!player.model_animation.IsPlaying(animations[animationToCheck].name))
            {
                currentStepTimer = 0;
                previousStepTime = 0;
            } else
            {
                // The phase advance per tick: a 1 s clip at speed 2 with dt 0.02 moves 0.04.
                currentStepTimer = (Time.deltaTime * player.speedFactor * animationsSpeeds[animationToCheck]) / animations[animationToCheck].length;
            }
            // When nearly stationary, the phase freezes, so no steps sound.
            if (player.RigidBody.velocity.magnitude > 0.1f)
            {
                float currentStepTime = previousStepTime + currentStepTimer;
                // Both values wrap together, so crossings just past 0 still register: a previous
                // 0.98 plus 0.04 gives 0.02 with a previous of -0.02, and a step at 0.0 fires.
                if (currentStepTime > 1.0f)
                {
                    currentStepTime -= 1;
                    previousStepTime -= 1;
                }
                if (soundStepPositions != null  && soundStepPositions.Length > 0)
                {
                    foreach (float f in soundStepPositions)
                    {
                        float timePoint = (float)f;
                        if (currentStepTime > timePoint && previousStepTime < timePoint)
                        {
                            PlaySound(player.audioSource, MainAudioController.GetStep(player.soundSize, player.lastGroundTouched), stepVolume);
                        }
                    }
                }
                previousStepTime = currentStepTime;
            }
        }
        /// <summary>
        /// Picks a random clip from the setting's choices; both pitch and volume follow the
        /// setting's random values and the global sound volume.
        /// </summary>
        public void PlaySound(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings)
        {
            int rand = UnityEngine.Random.Range(0, clips.Length);
            AudioClip clipToPlay = clips[rand];
            // This avoids playing the same clip twice in a row by taking a neighbour; with a
            // single clip the repeat stays.
            if (clipToPlay == previouslyPlayed)
            {
                if (rand - 1 >= 0)
                {
                    clipToPlay = clips[rand - 1];
                }
                else if (rand + 1 < clips.Length)
                {
                    clipToPlay = clips[rand + 1];
                }
            }
            previouslyPlayed = clipToPlay;
            source.loop = false;
            source.pitch = player.speedFactor * settings.RandomPitch;
            float volume = settings.RandomVolume * MainAudioController.ModSoundVolume;
            source.PlayOneShot(clipToPlay, volume);
        }

        /// <summary>
        /// The same as PlaySound, but it returns the chosen clip's length so the caller can time a
        /// follow-up.
        /// </summary>
        public float PlaySoundLength(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings)
        {
            int rand = UnityEngine.Random.Range(0, clips.Length);
            AudioClip clipToPlay = clips[rand];
            if (clipToPlay == previouslyPlayed)
            {
                if (rand - 1 >= 0)
                {
                    clipToPlay = clips[rand - 1];
                }
                else if (rand + 1 < clips.Length)
                {
                    clipToPlay = clips[rand + 1];
                }
            }
            previouslyPlayed = clipToPlay;
            source.loop = false;
            source.pitch = player.speedFactor * settings.RandomPitch;
            float volume = settings.RandomVolume * MainAudioController.ModSoundVolume;
            source.PlayOneShot(clipToPlay, volume);

            return clipToPlay.length;
        }


        /// <summary>
        /// The scheduled variant assigns the clip and volume to the source itself, since
        /// PlayScheduled plays source.clip instead of a one-shot.
        /// </summary>
        public float PlaySoundLength(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings, double timeToPlay)
        {
            int rand = UnityEngine.Random.Range(0, clips.Length);
            AudioClip clipToPlay = clips[rand];
            if (clipToPlay == previouslyPlayed)
            {
                if (rand - 1 >= 0)
                {
                    clipToPlay = clips[rand - 1];
                }
                else if (rand + 1 < clips.Length)
                {
                    clipToPlay = clips[rand + 1];
                }
            }
            previouslyPlayed = clipToPlay;
            source.loop = false;
            source.pitch = player.speedFactor * settings.RandomPitch;
            float volume = settings.RandomVolume * MainAudioController.ModSoundVolume;

            source.clip = clipToPlay;
            source.volume = volume;
            source.PlayScheduled(timeToPlay);

            return clipToPlay.length;
        }

        /// <summary>
        /// Like the settings-based PlaySound, with vol as an extra volume multiplier; it leaves
        /// source.loop as it is.
        /// </summary>
        public void PlaySound(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings, float vol)
        {
            int rand = UnityEngine.Random.Range(0, clips.Length);
            if (rand == clips.Length) rand = clips.Length - 1;
            AudioClip clipToPlay = clips[rand];
            if (clipToPlay == previouslyPlayed)
            {
                if (rand - 1 >= 0)
                {
                    clipToPlay = clips[rand - 1];
                }
                else if (rand + 1 < clips.Length)
                {
                    clipToPlay = clips[rand + 1];
                }
            }
            previouslyPlayed = clipToPlay;
            source.pitch = player.speedFactor * settings.RandomPitch;
            float volume = settings.RandomVolume * MainAudioController.ModSoundVolume * vol;
            source.PlayOneShot(clipToPlay, volume);
        }

        /// <summary>
        /// Used for footsteps: an empty clip array plays nothing, and pitch follows only the speed
        /// factor, with no random variation.
        /// </summary>
        public void PlaySound(AudioSource source, AudioClip[] clips, float vol)
        {
            if (clips.Length > 0)
            {
                int rand = UnityEngine.Random.Range(0, clips.Length);
                if (rand == clips.Length) rand = clips.Length - 1;
                AudioClip clipToPlay = clips[rand];
                if (clipToPlay == previouslyPlayed)
                {
                    if (rand - 1 >= 0)
                    {
                        clipToPlay = clips[rand - 1];
                    }
                    else if (rand + 1 < clips.Length)
                    {
                        clipToPlay = clips[rand + 1];
                    }
                }
                previouslyPlayed = clipToPlay;
                source.pitch = player.speedFactor;
                source.PlayOneShot(clipToPlay, MainAudioController.ModSoundVolume * vol);
            }
        }
        #endregion

        #region BlockerStuff
        /// <summary>
        /// Makes the blockers' colliders solid by turning off isTrigger; DeActivateBlockers turns
        /// it back on.
        /// </summary>
        public void ActivateBlockers()
        {
            if (player.GetComponentsInChildren<HitBlocker>() != null)
            {
                var blockers = player.model.GetComponentsInChildren<HitBlocker>();
                foreach (HitBlocker b in blockers)
                {
                    b.blockerActive = true;
                    var cols = b.GetComponents<Collider>();
                    foreach (Collider c in cols)
                    {
                        c.isTrigger = false;
                    }
                }
            }
        }

        public void DeActivateBlockers()
        {
            if (player.GetComponentsInChildren<HitBlocker>() != null)
            {
                var blockers = player.GetComponentsInChildren<HitBlocker>();
                foreach (HitBlocker b in blockers)
                {
                    b.blockerActive = false;
                    var cols = b.GetComponents<Collider>();
                    foreach (Collider c in cols)
                    {
                        c.isTrigger = true;
                    }
                }
            }
        }
        #endregion

        #region State Functions

        /// <summary>
        /// The empty hooks called at fixed points of the lifecycle: Awake, SetState, UpdateState,
        /// UpdateDraw and EndState.
        /// </summary>
        public virtual void AwakeBehaviour()
        {

        }
        public virtual void SetBehaviour()
        {
        }

        public virtual void UpdateBehaviour()
        {
        }

        public virtual void UpdateAnimation()
        {

        }
        public virtual void EndBehaviour()
        {
        }
        #endregion

        #region Collision Callbacks
        /// <summary>
        /// Reached only through PassCollision and its siblings, so only while the state is active.
        /// </summary>
        public virtual void GroundCollision(Collision collision)
        {
        }

        public virtual void GroundCollisionStay(Collision collision)
        {
        }

        public virtual void GroundCollisionExit(Collision collision)
        {
        }
        public virtual void EnemyCollision(Collision collision)
        {
        }

        public virtual void EnemyCollisionStay(Collision collision)
        {
        }

        public virtual void EnemyCollisionExit(Collision collision)
        {
        }
        #endregion

        #region Check Callbacks
        /// <summary>
        /// Lets a subclass refuse entry; EclipseController uses it to choose between override
        /// states.
        /// </summary>
        public virtual bool CheckSet()
        {
            return true;
        }

        public virtual void HitByAttack()
        {
        }

        public virtual void HitByEnemy(Enemy_CharacterController enemy)
        {
        }

        /// <summary>
        /// Delegates to the part set through SetPart, so SetPart must have run before any hit is
        /// reported.
        /// </summary>
        public virtual int AttackHit(Enemy_CharacterController enemy)
        {
            return statePart.AttackHit(enemy);
        }

        public virtual int AttackHit(Enemy_Shot shot)
        {
            return statePart.AttackHit(shot);
        }

        public virtual void AttackAfterHit(Enemy_CharacterController enemy)
        {
        }

        public virtual void EnemyHurt(Enemy_CharacterController enemy, int damage, bool dead = false)
        {
           
        }

        public virtual void AttackBlocked()
        {

        }

        /// <summary>
        /// Returns whether walkable ground lies under the capsule, and updates currentNormal and
        /// upDir as a side effect.
        /// </summary>
        public bool CheckGround()
        {
            
            RaycastHit hit;
            // The cast uses half the capsule radius; it starts one radius above the capsule centre
            // along currentNormal and travels down through the bottom plus groundSkinCheck.
            float radius = player.CapCollider.radius / 2;
            if (Physics.SphereCast(player.transform.position + (player.CapCollider.center.y * player.currentNormal) + player.CapCollider.radius * player.currentNormal,
                radius, -player.currentNormal, out hit,
                (player.CapCollider.height / 2) + player.CapCollider.radius - (radius)+ (CharacterState.groundSkinCheck), groundLayerMask))
            {
                // Walkable means the hit normal is within maxSlope of gravityVector, which also
                // serves as the fallback normal in every other branch.
                if (Vector3.Angle(hit.normal, player.gravityVector) <= CharacterState.maxSlope)
                {
                    // The normal is refined with a line from half a unit up down to the player's
                    // origin; if the refined normal is too steep, gravityVector is used instead.
                    Vector3 normal = GetGroundNormal(transform.position, transform.position + transform.up / 2);
                    if (Vector3.Angle(normal, player.gravityVector) <= maxSlope)
                    {
                        player.currentNormal = normal;
                    } else
                    {
                        player.currentNormal = player.gravityVector;
                    }
                    upDir = player.gravityVector;
                    return true;
                }
                else
                {
                    upDir = player.gravityVector;
                    player.currentNormal = player.gravityVector;
                    return false;
                }
            }
            upDir = player.gravityVector;
            player.currentNormal = player.gravityVector;
            return false;
        }

        /// <summary>
        /// Casts from the capsule centre through point and groundSkinCheck beyond it; Vector3.zero
        /// means no hit, and callers must treat it as such. A point 1 unit away is tested over 1.15
        /// units.
        /// </summary>
        public Vector3 GetGroundNormal(Vector3 point)
        {
            RaycastHit hit;
            Vector3 from = player.transform.position + player.CapCollider.center.y * player.currentNormal;
            Vector3 to = point - from;
            Vector3 offset = point - from;
            offset.Normalize();
            offset *= CharacterState.groundSkinCheck;
            to += offset + from;
            if (Physics.Linecast(from, to, out hit, groundLayerMask))
            {
                return hit.normal;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// The same test from a given origin, extended ten times further past the point.
        /// </summary>
        public Vector3 GetGroundNormal(Vector3 point, Vector3 from)
        {
            RaycastHit hit;
            Vector3 from2 = from;
            Vector3 to = point - from2;
            Vector3 offset = point - from2;
            offset.Normalize();
            offset = offset * CharacterState.groundSkinCheck * 10;
            to += offset + from2;
            if (Physics.Linecast(from2, to, out hit, groundLayerMask))
            {
                return hit.normal;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Sweeps a sphere of a quarter capsule radius from `from` to point and returns the first
        /// ground contact, or Vector3.zero if there is none.
        /// </summary>
        public Vector3 CheckCollision(Vector3 point, Vector3 from)
        {
            RaycastHit hit;
            Vector3 origin = from;
            Vector3 end = point;
            if (Physics.SphereCast(origin, player.CapCollider.radius / 4, end - origin, out hit, (end - origin).magnitude, groundLayerMask))
            {
                return hit.point;
            }
            return Vector3.zero;
        }

        #endregion

        #region Collision Pass
        /// <summary>
        /// Routes Unity collision events to the typed hooks of the active state only; the three
        /// scenery layers count as ground, Enemies counts as enemy, and all other layers are
        /// dropped.
        /// </summary>
        public void PassCollision(Collision collision)
        {
            if (activeState)
            {

                if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery") ||
                    collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements") || 
                    collision.gameObject.layer == LayerMask.NameToLayer("PlayerOnlyCollidable"))
                {
                    GroundCollision(collision);
                }
                else if (collision.gameObject.layer == LayerMask.NameToLayer("Enemies"))
                {
                    EnemyCollision(collision);
                }
            }
        }

        public void PassCollisionStay(Collision collision)
        {
            if (activeState)
            {
                if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery") || 
                    collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements") || 
                    collision.gameObject.layer == LayerMask.NameToLayer("PlayerOnlyCollidable"))
                {
                    GroundCollisionStay(collision);
                }
                else if (collision.gameObject.layer == LayerMask.NameToLayer("Enemies"))
                {
                    EnemyCollisionStay(collision);
                }
            }
        }

        public void PassCollisionExit(Collision collision)
        {
            if (activeState)
            {
                if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery") || 
                    collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements") || 
                    collision.gameObject.layer == LayerMask.NameToLayer("PlayerOnlyCollidable"))
                {
                    GroundCollisionExit(collision);
                }
                else if (collision.gameObject.layer == LayerMask.NameToLayer("Enemies"))
                {
                    EnemyCollisionExit(collision);
                }
            }
        }
        #endregion
    }
