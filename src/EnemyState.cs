/*
 * Base behaviour for one enemy state: it times the state, drives its animations, particles,
 * attacks, sounds and ground checks, and gives subclasses empty hooks to fill in. SetState enters
 * the state and binds the controlling enemy, UpdateState advances the state's clock and ends it
 * once duration runs out, UpdateDraw and LateUpdateDraw handle per-frame visuals, and EndState
 * tears everything down. The ground layer masks are static and so shared by every state instance,
 * while the ground-check cache and the sound flags are per instance and reset on each update or
 * entry.
 */
using UnityEngine;


//Base for all enemy states




public class EnemyState : MonoBehaviour {
    public string uniqueName;
    public StateType type;

    //What state component are we in? Like the hitbox? The Hurtbox? The Collider? The Model? The Weapon?
    protected EnemyPart statePart;

    public Transform target;

    /// <summary>
    /// Each entry is a start and end fraction of the state's duration; e.g. (0.2, 0.5) with
    /// duration 2 makes the enemy invulnerable while the state's clock is strictly between 0.4 and
    /// 1.0.
    /// </summary>
    public Vector2[] invulnerabilityThresholds;
    public Vector2[] uninterruptibilityThresholds;

    //Attacks which are activated in this state
    public EnemyAttack[] attacks;
    public AnimationClip[] animations;

    /// <summary>
    /// Rebuilt on each SetState; holds the playback speed per clip before speedFactor is applied.
    /// </summary>
    public float[] animationsSpeeds;

    /// <summary>
    /// Measured in the state's own clock, which advances by deltaTime times speedFactor; a value of
    /// zero or below means UpdateState never ends the state by itself.
    /// </summary>
    public float duration = -1.0f;
    /// <summary>
    /// How many times the clips should play over the duration; e.g. a 1.5 s clip with 2 loops over
    /// a 3 s duration gets speed 1.0.
    /// </summary>
    public float animationLoops = 1f;

    //Visual and Physical effects which play in this state
    public ParticleSystem[] particles;
    public bool autoPlaceParticles = true;

    //This is used to allow particles to be better handled from a trigger aspect, i.e. stuff that needs to be enabled and disabled alot(EnemyOnDeath_Trigger)
    [SerializeField] private Pool.ParticlePool particlesPool;
    //This is used to specify the parent of the particles created by particlesPool. If this is left empty, the particles will get the enemy as a parent.
    [SerializeField] private Transform particleParent;

    public bool canInterrupt = true; 

    public float crossFadeSpeed = 0.2f;
    public bool activeState;

    /// <summary>
    /// Model rotation from the last LateUpdateDraw, the start point of the next frame's smoothing.
    /// </summary>
    public Quaternion previousRot = Quaternion.identity;

    public float currentTimeInOperation;

    public Vector3 moveDir;
    public Vector3 upDir;
    public Vector3 currentNormal;

    /// <summary>
    /// Multiplied by deltaTime as the Lerp/Slerp factor, so at 60 fps each frame moves about a
    /// third of the way toward the target rotation.
    /// </summary>
    public static float directionInterpolation = 20f;
    public static float moveThreshold = 0.05f;
    public static float healthFlashDuration = 1f;

    /// <summary>
    /// Static, so every SetState overwrites these with the entering enemy's masks for all states.
    /// </summary>
    public static LayerMask groundLayerMask;
    public static LayerMask inverseGroundLayerMask;

    public static float groundSkinCheck = 0.05f;
    public static float maxSlope = 40f;

    public Enemy_CharacterController enemy;

    public StateAudioEditor.StateAudioSetting StartAudio;
    public StateAudioEditor.StateAudioSetting LoopingAudio;
    public StateAudioEditor.StateAudioSetting EndAudio;

    /// <summary>
    /// Reset by SetSounds on entry so each sound plays at most once per pass through the state, the
    /// loop flag being cleared again by PlayLoopSound for repeats.
    /// </summary>
    bool hasPlayedStart = false;
    bool hasPlayedLoop = false;
    bool hasPlayedEnd = false;

    public float standardValuation;

    int previousHealth = 0;

    /// <summary>
    /// Per-frame cache shared by CheckGround and CheckGroundThin; UpdateState clears the flag
    /// first, so the first check in a frame decides the result for both.
    /// </summary>
    bool previousGroundCheck = false;
    bool groundCheckedThisFrame = false;

    /// <summary>
    /// previousLoopTime counts seconds into the current loop clip and goes negative after a wrap;
    /// the dsp fields hold the scheduled start and length of the last loop clip.
    /// </summary>
    float previousLoopTime = 0;
    double loopSoundLength = 0;
    double previousLoopDsp = 0;


    //Normalized positions within the animation cycle at which a step sound plays.
    public float[] soundStepPositions;
    public float stepVolume = 1f;
    /// <summary>
    /// Fraction of the walk cycle reached on the last frame, compared with soundStepPositions to
    /// detect crossings.
    /// </summary>
    float previousStepTime = 0;
    /// <summary>
    /// Index into animations of the clip whose playback drives step sounds.
    /// </summary>
    protected int animationToCheck = 0;

    float currentStepTimer = 0;

    /// <summary>
    /// Shared by every PlaySound variant, so start, loop, end and step sounds all avoid repeating
    /// whatever this state played last.
    /// </summary>
    private AudioClip previouslyPlayed;

    public enum StateType
    {
        WALK,
        HIT_STUN,
        KNOCKED_DOWN,
        ATTACK,
        DEATH,
        FALL,
        SPAWN,
        AIRTHROW,
        AIRHIT_STUN,
        OTHER
    }

    public void SetPart( EnemyPart p )
    {
        statePart = p;
    }

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Subclass setup runs before any attack gets its own AwakeAttack call.
        AwakeBehaviour();
        for(int i = 0; i < attacks.Length; i++)
        {
            attacks[i].AwakeAttack();
        }
    }

    //When the Enemy enters a state, this function sets up all the variables present in the state's animations.
    public virtual void SetState(Enemy_CharacterController en)
    {
        // Speed is loops times clip length over duration, made positive; with duration -1, a 1.5 s
        // clip and one loop it becomes 1.5.
        animationsSpeeds = new float[animations.Length];
        enemy = en;
        groundLayerMask = enemy.groundLayerMask;
        inverseGroundLayerMask = enemy.inverseGroundLayerMask;
        currentTimeInOperation = 0.0f;
        activeState = true;
        for (int i = 0; i < animations.Length; i++)
        {
            animationsSpeeds[i] = animationLoops * animations[i].length / duration;
            if(animationsSpeeds[i] < 0)
            {
                animationsSpeeds[i] *= -1;
            }
            enemy.model_animation[animations[i].name].speed = animationsSpeeds[i] * enemy.speedFactor;
        }

        // SetBehaviour runs after speeds and the enemy are bound but before the first clip starts,
        // so subclasses can adjust both.
        SetBehaviour();

        // Animation.Stop also rewinds the clip, so re-entering a state restarts its first clip
        // from the beginning instead of cross-fading into its old time.
        if (enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
        {
            enemy.model_animation.Stop(animations[0].name);
        }

        // The fade time is divided by speedFactor so a faster enemy also blends faster.
        enemy.model.GetComponent<Animation>().CrossFade(animations[0].name, crossFadeSpeed * (1f/enemy.speedFactor));
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i])
            {
                // Auto-placed particles are moved to the enemy, pointed with forward along the
                // current upDir, and parented to this state; EndState unparents them again.
                if (autoPlaceParticles)
                {
                    particles[i].transform.position = enemy.transform.position;
                    particles[i].transform.rotation = Quaternion.LookRotation(upDir, moveDir);
                    particles[i].transform.parent = this.transform;
                }
                // Clearing and a tiny pre-simulation restart each system from an empty state on
                // every entry.
                particles[i].Clear();
                particles[i].Simulate(0.0005f, true);
                particles[i].Play();
            }
           
        }

        // Pooled particles go under particleParent when one is set, otherwise under the enemy's
        // transform.
        if (particlesPool != null)
        {
            if (particleParent)
            {
                particlesPool.Play(particleParent);
            }
            else
            {
                particlesPool.Play(enemy.transform);
            }
            
        }

        for(int i = 0; i < attacks.Length; i++)
        {
            attacks[i].enabled = true;
            attacks[i].SetAttack(enemy);
        }

        // Only attack states with a positive duration report to Combat_Director, passing the
        // duration scaled by speedFactor.
        if(type == StateType.ATTACK && duration > 0)
        {
            Combat_Director.AttackBegan(duration * enemy.speedFactor);
        }

        //When the state is set, reset the sounds played for it
        SetSounds();
        //And then play the start sound that we've just set
        PlayStartSound();
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Re-applies every clip speed each frame so changes to speedFactor take effect mid-state.
    /// </summary>
    public virtual void UpdateDraw()
    {

        if (activeState)
        {
            for (int i = 0; i < animations.Length; i++)
            {
                enemy.model_animation[animations[i].name].speed = animationsSpeeds[i] * enemy.speedFactor;
            }
            UpdateHealthFeedback();
            UpdateAnimation();
        }
    }

    /// <summary>
    /// The model follows the enemy's position every frame even when inactive, but its rotation only
    /// eases toward the enemy's facing while the state is active.
    /// </summary>
    public virtual void LateUpdateDraw()
    {
        enemy.model.position = enemy.transform.position;
        if (activeState){ 
            Vector3 faceDir = enemy.transform.forward;
            Vector3 upDir = enemy.transform.up; 
            enemy.model.rotation = Quaternion.Lerp(previousRot, Quaternion.LookRotation(faceDir, upDir), directionInterpolation * Time.deltaTime);
            previousRot = enemy.model.rotation;
        }
    }

    /// <summary>
    /// Up blends from the enemy's current up toward the upDir from ground checks; the body turns
    /// only when moveDir exceeds moveThreshold, and OrthoNormalize makes the facing perpendicular
    /// to that up first.
    /// </summary>
    protected virtual void UpdateRotation()
    {
        Vector3 faceDir = moveDir;
        Vector3 upDir = this.upDir;
        if (Vector3.Angle(this.upDir, transform.up) > 0 && activeState)
        {
            upDir = Vector3.Slerp(enemy.transform.up, this.upDir, directionInterpolation * Time.deltaTime);
        }
        if (moveDir.magnitude > moveThreshold && activeState)
        {
            upDir.Normalize();
            faceDir.Normalize();
            Vector3.OrthoNormalize(ref upDir, ref faceDir);
            enemy.transform.rotation = Quaternion.Lerp(enemy.transform.rotation, Quaternion.LookRotation(faceDir, upDir), directionInterpolation * Time.deltaTime);
        }
    }

    /// <summary>
    /// Order matters: the ground cache is cleared before UpdateBehaviour can call CheckGround, and
    /// the invulnerability and interruptibility flags are set before subclass logic reads them.
    /// </summary>
    public void UpdateState()
    {
        groundCheckedThisFrame = false;
        if (activeState) {
            currentTimeInOperation += Time.deltaTime * enemy.speedFactor;
            bool wasInvulnerable = false;

            //If we cross any of the invulnerability thresholds the enemy becomes invulnerable
            foreach(Vector2 thresh in invulnerabilityThresholds)
            {
                // Bounds are strict and scale by the absolute duration, so a -1 duration uses 1
                // second per unit fraction.
                if(currentTimeInOperation > thresh.x * Mathf.Abs(duration) && currentTimeInOperation < thresh.y * Mathf.Abs(duration))
                {
                    wasInvulnerable = true;
                }
            }
            if(wasInvulnerable)
            {
                enemy.invulnerable = true;
            }
            else
            {
                enemy.invulnerable = false;
            }

            //If we cross any of the uninterruptability thresholds the enemy becomes immune to hitstuns
            //This section looks a liittle counter intuitive since the value we get is the enemy is "interruptible", or the opposite of "uninterruptible"
            {
                bool wasInterruptable = true;
                foreach (Vector2 thresh in uninterruptibilityThresholds)
                {
                    // A negative duration uses 1 here too, but zero stays zero and makes every
                    // window empty.
                    float dur = duration;
                    if (duration < 0)
                    {
                        dur = 1.0f;
                    }
                    if (currentTimeInOperation > thresh.x * dur && currentTimeInOperation < thresh.y * dur)
                    {
                        wasInterruptable = false;
                    }
                }
                if (wasInterruptable)
                {
                    enemy.interruptible = true;
                }
                else
                {
                    enemy.interruptible = false;
                }

                //Update behaviour is called
                UpdateBehaviour();

                //Sound goes brrrr
                if (!hasPlayedStart)
                {
                    PlayStartSound();
                }
                PlayLoopSound();
                PlaySteps();

                for (int i = 0; i < attacks.Length; i++)
                {
                    // Attacks get the state's progress as a fraction of duration, e.g. 0.5 halfway
                    // through.
                    attacks[i].UpdateAttack(currentTimeInOperation / duration);
                }

                //If we've got this far, we haven't been hit, and the only other way to get out is by completing the state
                if (currentTimeInOperation >= duration && duration > 0)
                {
                    // The state can switch here and UpdateRotation still runs for this state in
                    // the same frame afterwards.
                    SetNextState();
                }
                UpdateRotation();
            }
        }
    }

    /// <summary>
    /// Runs when the timed duration finishes; subclasses override it to chain to another state.
    /// </summary>
    public virtual void SetNextState()
    {
        //For simple enemies who only do attack cycles, the default is to go back to the "Walk" or idle state
        enemy.SetWalk();
    }

    /// <summary>
    /// Removes every state invulnerability and uninterruptibility modifier found on the enemy,
    /// whatever added it, then stops particles, ends attacks, plays the end sound and finally runs
    /// EndBehaviour.
    /// </summary>
    public virtual void EndState()
    {
        Enemy_StateInvulnerability_Modifier[] stInvMods = enemy.GetComponents<Enemy_StateInvulnerability_Modifier>();
        foreach(Enemy_StateInvulnerability_Modifier m in stInvMods)
        {
            enemy.RemoveModifier(m);
        }

        Enemy_StateUninterruptibility_Modifier[] stInrMods = enemy.GetComponents<Enemy_StateUninterruptibility_Modifier>();
        foreach (Enemy_StateUninterruptibility_Modifier m in stInrMods)
        {
            enemy.RemoveModifier(m);
        }
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i])
            {
                particles[i].Stop();
                if (autoPlaceParticles)
                {
                    particles[i].transform.parent = null;
                }
            }
            
        }
        for (int i = 0; i < attacks.Length; i++)
        {
            attacks[i].SetAttackEnd(enemy);
            attacks[i].enabled = false;

        }
        PlayEndSound();
        EndBehaviour();
    }

    /// <summary>
    /// Blockers turned on here have non-trigger colliders, so they physically stop contacts instead
    /// of only reporting them.
    /// </summary>
    protected void ActivateBlockers()
    {
        HitBlocker[] blockers = enemy.model.GetComponentsInChildren<HitBlocker>();
        foreach (HitBlocker b in blockers)
        {
            b.blockerActive = true;
            Collider[] cols = b.GetComponents<Collider>();
            foreach (Collider c in cols)
            {
                c.isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Only blockers marked deactivatable are switched off; the rest stay solid.
    /// </summary>
    protected void DeActivateBlockers()
    {
        HitBlocker[] blockers = enemy.model.GetComponentsInChildren<HitBlocker>();
        foreach (HitBlocker b in blockers)
        {
            if (b.deactivatable)
            {
                b.blockerActive = false;
                Collider[] cols = b.GetComponents<Collider>();
                foreach (Collider c in cols)
                {
                    c.isTrigger = true;
                }
            }
        }
    }

    /// <summary>
    /// Needs the state object to be a direct child of the enemy's GameObject.
    /// </summary>
    public virtual void InitializeBehaviour()
    {
        enemy = transform.parent.GetComponent<Enemy_CharacterController>();
    }

    //Anything that needs to run in the awake function goes in here
    public virtual void AwakeBehaviour()
    {

    }

    //Anything that needs to run on entry of the state goes in here
    public virtual void SetBehaviour()
    {

    }

    //Anything that needs to update every frame of the state goes in here
    public virtual void UpdateBehaviour()
    {

    }

    //Used for behaviour that runs every frame regardless of if the enemy is in an active state (Like their animations, or a simplified update function)
    public virtual void UpdateAnimation()
    {

    }

    //Anything that needs to run on exit of the state goes in here
    public virtual void EndBehaviour()
    {

    }

    //What should happen when the enemy is on the ground?
    public virtual void GroundCollision(Collision collision)
    {

    }

    public virtual void GroundCollisionStay(Collision collision)
    {

    }

    public virtual void GroundCollisionExit(Collision collision)
    {

    }

    //DEVELOPMENT & BALANCING
    public virtual float ValueState()
    {
        return 0;
    }

    //What should happen when this state's enemy collides with the player?
    public virtual void PlayerCollision(Collision collision)
    {

    }

    public virtual void PlayerCollisionStay(Collision collision)
    {

    }

    public virtual void PlayerCollisionExit(Collision collision)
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

    public virtual void HitByAttack()
    {

    }

    public virtual int AttackHit(Player_CharacterController player)
    {

        return 0;
    }

    public virtual int AttackHit(Enemy_CharacterController player)
    {
        return 0;
    }

    public virtual void AttackBlocked()
    {

    }

    /// <summary>
    /// Between 0 and 25% health the colour pulses between white and a pale red with period
    /// healthFlashDuration times four times the health fraction, floored at 0.2; e.g. 10/100 health
    /// gives a 0.4 s pulse and 2/100 a 0.2 s pulse.
    /// </summary>
    protected void UpdateHealthFeedback()
    {
        //This section creates both a health meter, and an "On Death" flash thats stronger when the enemy is low on health.//Both are intended to be lower priority feedback options than the hit indicator
        float healthPercentage = ((float)enemy.currentHealth / enemy.maxHealth);
        if (healthPercentage < 0.25f && healthPercentage > 0f)
        {
            healthPercentage *= 4;
            if (healthPercentage < 0.2f)
            {
                healthPercentage = 0.2f;
            }
            float flashDuration = healthFlashDuration * healthPercentage;
            flashDuration = (Mathf.Sin(Mathf.PI * 2f * (enemy.timeInExecution / flashDuration)) + 1) / 2f;
            Color colorToSet = Color.Lerp(Color.white, new Color(1.0f, 0.5f, 0.5f, 1f), flashDuration);
            enemy.SetMaterialColor(colorToSet);
        }
        else if (healthPercentage <= 0f)
        {
            enemy.SetMaterialColor(Color.white);
        }
        else
        {
            // Above 25%, the colour is reset to white only on frames where health has risen since
            // the last call.
            if (previousHealth < enemy.currentHealth && (((float)enemy.currentHealth / enemy.maxHealth > 0.25f)))
            {
                enemy.SetMaterialColor(Color.white);
            }
        }
        previousHealth = enemy.currentHealth;
    }

    /// <summary>
    /// Casts with half the capsule radius, at most once per frame.
    /// </summary>
    public virtual bool CheckGround()
    {
        if (!groundCheckedThisFrame)
        {
            groundCheckedThisFrame = true;
            previousGroundCheck = CheckGround(enemy.CapCollider.radius / 2);
        }
        return previousGroundCheck;
    }
    /// <summary>
    /// Casts with a quarter of the capsule radius, but returns the cached value if CheckGround
    /// already ran this frame.
    /// </summary>
    public virtual bool CheckGroundThin()
    {
        if (!groundCheckedThisFrame)
        {
            groundCheckedThisFrame = true;
            previousGroundCheck = CheckGround(enemy.CapCollider.radius / 4);
        }
        return previousGroundCheck;
    }

    //Auxilliary functions
    public virtual bool CheckGround(float rad)
    {
        // The sphere starts half the capsule height along currentNormal and travels against it for
        // half the height plus groundSkinCheck, so it only reaches just past the capsule's base;
        // currentNormal set here steers the next cast.
        RaycastHit rayhit;
        float radiusDiff = rad;
        if (Physics.SphereCast(enemy.transform.position + enemy.CapCollider.height / 2 * currentNormal, radiusDiff, -currentNormal, out rayhit, enemy.CapCollider.height / 2 + groundSkinCheck, groundLayerMask))
        {
            // A second ray from half a unit above the state's transform gives the surface normal
            // at the sphere's hit point; a zero normal from a miss is rejected below.
            Vector3 slopeNormal = GetGroundNormal(rayhit.point, transform.position + transform.up / 2 );
            // Surfaces within maxSlope degrees of gravityVector count as ground; steeper ones and
            // misses reset both upDir and currentNormal to gravityVector.
            if (Vector3.Angle(slopeNormal, enemy.gravityVector) <= maxSlope && slopeNormal != Vector3.zero)
            {
                currentNormal = slopeNormal;
                if (!enemy.adjustUpToNormal)
                {
                    upDir = enemy.gravityVector;
                }
                else
                {
                    upDir = slopeNormal;
                }

                return true;
            }
            else
            {
                upDir = enemy.gravityVector;
                currentNormal = enemy.gravityVector;
                return false;
            }
        }
        else
        {
            upDir = enemy.gravityVector;
            currentNormal = enemy.gravityVector;
            return false;
        }
    }

    /// <summary>
    /// The ray runs from `from` to `point` extended by groundSkinCheck along the same direction so
    /// it reaches the surface; returns Vector3.zero on a miss.
    /// </summary>
    protected Vector3 GetGroundNormal(Vector3 point, Vector3 from)
    {
        RaycastHit hit;
        Vector3 rayFrom = from;
        Vector3 rayDir = point - rayFrom;
        Vector3 checkThreshold = (point - rayFrom);
        checkThreshold.Normalize();
        checkThreshold = checkThreshold * groundSkinCheck;
        rayDir = rayDir + checkThreshold + rayFrom;
        if (Physics.Linecast(rayFrom, rayDir, out hit, groundLayerMask))
        {
            return hit.normal;
        }
        else
            return Vector3.zero;
    }

    /// <summary>
    /// Sweeps a sphere of the capsule radius from `from` to `point` against ground layers; returns
    /// the hit point or Vector3.zero on a miss, which cannot be told apart from a hit at the
    /// origin.
    /// </summary>
    Vector3 CheckCollision(Vector3 point, Vector3 from)
    {
        RaycastHit hit;
        Vector3 rayFrom = from;
        Vector3 rayDir = point;
        if (Physics.SphereCast(rayFrom, enemy.CapCollider.radius, rayDir - rayFrom, out hit, (rayDir - rayFrom).magnitude, groundLayerMask))
        {
            return hit.point;
        }
        else
            return Vector3.zero;
    }

    /// <summary>
    /// Only an active state reacts; layer checks come before the enemy lookup, so anything on the
    /// scenery, movable or player layers never reaches EnemyCollision.
    /// </summary>
    public void PassCollision(Collision collision)
    {
        if (activeState)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery")
            || collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements"))
            {
                GroundCollision(collision);
            }
            else if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                PlayerCollision(collision);
            }
            else if (CombatSystem.GetEnemyController(collision.collider) != null )
            {
                EnemyCollision(collision);
            }
        }
    }

    /// <summary>
    /// Same routing as PassCollision, for ongoing contacts.
    /// </summary>
    public void PassCollisionStay(Collision collision)
    {
        if (activeState)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery")
            || collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements"))
            {
                GroundCollisionStay(collision);
            }
            else if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                PlayerCollisionStay(collision);
            }
            else if (CombatSystem.GetEnemyController(collision.collider) != null)
            {
                EnemyCollisionStay(collision);
            }
        }
    }

    /// <summary>
    /// Same routing as PassCollision, for contacts that end.
    /// </summary>
    public void PassCollisionExit(Collision collision)
    {
        if (activeState)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("CollidableScenery")
            || collision.gameObject.layer == LayerMask.NameToLayer("Movable_Elements"))
            {
                GroundCollisionExit(collision);
            }
            else if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                PlayerCollisionExit(collision);
            }
            else if (collision != null && CombatSystem.GetEnemyController(collision.collider) != null)
            {
                EnemyCollisionExit(collision);
            }
        }
    }

    //Audio Parenting Functions

    private void SetSounds()
    {
        // previousLoopTime returns to 0 so the first loop clip of a new entry plays at once
        // instead of being scheduled.
        hasPlayedStart = false;
        hasPlayedLoop = false;
        hasPlayedEnd = false;
        previousLoopTime = 0;
    }

    /// <summary>
    /// A delayed start sound waits until the clock passes delayRatio times duration; UpdateState
    /// keeps calling this until it has played.
    /// </summary>
    public void PlayStartSound()
    {
        if (!hasPlayedStart && StartAudio != null && StartAudio.enabled && StartAudio.numberClips > 0)
        {
            if (!StartAudio.PlaysDelayed || (currentTimeInOperation > (StartAudio.delayRatio * duration)))
            {
                {
                    hasPlayedStart = true;
                    PlaySound(enemy.audioSource, StartAudio.clipsToChooseFrom, StartAudio);
                }
            }
        }
    }

    /// <summary>
    /// Uses the audio source reached through statePart, so SetPart must have been called before the
    /// state ends.
    /// </summary>
    public virtual void PlayEndSound()
    {
        //Is end sound? Have we already played it?
        if (EndAudio != null && EndAudio.enabled && EndAudio.numberClips > 0 && !hasPlayedEnd)
        {
            hasPlayedEnd = true;

            AudioSource sourceToUse = statePart.enemy.audioSource;
            PlaySound(sourceToUse, EndAudio.clipsToChooseFrom, EndAudio);
        }
    }

    /// <summary>
    /// Near the end of each clip previousLoopTime wraps negative, and the next clip is scheduled on
    /// the DSP clock for when the last one ends; e.g. a 2 s clip wraps at 1.81 s to -0.19 and the
    /// next frame queues a clip about 0.2 s ahead.
    /// </summary>
    public virtual void PlayLoopSound()
    {
        if (LoopingAudio != null && LoopingAudio.enabled)
        {
            if (LoopingAudio.numberClips > 0)
            {
                if (!LoopingAudio.PlaysDelayed || (currentTimeInOperation > (LoopingAudio.delayRatio * duration)))
                {
                    if (!hasPlayedLoop)
                    {
                        hasPlayedLoop = true;
                        if (previousLoopTime < 0)
                        {
                            double startDsp = previousLoopDsp + loopSoundLength;
                            loopSoundLength = PlaySoundLength(enemy.audioSource, LoopingAudio.clipsToChooseFrom, LoopingAudio, startDsp);
                            previousLoopDsp = startDsp;
                        }
                        else
                        {
                            loopSoundLength = PlaySoundLength(enemy.audioSource, LoopingAudio.clipsToChooseFrom, LoopingAudio);
                            previousLoopDsp = AudioSettings.dspTime;
                        }
                    }

                    previousLoopTime += Time.deltaTime;
                    if (LoopingAudio.loop && previousLoopTime > (loopSoundLength - 0.2))
                    {
                        previousLoopTime -= (float)loopSoundLength;
                        hasPlayedLoop = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances a 0..1 cycle position by the clip's per-frame progress, e.g. 0.02 s at speed 2 on a
    /// 1 s clip adds 0.04, and plays a step for each position crossed; progress only counts while
    /// the rigidbody moves faster than 0.1.
    /// </summary>
    public virtual void PlaySteps()
    {
        if (!enemy.model_animation.IsPlaying(animations[animationToCheck].name))
        {
            currentStepTimer = 0;
            previousStepTime = 0;
        }
        else
        {
            currentStepTimer = Time.deltaTime * enemy.speedFactor * animationsSpeeds[animationToCheck] / animations[animationToCheck].length;
        }
        
        if(enemy.RigidBody.velocity.magnitude > 0.1f)
        {
            float currentStep = previousStepTime + currentStepTimer;
            if(currentStep > 1f)
            {
                // Wrapping both values by 1 keeps a crossing near 0 detectable; from 0.98 to 1.02
                // they become -0.02 and 0.02, so a step at 0.01 still plays.
                currentStep--;
                previousStepTime--;
            }
            if (soundStepPositions != null && soundStepPositions.Length > 0)
            {
                for(int i = 0; i < soundStepPositions.Length; i++)
                {
                    float soundPos = soundStepPositions[i];
                    if (currentStep > soundPos && previousStepTime < soundPos)
                    {
                        PlaySound(enemy.audioSource, MainAudioController.GetStep(enemy.soundSize, enemy.lastGroundTouched), stepVolume);
                    }
                }
                
            }
            previousStepTime = currentStep;
        }
    }

    /// <summary>
    /// Picks a random clip and, if it matches the last one played, takes the neighbour below or
    /// else above, e.g. with [A,B,C], last B and roll 1 it plays A; callers only reach this when
    /// numberClips is above zero.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings)
    {
        AudioClip sound;
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        // Keep the index inside the array, and avoid repeating the previously played clip
        if (randomIndex == clips.Length)
        {
            randomIndex = clips.Length - 1;
        }

        sound = clips[randomIndex];
        if (sound == previouslyPlayed)
        {
            if (randomIndex - 1 >= 0)
            {
                sound = clips[randomIndex - 1];
            }
            else if (randomIndex + 1 < clips.Length)
            {
                sound = clips[randomIndex + 1];
            }
        }

        previouslyPlayed = sound;
        // Pitch follows speedFactor, so faster enemies sound higher as well as quicker.
        source.pitch = enemy.speedFactor * settings.RandomPitch;
        float soundVol = (settings.RandomVolume * MainAudioController.ModSoundVolume);

        source.PlayOneShot(sound, soundVol);
    }

    /// <summary>
    /// Same choice as PlaySound, but turns looping off and returns the chosen clip's length so
    /// PlayLoopSound can time the next one.
    /// </summary>
    public float PlaySoundLength(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings)
    {
        AudioClip sound;
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        // Avoid repeating the previously played clip

        sound = clips[randomIndex];
        if (sound == previouslyPlayed)
        {
            if (randomIndex - 1 >= 0)
            {
                sound = clips[randomIndex - 1];
            }
            else if (randomIndex + 1 < clips.Length)
            {
                sound = clips[randomIndex + 1];
            }
        }

        previouslyPlayed = sound;
        source.loop = false;
        source.pitch = enemy.speedFactor * settings.RandomPitch;
        float soundVol = (settings.RandomVolume * MainAudioController.ModSoundVolume);

        source.PlayOneShot(sound, soundVol);

        return sound.length;
    }

    /// <summary>
    /// Unlike the one-shot versions, this replaces the source's clip and volume and starts it at
    /// the given DSP time, which lets loop clips join end to end.
    /// </summary>
    public float PlaySoundLength(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings, double timeToPlay)
    {
        AudioClip sound;
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        // Avoid repeating the previously played clip

        sound = clips[randomIndex];
        if (sound == previouslyPlayed)
        {
            if (randomIndex - 1 >= 0)
            {
                sound = clips[randomIndex - 1];
            }
            else if (randomIndex + 1 < clips.Length)
            {
                sound = clips[randomIndex + 1];
            }
        }

        previouslyPlayed = sound;
        source.loop = false;
        source.pitch = enemy.speedFactor * settings.RandomPitch;
        float soundVol = (settings.RandomVolume * MainAudioController.ModSoundVolume);

        source.clip = sound;
        source.volume = soundVol;
        source.PlayScheduled(timeToPlay);

        return sound.length;
    }

    /// <summary>
    /// Same as the settings PlaySound, with an extra volume factor multiplied in.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip[] clips, StateAudioEditor.StateAudioSetting settings, float vol)
    {
        AudioClip sound;
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        // Keep the index inside the array, and avoid repeating the previously played clip
        if (randomIndex == clips.Length)
        {
            randomIndex = clips.Length - 1;
        }

        sound = clips[randomIndex];
        if (sound == previouslyPlayed)
        {
            if (randomIndex - 1 >= 0)
            {
                sound = clips[randomIndex - 1];
            }
            else if (randomIndex + 1 < clips.Length)
            {
                sound = clips[randomIndex + 1];
            }
        }

        previouslyPlayed = sound;
        source.pitch = enemy.speedFactor * settings.RandomPitch;
        float soundVol = (settings.RandomVolume * MainAudioController.ModSoundVolume * vol);

        source.PlayOneShot(sound, soundVol);
    }

    /// <summary>
    /// Used for step sounds: an empty clip array plays nothing, and pitch follows only speedFactor
    /// because no settings are given.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip[] clips, float vol)
    {
        if (clips.Length > 0)
        {
            AudioClip sound;
            int randomIndex = UnityEngine.Random.Range(0, clips.Length);

            // Keep the index inside the array, and avoid repeating the previously played clip
            if (randomIndex == clips.Length)
            {
                randomIndex = clips.Length - 1;
            }

            sound = clips[randomIndex];
            if (sound == previouslyPlayed)
            {
                if (randomIndex - 1 >= 0)
                {
                    sound = clips[randomIndex - 1];
                }
                else if (randomIndex + 1 < clips.Length)
                {
                    sound = clips[randomIndex + 1];
                }
            }

            previouslyPlayed = sound;
            source.pitch = enemy.speedFactor; ;
            source.PlayOneShot(sound, MainAudioController.ModSoundVolume * vol);
        }
    }
}
