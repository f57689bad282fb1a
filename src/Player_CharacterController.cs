/*
 * Runs the player character in a Unity scene. It tracks health and a parts-and-buckets XP pool,
 * equips collectible body parts and up to three weapons, and drives a state machine whose states
 * come from those equipped parts. Initialize must run once before the update loops, because it
 * instantiates the default and character parts and sets the first state, and Update, LateUpdate
 * and FixedUpdate then use currentState without null checks. Equipping and removal go through
 * SetNewPart and RemovePart, which rebuild the assigned states, move part meshes onto the body
 * bone transforms and rebuild the texture lists. Update reads input and buffers a matching state
 * in storedCombo; the next FixedUpdate enters it, steps the current state and modifiers, and
 * advances the recovery timers that gate states needing recovery.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player_CharacterController : MonoBehaviour
{
    public bool test;

    public LayerMask enemy_LayerMask;

    public LayerMask groundLayerMask;
    public LayerMask inverseGroundLayerMask;
    public Transform[] ground_Collision_Points;
    public Vector3 gravityVector;

    /// <summary>
    /// While SpeedFactorLock is in force, the getter reports 1 and any write multiplies into
    /// realSpeedFactor instead of replacing it, so slowdowns applied during the lock still take
    /// effect once SpeedFactorRelease runs.
    /// </summary>
    bool overrideSpeedFactor;
    float realSpeedFactor = 1;
    /// <summary>
    /// Example: realSpeedFactor 0.5, lock, then set 0.5 gives a stored 0.25 while the getter still
    /// returns 1; after release the getter returns 0.25. Outside the lock, setting 0.5 simply
    /// stores 0.5. FixedUpdate scales the recovery timers by this value.
    /// </summary>
    public float speedFactor
    {
        get
        {
            return overrideSpeedFactor ? 1 : realSpeedFactor;
        }
        set
        {
            if (overrideSpeedFactor)
            {
                realSpeedFactor = realSpeedFactor * value;
            }
            else
            {
                realSpeedFactor = value;
            }
        }
    }

    public void SpeedFactorLock()
    {
        overrideSpeedFactor = true;
    }

    public void SpeedFactorRelease()
    {
        overrideSpeedFactor = false;
    }

    [SerializeField]
    int extraHealth = 0;
    [SerializeField]
    int currentHealth = 6;
    [SerializeField]
    int baseHealth = 8;
    float lifePerPartCostMultiplier = 1;

    public static int maxPossibleHealth = 20;

    public int CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            // Only the upper end is clamped, to MaxHealth; zero and negative values are stored as
            // given, and IsDead reads them. Example: MaxHealth 8 and value 11 stores 8, while
            // value -3 stores -3.
            int targetHealth = Mathf.Min(value, MaxHealth);
            // The heal sound plays only when the new value is higher than the old one and
            // Level_Controller.outOfGameplay is not set, so clamped or equal writes stay silent.
            if (targetHealth > currentHealth && !Level_Controller.outOfGameplay)
            {
                MainAudioController.PlaySound(Audio.SoundType.HealthIncrease);
            }

            currentHealth = targetHealth;

            // This only ever sets the flag; healing back to full here does not clear
            // Level_Controller.playerDamaged.
            if (currentHealth < MaxHealth)
            {
                Level_Controller.playerDamaged = true;
            }
        }
    }

    public int BaseHealth
    {
        get
        {
            return baseHealth;
        }
        // Changing the base maximum either keeps the amount of missing health (on increase) or
        // keeps current health within the new maximum (on decrease), and it never leaves the
        // player below 1 health.
        set
        {
            int curHealth = CurrentHealth;
            if (value > baseHealth)
            {
                // Example of an increase: base 8, extra 0, current 6 means 2 missing; base becomes
                // 10, MaxHealth is 10, and current becomes 10 - 2 = 8.
                int currentMissingHealth = HealthMissing;

                baseHealth = value;

                curHealth = MaxHealth - currentMissingHealth;
                
            }
            else if (value < baseHealth)
            {
                // Example of a decrease: base 8 to 4 with current 6 gives min(6, 4) = 4. Current
                // health is read before baseHealth changes so that the clamp compares it against
                // the new MaxHealth.
                int investigationHealth = curHealth;
                baseHealth = value;

                curHealth = Mathf.Min(investigationHealth, MaxHealth);
            }

            // This also runs when value equals baseHealth, in which case the current value is
            // written back and a current health of 0 or less becomes 1.
            CurrentHealth = Mathf.Max(1, curHealth);

            // Runs after the new maximum is in place so that the heart unlocks record the updated
            // MaxHealth.
            CheckMaxHealth();
        }
    }

    public int ExtraHealth
    {
        get
        {
            return extraHealth;
        }
        // The setter is private; outside code reaches it through ModifyMaxHealth. It follows the
        // same preserve-missing and clamp rules as BaseHealth, plus a ceiling on the total.
        private set
        {
            int curHealth = CurrentHealth;
            if (value > extraHealth)
            {
                int currentMissingHealth = HealthMissing;

                extraHealth = value;

                // If base plus extra exceeds 40, extraHealth is cut so that the sum is exactly 40.
                // Example: base 8 and extra raised to 36 gives a MaxHealth of 44, so extra becomes
                // 32 and MaxHealth becomes 40. The missing health recorded earlier is then
                // subtracted from that capped maximum.
                if (MaxHealth > 40)
                {
                    extraHealth = 40 - baseHealth;
                }

                curHealth = MaxHealth - currentMissingHealth;
            }
            else if (value < extraHealth)
            {
                // On a decrease, current health is kept but clamped to the smaller maximum; for
                // example, extra 4 to 0 with base 8 and current 11 gives 8.
                int investigationHealth = curHealth;
                extraHealth = value;

                curHealth = Mathf.Min(investigationHealth, MaxHealth);
            }

            CurrentHealth = Mathf.Max(1, curHealth);

            CheckMaxHealth();
        }
    }

    /// <summary>
    /// Base plus extra, with a floor of 2. For example, base 1 and extra -5 sum to -4, so MaxHealth
    /// reports 2. Every clamp in the health setters goes through this value.
    /// </summary>
    public int MaxHealth
    {
        get 
        {
            int higherMax = baseHealth + extraHealth;
            return  Mathf.Max(2, higherMax);
        }
    }

    public bool IsDead
    {
        get
        {
            return CurrentHealth <= 0;
        }
    }

    public bool HasFullHealth
    {
        get
        {
            return CurrentHealth == MaxHealth;
        }
    }

    /// <summary>
    /// Used by the BaseHealth and ExtraHealth setters to carry the damage taken across a change in
    /// the maximum.
    /// </summary>
    public int HealthMissing
    {
        get
        {
            return MaxHealth - CurrentHealth;
        }
    }

    public float LifePerPartCostMultiplier
    {
        get
        {
            return lifePerPartCostMultiplier;
        }
        // Values below 1 are raised to 1, so this multiplier can only raise a cost, never lower
        // it.
        set
        {
            lifePerPartCostMultiplier = Mathf.Max(1, value);
        }
    }

    /// <summary>
    /// Builds a new array on each read, in the order head, body, arm, leg, skipping empty slots.
    /// The character part and the three weapons are not included.
    /// </summary>
    public CollectiblePart[] EquippedParts
    {
        get
        {
            List<CollectiblePart> equipped = new List<CollectiblePart>();
            if (part_head != null)
            {
                equipped.Add(part_head);
            }
            if (part_body != null)
            {
                equipped.Add(part_body);
            }
            if (part_arm != null)
            {
                equipped.Add(part_arm);
            }
            if (part_leg != null)
            {
                equipped.Add(part_leg);
            }
            return equipped.ToArray();
        }
    }

    public bool invulnerable;

    public int physicalHitResistance;
    public int plasmaHitResistance;
    public int electricalHitResistance;

    public int damageBoost;

    public bool untargetable;

    /// <summary>
    /// Active modifiers. FixedUpdate ages and expires them, and SetState reapplies them without
    /// advancing time after each state change.
    /// </summary>
    public List<Player_Modifier> modifiers;
    /// <summary>
    /// Kept in step with modifiers by AddModifier and RemoveModifier, one type entry per modifier,
    /// so a type appears once for each stacked instance.
    /// </summary>
    public List<Type> modifier_Types;

    public Player_CharacterController() { }
    #region Part System

    /// <summary>
    /// Bone attachment points. SetMesh moves each equipped part's renderable pieces onto the
    /// matching transform, and ResetRenderablePart returns the pieces to their part.
    /// </summary>
    public Transform position_head;
    public Transform position_upperBody;
    public Transform position_lowerBody;
    public Transform position_rightForeArm;
    public Transform position_rightArm;
    public Transform position_rightHand;
    public Transform position_rightLeg;
    public Transform position_rightForeLeg;
    public Transform position_rightFoot;
    public Transform position_leftForeArm;
    public Transform position_leftArm;
    public Transform position_leftHand;
    public Transform position_leftLeg;
    public Transform position_leftForeLeg;
    public Transform position_leftFoot;

    #region Weapon System
    /// <summary>
    /// The three weapon slots. Only current_Weapon contributes states, meshes and textures; the
    /// other two are kept hidden by DisableUnusedWeaponsRenderers.
    /// </summary>
    public CollectibleWeapon leftWeapon;
    public CollectibleWeapon defaultWeapon;
    public CollectibleWeapon rightWeapon;

    /// <summary>
    /// Also written to each equipped weapon's weaponType, so a weapon knows which slot it occupies.
    /// </summary>
    public enum Weapon_Places
    {
        LEFT, RIGHT, NORMAL
    }

    Weapon_Places currentWeaponPosition = Weapon_Places.NORMAL;
    public Weapon_Places CurrentWeaponPosition
    {
        get
        {
            return currentWeaponPosition;
        }
        // Switches the active weapon only when the requested slot holds one: it enables that
        // weapon, rebuilds states and meshes, records it as the last primary choice if it is
        // primary, and hides the other weapons.
        set
        {
            CollectibleWeapon choice = GetWeapon(value);
            if (choice != null)
            {
                currentWeaponPosition = value;
                current_Weapon = choice;

                EnableWeapon();

                if (current_Weapon.IsPrimary)
                {
                    PreviousPrimarySelected = currentWeaponPosition;
                }

                DisableUnusedWeaponsRenderers();
            }
            else if (value == Weapon_Places.NORMAL)
            {
                // An empty NORMAL slot is still selected, leaving current_Weapon null so that only
                // body-part states and meshes are rebuilt. An empty LEFT or RIGHT request falls
                // through and changes nothing.
                currentWeaponPosition = value;
                current_Weapon = choice;

                EnableWeapon();

                DisableUnusedWeaponsRenderers();
            }
        }
    }

    Weapon_Places previousPrimarySelected = Weapon_Places.NORMAL;
    /// <summary>
    /// The slot to return to when a non-primary side weapon is released or both weapon buttons are
    /// held. The getter falls back to NORMAL whenever the stored slot no longer holds a primary
    /// weapon.
    /// </summary>
    Weapon_Places PreviousPrimarySelected
    {
        get
        {
            var prevPrimary = GetWeapon(previousPrimarySelected);
            if (prevPrimary != null && prevPrimary.IsPrimary)
            {
                return previousPrimarySelected;
            }
            else
            {
                return Weapon_Places.NORMAL;
            }
        }
        set
        {
            // The guard checks the weapon in the slot already stored, not the incoming value, so a
            // write is kept only while the stored slot holds a primary weapon.
            var prevPrimary = GetWeapon(previousPrimarySelected);
            if (prevPrimary != null && prevPrimary.IsPrimary)
            {
                previousPrimarySelected = value;
            }
        }
    }

    #endregion

    #region PlayerXP
    /// <summary>
    /// XP is a count of loose parts that roll over into whole buckets at PartsPerBucket. Buckets
    /// are capped at MaxBuckets, and any excess beyond the cap is paid out as player health.
    /// </summary>
    [Serializable]
    public class XPContainer
    {
        [SerializeField]
        /// <summary>
        /// Incremental. when reaches max, Parts turns into a Bucket
        /// </summary>
        int parts = 0;

        [SerializeField]
        int buckets = 0;

        [SerializeField]
        int partsPerBucket = 10;

        [SerializeField]
        int maxBuckets = 10;

        public int PartsPerBucket
        {
            get
            {
                return partsPerBucket;
            }
            set
            {
                partsPerBucket = value;
                if (partsPerBucket <= 0)
                {
                    partsPerBucket = 1;
                }
                // Reassigning Parts rolls the current parts over under the new size. Example: 8
                // parts with the size changed to 5 becomes 3 parts and one more bucket; existing
                // buckets are not converted back when the size shrinks.
                Parts = parts;
            }
        }

        public int Parts
        {
            get
            {
                return parts;
            }
            private set
            {
                parts = value;
                // Example: size 10 with 7 parts, adding 25 gives 32; the loop then runs three
                // times, leaving 2 parts and adding 3 buckets.
                if (parts >= PartsPerBucket)
                {
                    while (parts >= PartsPerBucket)
                    {
                        parts -= PartsPerBucket;
                        Buckets++;
                    }
                }
                else if (parts < 0)
                {
                    // Negative totals borrow whole buckets. Example: 3 parts minus 15 gives -12,
                    // then -2, then 8, taking two buckets. Buckets cannot drop below 0, so any
                    // borrowing beyond the buckets held is lost.
                    while (parts < 0)
                    {
                        parts += PartsPerBucket;
                        Buckets--;
                    }
                }
            }
        }

        public int TotalParts
        {
            get
            {
                // Everything held, expressed in parts; for example, 4 buckets and 5 parts at size
                // 10 is 45.
                return Parts + Buckets * PartsPerBucket;
            }
        }

        public int MaxBuckets
        {
            get
            {
                return maxBuckets;
            }
            // Lowering the cap below the current bucket count re-runs the Buckets setter, which
            // converts the surplus into health and trims the count.
            set
            {
                maxBuckets = value;
                if (maxBuckets < 0)
                {
                    maxBuckets = 0;
                }
                if (Buckets > maxBuckets)
                {
                    Buckets = buckets;
                }
            }
        }

        public int Buckets
        {
            get
            {
                return buckets;
            }
            // Floors the count at 0. Anything above MaxBuckets is added to
            // Level_Controller.player.CurrentHealth, so a player must be registered there whenever
            // an overflow can happen. Example: cap 10, 9 held, +3 gives 12, so health rises by 2
            // and 10 buckets remain.
            private set
            {
                buckets = Mathf.Max(0, value);
                if (buckets > MaxBuckets)
                {
                    Level_Controller.player.CurrentHealth += buckets - MaxBuckets;

                    buckets = MaxBuckets;
                }
            }
        }

        public float Ratio
        {
            get
            {
                // Fill of the whole pool. With 45 parts in total, 10 buckets maximum and 10 parts
                // per bucket, the result is 45 / 100 = 0.45.
                return TotalParts / (float)(this.MaxBuckets * this.PartsPerBucket);
            }
        }

        public float BucketsRatio
        {
            get
            {
                return Buckets / (float)MaxBuckets;
            }
        }

        public float CurrentBucketRatio
        {
            get
            {
                return Parts / (float)PartsPerBucket;
            }
        }

        /// <summary>
        /// Accepts negative amounts, which then borrow from buckets through the Parts setter.
        /// </summary>
        public void AddParts(int p)
        {
            this.Parts += p;
        }

        public void AddBuckets(int amount)
        {
            // Negative amounts are ignored instead of subtracted, so removing buckets goes through
            // SubtractBuckets.
            if (amount < 0)
            {
                return;
            }

            Buckets += amount;
        }

        public bool SubtractBuckets(int amount)
        {
            // All or nothing: if fewer buckets are held than requested, nothing is removed and
            // false is returned.
            if (Buckets < amount)
            {
                return false;
            }

            Buckets -= amount;
            return true;
        }
    }
    #endregion

    #region Parts
    public CollectiblePart part_head;
    public CollectiblePart part_body;
    public CollectiblePart part_arm;
    public CollectiblePart part_leg;
    public CollectiblePart part_character;
    public CollectibleWeapon current_Weapon;
    /// <summary>
    /// The instantiated copy of part_default_object. Its states fill the default_assigned_* fields,
    /// and CheckInput tries its state list first.
    /// </summary>
    CollectiblePart part_default;
    public GameObject part_default_object;
    /// <summary>
    /// The states currently in effect for each behaviour type. SetDefaults fills them from the
    /// equipped parts, and the SetWalk, SetJump and similar methods enter them.
    /// </summary>
    CharacterState assigned_Walk;
    CharacterState assigned_Run;
    CharacterState assigned_Jump;
    CharacterState assigned_DoubleJump;
    CharacterState assigned_RunningJump;
    CharacterState assigned_Fall;
    CharacterState assigned_FallRecovery;
    CharacterState assigned_HitStun;
    CharacterState assigned_KnockedDown;
    CharacterState assigned_Death;
    /// <summary>
    /// The default part's state for each type. CheckInput pairs the current state with the default
    /// state of the same type, so combos defined on the default part still match.
    /// </summary>
    CharacterState default_assigned_Walk;
    CharacterState default_assigned_Run;
    CharacterState default_assigned_Jump;
    CharacterState default_assigned_DoubleJump;
    CharacterState default_assigned_RunningJump;
    CharacterState default_assigned_Fall;
    CharacterState default_assigned_FallRecovery;
    CharacterState default_assigned_HitStun;
    CharacterState default_assigned_KnockedDown;
    CharacterState default_assigned_Death;
    public CharacterState currentState;
    public CharacterState previousState;
    public Transform model;
    public UnityEngine.Animation model_animation;
    #endregion
    #endregion

    public Vector3 currentNormal;

    /// <summary>
    /// Three parallel lists: index i of each comes from the same part entry, built by SetTextures.
    /// </summary>
    public List<Texture> offTextures;
    public List<Texture> onTextures;
    public List<Material> onOffMaterials;

    public CharacterFace contextualFace;

    public MainAudioController.StepSize soundSize;

    [HideInInspector]
    public string lastGroundTouched;

    public AudioSource audioSource;
    bool initialized = false;
    float startTime;

    /// <summary>
    /// Cleared when a state that needs recovery starts, and set again in FixedUpdate. While false,
    /// SetState refuses states flagged needsRecover and tries their alternativeState instead.
    /// isRecovered_Hard does the same for needsRecover_Hard.
    /// </summary>
    bool isRecovered;
    bool isRecovered_Hard;
    float lastSurviveCheck;
    /// <summary>
    /// A state picked from input in Update that FixedUpdate enters on its next step. CheckInput
    /// also passes it to ComboManager as the starting candidate.
    /// </summary>
    CharacterState storedCombo;

    public Telly_Controller CharacterPart
    {
        get
        {
            // An explicit cast, so this throws if the character part is not a Telly_Controller.
            return (Telly_Controller)part_character;
        }
    }
    public XPContainer playerXP = new XPContainer();
    /// <summary>
    /// A multiplier that ModifyXP applies before adding parts.
    /// </summary>
    public float xpMod = 1;

    public CapsuleCollider CapCollider { get; private set; }
    public Rigidbody RigidBody { get; private set; }
    /// <summary>
    /// Resets previousPos to the current position so that CheckPhysicsIntegrity does not treat a
    /// respawn or re-enable as a long move and sweep the player back. It also caches the physics
    /// components used every fixed step.
    /// </summary>
    private void OnEnable()
    {
        previousPos = transform.position;

        RigidBody = GetComponent<Rigidbody>();
        CapCollider = gameObject.GetComponent<CapsuleCollider>();
    }

    public CharacterState GetWalk()
    {
        return assigned_Walk;
    }
    #region Intitialization
    /// <summary>
    /// Runs once per instance. The body builds the default part, collects its states, registers the
    /// animation clips of every child part, equips the character part, and starts in the fall
    /// state. SetState(assigned_Fall) depends on SetNewPart having filled assigned_Fall first.
    /// </summary>
    public virtual void Initialize()
    {
        if (!initialized)
        {
            startTime = Time.time;

            // Replaces the prefab reference with its scene instance, parented to the player, so
            // later code that reads part_default_object works on the live copy.
            part_default_object = (GameObject)Instantiate(part_default_object, transform.position, transform.rotation);
            part_default_object.transform.parent = transform;

            // The character part is cloned here but only parented and positioned later, by
            // SetNewPart.
            part_character = (CollectiblePart)Instantiate(part_character, transform.position, transform.rotation);

            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            modifiers = new List<Player_Modifier>();
            modifier_Types = new List<Type>();

            part_default = part_default_object.GetComponent<CollectiblePart>();
            // The default part's collider is disabled and it is marked as not collectible, so it
            // cannot be picked up or dropped like other parts.
            part_default.gameObject.GetComponent<Collider>().enabled = false;
            part_default.isCollectible = false;

            // Only these ten types have default_assigned_* fields; other state types on the
            // default part are ignored here.
            CharacterState[] states = part_default.GetComponents<CharacterState>();
            foreach (CharacterState state in states)
            {
                switch (state.stateType)
                {
                    case CharacterState.StateType.WALK:
                        default_assigned_Walk = state;
                        break;
                    case CharacterState.StateType.RUN:
                        default_assigned_Run = state;
                        break;
                    case CharacterState.StateType.JUMP:
                        default_assigned_Jump = state;
                        break;
                    case CharacterState.StateType.DOUBLE_JUMP:
                        default_assigned_DoubleJump = state;
                        break;
                    case CharacterState.StateType.RUNNING_JUMP:
                        default_assigned_RunningJump = state;
                        break;
                    case CharacterState.StateType.FALL:
                        default_assigned_Fall = state;
                        break;
                    case CharacterState.StateType.FALL_RECOVERY:
                        default_assigned_FallRecovery = state;
                        break;
                    case CharacterState.StateType.HIT_STUN:
                        default_assigned_HitStun = state;
                        break;
                    case CharacterState.StateType.KNOCKED_DOWN:
                        default_assigned_KnockedDown = state;
                        break;
                    case CharacterState.StateType.DEATH:
                        default_assigned_Death = state;
                        break;
                }

            }

            // Covers every part already under the player, including the default part. Each state
            // component is disabled so that only the state SetState enables runs, and each
            // animation clip is added under its own name so states can play it by name.
            CollectiblePart[] parts = gameObject.GetComponentsInChildren<CollectiblePart>();

            foreach (CollectiblePart part in parts)
            {
                foreach (CharacterState element in part.StateList)
                {
                    element.enabled = false;
                    for (int anims = 0; anims < element.animations.Length; anims++)
                    {
                        model_animation.AddClip(element.animations[anims], element.animations[anims].name);
                    }
                }
            }

            SetNewPart(part_character);

            // The gravity vector also seeds currentNormal and becomes the first state's upDir,
            // since SetState uses gravityVector when there is no previous state.
            gravityVector = Level_Controller.basicGravity;
            currentNormal = gravityVector;
            SetState(assigned_Fall);

            // Starts the run with the bucket count stored under the PLAYER_NEXTRUN_XP unlock; a
            // negative value adds nothing, because AddBuckets ignores it.
            playerXP.AddBuckets(GameFlow.Unlocks.Unlock_System.GetUnlock("PLAYER_NEXTRUN_XP").unlock_value);
        }

        initialized = true;
    }
    #endregion

    public void RefreshEquipment()
    {
        // Reapplies all equipment: each equipped item is first set back to collectible and has its
        // widgets reinitialised, then the default states are read again, then every item is
        // equipped again through SetNewPart.
        if (part_character)
        {
            part_character.SetCollectible(transform.position);
            part_character.InitializeWidgets();
        }
        if (part_leg)
        {
            part_leg.SetCollectible(transform.position);
            part_leg.InitializeWidgets();
        }
        if (part_arm)
        {
            part_arm.SetCollectible(transform.position);
            part_arm.InitializeWidgets();
        }
        if (part_body)
        {
            part_body.SetCollectible(transform.position);
            part_body.InitializeWidgets();
        }
        if (part_head)
        {
            part_head.SetCollectible(transform.position);
            part_head.InitializeWidgets();
        }
        if (rightWeapon)
        {
            rightWeapon.SetCollectible(transform.position);
            rightWeapon.InitializeWidgets();
        }
        if (defaultWeapon)
        {
            defaultWeapon.SetCollectible(transform.position);
            defaultWeapon.InitializeWidgets();
        }
        if (leftWeapon)
        {
            leftWeapon.SetCollectible(transform.position);
            leftWeapon.InitializeWidgets();
        }
        // Re-reads the default part's states, which CheckInput pairs with the current state.
        CharacterState[] states = part_default.GetComponents<CharacterState>();
        foreach (CharacterState state in states)
        {
            switch (state.stateType)
            {
                case CharacterState.StateType.WALK:
                    default_assigned_Walk = state;
                    break;
                case CharacterState.StateType.RUN:
                    default_assigned_Run = state;
                    break;
                case CharacterState.StateType.JUMP:
                    default_assigned_Jump = state;
                    break;
                case CharacterState.StateType.DOUBLE_JUMP:
                    default_assigned_DoubleJump = state;
                    break;
                case CharacterState.StateType.RUNNING_JUMP:
                    default_assigned_RunningJump = state;
                    break;
                case CharacterState.StateType.FALL:
                    default_assigned_Fall = state;
                    break;
                case CharacterState.StateType.FALL_RECOVERY:
                    default_assigned_FallRecovery = state;
                    break;
                case CharacterState.StateType.HIT_STUN:
                    default_assigned_HitStun = state;
                    break;
                case CharacterState.StateType.KNOCKED_DOWN:
                    default_assigned_KnockedDown = state;
                    break;
                case CharacterState.StateType.DEATH:
                    default_assigned_Death = state;
                    break;
            }
        }

        // Re-equipped in the order character, leg, arm, body, head, then right, main and left
        // weapons. Each SetNewPart call rebuilds the states, meshes and textures. A primary weapon
        // is auto-selected only while current_Weapon is in none of the three slots.
        if (part_character)
        {
            SetNewPart(part_character);
        }
        if (part_leg)
        {
            SetNewPart(part_leg);
        }
        if (part_arm)
        {
            SetNewPart(part_arm);
        }
        if (part_body)
        {
            SetNewPart(part_body);
        }
        if (part_head)
        {
            SetNewPart(part_head);
        }
        if (rightWeapon)
        {
            SetNewPart(rightWeapon, Weapon_Places.RIGHT);
        }
        if (defaultWeapon)
        {
            SetNewPart(defaultWeapon, Weapon_Places.NORMAL);
        }
        if (leftWeapon)
        {
            SetNewPart(leftWeapon, Weapon_Places.LEFT);
        }
    }

    public void SetNewPart(CollectiblePart part)
    {
        SetNewPart(part, Weapon_Places.NORMAL);
    }

    /// <summary>
    /// Puts a part into the slot named by its partType; for weapons, weapon_Place picks the slot.
    /// Any previous occupant is dropped as a collectible. The method then parents the part to the
    /// player, registers its animations, and rebuilds the assigned states, meshes, particles and
    /// textures. The UpgradeMenu slot is updated for every part type.
    /// </summary>
    public virtual void SetNewPart(CollectiblePart part, Weapon_Places weapon_Place)
    {
        switch (part.partType)
        {
            case CollectiblePart.PartType.HEAD:
                if (part_head != null)
                {
                    // The previous occupant is dropped as a collectible half a unit along the
                    // player's up axis, before the slot field is overwritten.
                    ReleasePart(part_head);
                }
                part_head = part;
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.Head, part);
                break;
            case CollectiblePart.PartType.BODY:
                if (part_body != null)
                {
                    ReleasePart(part_body);
                }
                part_body = part;
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.Body, part);
                break;
            case CollectiblePart.PartType.ARM:
                if (part_arm != null)
                {
                    ReleasePart(part_arm);
                }
                part_arm = part;
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.Arms, part);
                break;
            case CollectiblePart.PartType.LEG:
                if (part_leg != null)
                {
                    ReleasePart(part_leg);
                }
                part_leg = part;
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.Legs, part);
                break;
            case CollectiblePart.PartType.DEFAULT:
                // Re-equipping the same character part skips the release, so it is not dropped as
                // a collectible.
                if (part_character != null && part_character != part)
                {
                    ReleasePart(part_character);
                }
                part_character = part;
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.Character, part);
                break;
            case CollectiblePart.PartType.WEAPON:
                {
                    CollectibleWeapon weapon = (CollectibleWeapon)part;

                    switch (weapon_Place)
                    {
                        case Weapon_Places.LEFT:
                            if (leftWeapon != null)
                            {
                                ReleasePart(leftWeapon);
                            }
                            leftWeapon = weapon;
                            UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponLeft, weapon);
                            break;
                        case Weapon_Places.RIGHT:
                            if (rightWeapon != null)
                            {
                                ReleasePart(rightWeapon);
                            }
                            rightWeapon = weapon;
                            UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponRight, weapon);
                            break;
                        case Weapon_Places.NORMAL:
                            if (defaultWeapon != null)
                            {
                                ReleasePart(defaultWeapon);
                            }
                            defaultWeapon = weapon;
                            UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponMain, weapon);
                            break;
                    }

                    // Records the slot on the weapon itself, which the weapon can then read.
                    weapon.weaponType = weapon_Place;

                    // New weapons start hidden; only the selected weapon is shown, by
                    // CurrentWeaponPosition through EnableWeapon.
                    DisableWeaponRenderers(weapon);

                    if (weapon.IsPrimary)
                    {
                        // Auto-selects a primary weapon only when the current weapon is in none of
                        // the slots, for example when nothing was selected yet or the selected
                        // weapon was just replaced and dropped.
                        if (current_Weapon != defaultWeapon && current_Weapon != leftWeapon && current_Weapon != rightWeapon)
                        {
                            CurrentWeaponPosition = weapon_Place;
                        }
                    }
                }
                break;
        }

        // The part object is zeroed under the player root; its visible pieces are moved onto the
        // bones afterwards by ResetMeshes.
        part.gameObject.transform.parent = transform;
        part.gameObject.transform.localPosition = Vector3.zero;
        part.gameObject.transform.localEulerAngles = Vector3.zero;
        // The new part's states stay disabled until SetState enters one, and their clips are added
        // to the shared Animation component under each clip's name.
        foreach (CharacterState element in part.StateList)
        {
            element.enabled = false;
            for (int anims = 0; anims < element.animations.Length; anims++)
            {
                model_animation.AddClip(element.animations[anims], element.animations[anims].name);
            }
        }
        part.SetCollected();
        part.isCollectible = false;

        // States must be rebuilt before meshes and textures, because these steps only use the
        // parts and the current weapon now in place.
        ResetStates();
        ResetMeshes();

        {
            CollectibleWeapon currentWeapon = current_Weapon;

            if (currentWeapon && currentWeapon.weaponChangeParticles != null)
            {
                foreach (var particle in currentWeapon.weaponChangeParticles)
                {
                    if (particle)
                    {
                        particle.Simulate(0.0005f);
                        particle.Play();
                    }
                }
            }
        }

        ResetTextures();

        // Requires all four body slots and all three weapon slots; the FULLY_EQUIPPED unlock is
        // written only the first time.
        if (IsFullyEquipped)
        {
            if (!GameFlow.Unlocks.Unlock_System.IsUnlockSet("FULLY_EQUIPPED"))
            {
                GameFlow.Unlocks.Unlock_System.SetUnlock("FULLY_EQUIPPED", 1);
            }
        }
    }

    public bool IsFullyEquipped
    {
        get
        {
            return IsFullyArmed && IsFullyDressed;
        }
    }

    public bool IsFullyDressed
    {
        get
        {
            // Uses Unity's object truth test, so a destroyed part counts as missing.
            return part_head && part_body && part_arm && part_leg;
        }
    }

    public bool IsFullyArmed
    {
        get
        {
            return defaultWeapon && leftWeapon && rightWeapon;
        }
    }

    /// <summary>
    /// Unequips a part only if it is the one currently in its slot; passing a part that is not
    /// equipped changes nothing. Weapons go through RemoveWeapon, which can move a side weapon into
    /// the main slot.
    /// </summary>
    public void RemovePart(CollectiblePart part)
    {
        if (part == null)
        {
            throw new ArgumentNullException("Part to remove cannot be null");
        }

        bool refresh = false;
        switch (part.partType)
        {
            case CollectiblePart.PartType.HEAD:
                // Checking the slot by identity means a different head of the same type leaves the
                // equipped head alone.
                if (part_head == part)
                {
                    ReleasePart(part_head);
                    part_head = null;
                    UpgradeMenu.Instance.SetSlot(EquipmentSlot.Head, null);
                    refresh = true;
                }
                break;
            case CollectiblePart.PartType.BODY:
                if (part_body == part)
                {
                    ReleasePart(part_body);
                    part_body = null;
                    UpgradeMenu.Instance.SetSlot(EquipmentSlot.Body, null);
                    refresh = true;
                }
                break;
            case CollectiblePart.PartType.ARM:
                if (part_arm == part)
                {
                    ReleasePart(part_arm);
                    part_arm = null;
                    UpgradeMenu.Instance.SetSlot(EquipmentSlot.Arms, null);
                    refresh = true;
                }
                break;
            case CollectiblePart.PartType.LEG:
                if (part_leg == part)
                {
                    ReleasePart(part_leg);
                    part_leg = null;
                    UpgradeMenu.Instance.SetSlot(EquipmentSlot.Legs, null);
                    refresh = true;
                }
                break;
            case CollectiblePart.PartType.DEFAULT:
                if (part_character == part)
                {
                    Debug.LogWarning("Removing character default part. Are you sure you wanted that to happen?");

                    ReleasePart(part_character);
                    part_character = null;
                    UpgradeMenu.Instance.SetSlot(EquipmentSlot.Character, null);
                    refresh = true;
                }
                break;
            case CollectiblePart.PartType.WEAPON:
                refresh = RemoveWeapon((CollectibleWeapon)part);
                break;
        }

        if (refresh)
        {
            // After ReleasePart, SetCollectible is called once more, here with world up rather
            // than the player's up axis.
            part.SetCollectible(transform.position + Vector3.up * 0.5f);

            ResetStates();
            ResetMeshes();

            CollectibleWeapon currentWeapon = current_Weapon;

            if (currentWeapon != null && currentWeapon.weaponChangeParticles != null)
            {
                foreach (var particle in currentWeapon.weaponChangeParticles)
                {
                    if (particle)
                    {
                        particle.Simulate(0.0005f);
                        particle.Play();
                    }
                }
            }

            ResetTextures();

            // If the player is in a state owned by the removed part, it drops to the fall state,
            // because that state's component no longer belongs to the equipment.
            for (int i = 0; i < part.StateList.Length; i++)
            {
                if (part.StateList[i] == currentState)
                {
                    SetState(assigned_Fall);
                    break;
                }
            }
        }


    }

    /// <summary>
    /// Clears whichever slot holds the weapon and returns whether anything changed. If the main
    /// weapon is removed, a primary side weapon (left before right) is moved into the main slot.
    /// The active weapon is then chosen again from the current input.
    /// </summary>
    bool RemoveWeapon(CollectibleWeapon weapon)
    {
        bool refresh = false;
        if (leftWeapon == weapon)
        {
            ReleasePart(leftWeapon);
            leftWeapon = null;
            UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponLeft, null);
            GUI_HUD.Instance.RemoveLeftWeaponHUD();
            refresh = true;
        }
        else if (rightWeapon == weapon)
        {
            ReleasePart(rightWeapon);
            rightWeapon = null;
            UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponRight, null);
            GUI_HUD.Instance.RemoveRightWeaponHUD();
            refresh = true;
        }
        else if (defaultWeapon == weapon)
        {
            ReleasePart(defaultWeapon);
            defaultWeapon = null;
            refresh = true;

            // Example: main slot emptied and the left weapon is primary; the left weapon is
            // dropped and immediately re-equipped as NORMAL through SetNewPart, and its left slot
            // and HUD are cleared.
            if (leftWeapon != null && leftWeapon.IsPrimary)
            {
                var moveWeapon = leftWeapon;

                ReleasePart(moveWeapon);
                leftWeapon = null;

                SetNewPart(moveWeapon, Weapon_Places.NORMAL);
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponLeft, null);
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponMain, moveWeapon);
                GUI_HUD.Instance.RemoveLeftWeaponHUD();
            }
            else if (rightWeapon != null && rightWeapon.IsPrimary)
            {
                var moveWeapon = rightWeapon;

                ReleasePart(moveWeapon);
                rightWeapon = null;

                SetNewPart(moveWeapon, Weapon_Places.NORMAL);
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponRight, null);
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponMain, moveWeapon);
                GUI_HUD.Instance.RemoveRightWeaponHUD();
            }
            else
            {
                UpgradeMenu.Instance.SetSlot(EquipmentSlot.WeaponMain, null);
                GUI_HUD.Instance.RemoveCentreWeaponHUD();
            }
        }

        if (refresh)
        {
            // Picks the weapon from the buttons held right now, using whichever selection mode
            // GameInput.alternativeWeaponSelection chooses, so the active weapon is never left
            // pointing at the removed one.
            CurrentWeaponPosition = GameInput.alternativeWeaponSelection ? GetSelectedWeaponPositionAlternative() : GetSelectedWeaponPosition();
        }

        return refresh;
    }

    void ResetTextures()
    {
        // Lists are replaced rather than cleared, then refilled in the order character, leg, arm,
        // body, head, current weapon. Inactive side weapons add nothing.
        offTextures = new List<Texture>();
        onTextures = new List<Texture>();
        onOffMaterials = new List<Material>();

        if (part_character != null)
        {
            SetTextures(part_character);
        }
        if (part_leg != null)
        {
            SetTextures(part_leg);
        }
        if (part_arm != null)
        {
            SetTextures(part_arm);
        }
        if (part_body != null)
        {
            SetTextures(part_body);
        }
        if (part_head != null)
        {
            SetTextures(part_head);
        }
        if (current_Weapon != null)
        {
            SetTextures(current_Weapon);
        }
    }

    /// <summary>
    /// Appends the part's texture triples. The part's onTextures and onOffMaterials are indexed by
    /// offTextures' length, so all three arrays must be at least that long.
    /// </summary>
    public void SetTextures(CollectiblePart part)
    {
        for (int i = 0; i < part.offTextures.Length; i++)
        {
            offTextures.Add(part.offTextures[i]);
            onTextures.Add(part.onTextures[i]);
            onOffMaterials.Add(part.onOffMaterials[i]);
        }
    }

    #region Renderable Availability System

    /// <summary>
    /// Moves each renderable piece the part defines onto the matching body bone. With disableOthers
    /// set, pieces already on that bone are hidden and returned to their owning part first.
    /// </summary>
    public void SetMesh(CollectiblePart part)
    {
        if (part.part_upperBody != null)
        {
            SetRenderablePart(part.part_upperBody, position_upperBody, part.disableOthers);
        }
        if (part.part_lowerBody != null)
        {
            SetRenderablePart(part.part_lowerBody, position_lowerBody, part.disableOthers);
        }
        if (part.part_rightForeArm != null)
        {
            SetRenderablePart(part.part_rightForeArm, position_rightForeArm, part.disableOthers);
        }
        if (part.part_rightArm != null)
        {
            SetRenderablePart(part.part_rightArm, position_rightArm, part.disableOthers);
        }
        if (part.part_rightHand != null)
        {
            SetRenderablePart(part.part_rightHand, position_rightHand, part.disableOthers);
        }
        if (part.part_rightLeg != null)
        {
            SetRenderablePart(part.part_rightLeg, position_rightLeg, part.disableOthers);
        }
        if (part.part_rightForeLeg != null)
        {
            SetRenderablePart(part.part_rightForeLeg, position_rightForeLeg, part.disableOthers);
        }
        if (part.part_rightFoot != null)
        {
            SetRenderablePart(part.part_rightFoot, position_rightFoot, part.disableOthers);
        }
        if (part.part_leftForeArm != null)
        {
            SetRenderablePart(part.part_leftForeArm, position_leftForeArm, part.disableOthers);
        }
        if (part.part_leftArm != null)
        {
            SetRenderablePart(part.part_leftArm, position_leftArm, part.disableOthers);
        }
        if (part.part_leftHand != null)
        {
            SetRenderablePart(part.part_leftHand, position_leftHand, part.disableOthers);
        }
        if (part.part_leftLeg != null)
        {
            SetRenderablePart(part.part_leftLeg, position_leftLeg, part.disableOthers);
        }
        if (part.part_leftForeLeg != null)
        {
            SetRenderablePart(part.part_leftForeLeg, position_leftForeLeg, part.disableOthers);
        }
        if (part.part_leftFoot != null)
        {
            SetRenderablePart(part.part_leftFoot, position_leftFoot, part.disableOthers);
        }
        if (part.part_head != null)
        {
            SetRenderablePart(part.part_head, position_head, part.disableOthers);
        }
    }

    /// <summary>
    /// Reverses SetMesh for one part: each of its pieces returns under the part and its mesh
    /// renderers are hidden.
    /// </summary>
    public void ResetMesh(CollectiblePart part)
    {
        if (part.part_head != null)
        {
            ResetRenderablePart(part.part_head, part);
        }
        if (part.part_upperBody != null)
        {
            ResetRenderablePart(part.part_upperBody, part);
        }
        if (part.part_lowerBody != null)
        {
            ResetRenderablePart(part.part_lowerBody, part);
        }
        if (part.part_rightForeArm != null)
        {
            ResetRenderablePart(part.part_rightForeArm, part);
        }
        if (part.part_rightArm != null)
        {
            ResetRenderablePart(part.part_rightArm, part);
        }
        if (part.part_rightHand != null)
        {
            ResetRenderablePart(part.part_rightHand, part);
        }
        if (part.part_rightLeg != null)
        {
            ResetRenderablePart(part.part_rightLeg, part);
        }
        if (part.part_rightForeLeg != null)
        {
            ResetRenderablePart(part.part_rightForeLeg, part);
        }
        if (part.part_rightFoot != null)
        {
            ResetRenderablePart(part.part_rightFoot, part);
        }
        if (part.part_leftForeArm != null)
        {
            ResetRenderablePart(part.part_leftForeArm, part);
        }
        if (part.part_leftArm != null)
        {
            ResetRenderablePart(part.part_leftArm, part);
        }
        if (part.part_leftHand != null)
        {
            ResetRenderablePart(part.part_leftHand, part);
        }
        if (part.part_leftLeg != null)
        {
            ResetRenderablePart(part.part_leftLeg, part);
        }
        if (part.part_leftForeLeg != null)
        {
            ResetRenderablePart(part.part_leftForeLeg, part);
        }
        if (part.part_leftFoot != null)
        {
            ResetRenderablePart(part.part_leftFoot, part);
        }
    }

    public void SetRenderablePart(Transform part, Transform to, bool disable)
    {
        Transform targetTransform = to;
        // Replacing mode: every Renderable_Part under the bone has the renderer on each of its
        // direct children disabled and is returned to its collectible_Part, so the new piece
        // becomes the only one shown there.
        if (disable)
        {
            foreach (Transform child in to)
            {
                if (child.GetComponent<Renderable_Part>())
                {
                    foreach (Transform mesh in child)
                    {
                        if (mesh.GetComponent<Renderer>())
                        {
                            mesh.GetComponentInChildren<Renderer>().enabled = false;
                        }
                    }
                    child.parent = child.GetComponent<Renderable_Part>().collectible_Part;
                }
            }
        }
        else
        {
            // Stacking mode: the new piece nests under the last child of the bone that carries a
            // Renderable_Part, so it follows that piece instead of the bare bone.
            foreach (Transform child in to)
            {
                if (child.GetComponent<Renderable_Part>())
                {
                    targetTransform = child;
                }
            }
        }

        part.parent = targetTransform;
        part.localPosition = new Vector3(0, 0, 0);
        part.localEulerAngles = new Vector3(0, 0, 0);
        // Reading Renderer.material creates a per-renderer material copy whose name ends in "
        // (Instance)". Renderers whose material copy is named "Heart_Face (Instance)" are left in
        // their current enabled state.
        foreach (Renderer mesh in part.GetComponentsInChildren<Renderer>())
        {
            if (mesh.material.name != "Heart_Face (Instance)")
            {
                mesh.enabled = true;
            }
        }
    }

    /// <summary>
    /// Only MeshRenderer components are hidden here, so other renderer types under the piece keep
    /// their enabled state.
    /// </summary>
    public void ResetRenderablePart(Transform t, CollectiblePart part)
    {
        t.parent = part.transform;
        foreach (MeshRenderer childMesh in t.GetComponentsInChildren<MeshRenderer>())
        {
            childMesh.enabled = false;
        }
    }

    /// <summary>
    /// Hides every equipped weapon except current_Weapon, both its own weapon state and its pieces
    /// on the bones.
    /// </summary>
    public void DisableUnusedWeaponsRenderers()
    {
        if (leftWeapon)
        {
            if (leftWeapon != current_Weapon)
            {
                DisableWeaponRenderers(leftWeapon);
            }
        }
        if (rightWeapon)
        {
            if (rightWeapon != current_Weapon)
            {
                DisableWeaponRenderers(rightWeapon);
            }
        }
        if (defaultWeapon)
        {
            if (defaultWeapon != current_Weapon)
            {
                DisableWeaponRenderers(defaultWeapon);
            }
        }
    }

    void DisableWeaponRenderers(CollectibleWeapon weapon)
    {
        weapon.DisableWeapon();
        ResetMesh(weapon);
    }

    /// <summary>
    /// Runs after current_Weapon has changed. The weapon's states and meshes replace those of the
    /// previous weapon because ResetStates and ResetMeshes apply current_Weapon last.
    /// </summary>
    void EnableWeapon()
    {
        if (current_Weapon != null)
        {
            current_Weapon.EnableWeapon();
        }

        ResetStates();
        ResetMeshes();

        if (current_Weapon != null && current_Weapon.weaponChangeParticles != null)
        {
            foreach (var particle in current_Weapon.weaponChangeParticles)
            {
                if (particle)
                {
                    particle.Simulate(0.0005f);
                    particle.Play();
                }
            }
        }
    }

    /// <summary>
    /// Later parts overwrite earlier ones, so the order character, leg, arm, body, head, current
    /// weapon sets priority. For example, if the leg and the weapon both supply a JUMP state,
    /// assigned_Jump ends up as the weapon's. Fields are not cleared first, so a type no equipped
    /// part supplies keeps its previous state.
    /// </summary>
    void ResetStates()
    {
        if (part_character != null)
        {
            SetDefaults(part_character);
        }
        if (part_leg != null)
        {
            SetDefaults(part_leg);
        }
        if (part_arm != null)
        {
            SetDefaults(part_arm);
        }
        if (part_body != null)
        {
            SetDefaults(part_body);
        }
        if (part_head != null)
        {
            SetDefaults(part_head);
        }
        if (current_Weapon != null)
        {
            SetDefaults(current_Weapon);
        }
    }

    /// <summary>
    /// Same order as ResetStates, so a later part with disableOthers can hide pieces an earlier
    /// part put on the same bone.
    /// </summary>
    void ResetMeshes()
    {
        if (part_character != null)
        {
            SetMesh(part_character);
        }
        if (part_leg != null)
        {
            SetMesh(part_leg);
        }
        if (part_arm != null)
        {
            SetMesh(part_arm);
        }
        if (part_body != null)
        {
            SetMesh(part_body);
        }
        if (part_head != null)
        {
            SetMesh(part_head);
        }
        if (current_Weapon != null)
        {
            SetMesh(current_Weapon);
        }
    }

    CollectibleWeapon GetWeapon(Weapon_Places position)
    {
        switch (position)
        {
            case Weapon_Places.LEFT:
                return leftWeapon;
            case Weapon_Places.RIGHT:
                return rightWeapon;
            case Weapon_Places.NORMAL:
                return defaultWeapon;
            default:
                // Reached only for a value outside the enum's three members.
                throw new InvalidOperationException("Unknown weapon position '" + position + "'");
        }
    }

    #endregion

    #region State Machine Controls
    public void CheckWeapon()
    {
        // Runs only while the current state accepts input. It switches when the wanted slot
        // differs; otherwise it re-runs the setter when the slot's weapon is no longer
        // current_Weapon, for example after that slot was refilled.
        if (currentState && currentState.canInput)
        {
            Weapon_Places checkCurrentInput = GameInput.alternativeWeaponSelection ? GetSelectedWeaponPositionAlternative() : GetSelectedWeaponPosition();
            if (checkCurrentInput != CurrentWeaponPosition)
            {
                CurrentWeaponPosition = checkCurrentInput;
            }
            else
            {
                var giveWeapon = GetWeapon(CurrentWeaponPosition);
                if (giveWeapon != current_Weapon)
                {
                    CurrentWeaponPosition = CurrentWeaponPosition;
                }
            }
        }
    }

    /// <summary>
    /// Hold mode: a side weapon is active only while its button is held; otherwise the main weapon
    /// is chosen. Left is checked before right.
    /// </summary>
    Weapon_Places GetSelectedWeaponPosition()
    {
        bool gotLeft = GameInput.IsPressed(InputButton.WeaponLeft);
        bool gotRight = GameInput.IsPressed(InputButton.WeaponRight);

        // Holding both buttons picks the main weapon, unless GameInput.allowSpecialRunKey is set,
        // in which case the left and right checks below decide.
        if (!GameInput.allowSpecialRunKey)
        {
            if (gotLeft && gotRight)
            {
                return Weapon_Places.NORMAL;
            }
        }

        // Because && binds tighter than ||, this is (button held and left can be equipped) or (no
        // main weapon and left is primary). So with no main weapon, a primary left weapon is
        // chosen without any button pressed.
        if (gotLeft && (leftWeapon != null && leftWeapon.canBeEquipped) || (defaultWeapon == null && leftWeapon != null && leftWeapon.IsPrimary))
        {
            return Weapon_Places.LEFT;
        }

        if (gotRight && (rightWeapon != null && rightWeapon.canBeEquipped) || (defaultWeapon == null && rightWeapon != null && rightWeapon.IsPrimary))
        {
            return Weapon_Places.RIGHT;
        }

        return Weapon_Places.NORMAL;
    }

    /// <summary>
    /// Toggle mode: a primary side weapon is chosen on the frame its button is pressed and stays
    /// chosen; a non-primary side weapon lasts only while its button is held and then hands back to
    /// PreviousPrimarySelected. Returning CurrentWeaponPosition means no change.
    /// </summary>
    Weapon_Places GetSelectedWeaponPositionAlternative()
    {
        bool gotLeft = GameInput.IsPressed(InputButton.WeaponLeft);
        bool gotRight = GameInput.IsPressed(InputButton.WeaponRight);

        if (!GameInput.allowSpecialRunKey)
        {
            if (gotLeft && gotRight)
            {
                return PreviousPrimarySelected;
            }
        }

        // Left is resolved before right, so when both could apply on the same frame, the left
        // result wins.
        if (leftWeapon != null && leftWeapon.canBeEquipped)
        {
            if (leftWeapon.IsPrimary)
            {
                if (GameInput.WasPressed(InputButton.WeaponLeft))
                {
                    return Weapon_Places.LEFT;
                }
            }
            else
            {
                if (gotLeft)
                {
                    return Weapon_Places.LEFT;
                }
                else if (CurrentWeaponPosition == Weapon_Places.LEFT)
                {
                    return PreviousPrimarySelected;
                }
            }
        }
        else if (leftWeapon == null && CurrentWeaponPosition == Weapon_Places.LEFT)
        {
            // The left slot is selected but has emptied, so selection moves to the main slot.
            return Weapon_Places.NORMAL;
        }

        if (rightWeapon != null && rightWeapon.canBeEquipped)
        {
            if (rightWeapon.IsPrimary)
            {
                if (GameInput.WasPressed(InputButton.WeaponRight))
                {
                    return Weapon_Places.RIGHT;
                }
            }
            else
            {
                if (gotRight)
                {
                    return Weapon_Places.RIGHT;
                }
                else if (CurrentWeaponPosition == Weapon_Places.RIGHT)
                {
                    return PreviousPrimarySelected;
                }
            }
        }
        else if (rightWeapon == null && CurrentWeaponPosition == Weapon_Places.RIGHT)
        {
            return Weapon_Places.NORMAL;
        }

        // The centre button picks the main weapon only if one is equipped; otherwise the current
        // choice is kept.
        if (defaultWeapon != null && GameInput.WasPressed(InputButton.WeaponCentre))
        {
            return Weapon_Places.NORMAL;
        }

        return CurrentWeaponPosition;
    }

    /// <summary>
    /// Copies the part's state components into the assigned_* field for each known type. Only the
    /// types listed have fields; a part with two states of the same type leaves the last one found.
    /// </summary>
    public void SetDefaults(CollectiblePart part)
    {
        CharacterState[] states = part.GetComponents<CharacterState>();
        foreach (CharacterState state in states)
        {
            switch (state.stateType)
            {
                case CharacterState.StateType.WALK:
                    assigned_Walk = state;
                    break;
                case CharacterState.StateType.RUN:
                    assigned_Run = state;
                    break;
                case CharacterState.StateType.JUMP:
                    assigned_Jump = state;
                    break;
                case CharacterState.StateType.DOUBLE_JUMP:
                    assigned_DoubleJump = state;
                    break;
                case CharacterState.StateType.RUNNING_JUMP:
                    assigned_RunningJump = state;
                    break;
                case CharacterState.StateType.FALL:
                    assigned_Fall = state;
                    break;
                case CharacterState.StateType.FALL_RECOVERY:
                    assigned_FallRecovery = state;
                    break;
                case CharacterState.StateType.HIT_STUN:
                    assigned_HitStun = state;
                    break;
                case CharacterState.StateType.KNOCKED_DOWN:
                    assigned_KnockedDown = state;
                    break;
                case CharacterState.StateType.DEATH:
                    assigned_Death = state;
                    break;
            }
        }
    }

    public void ReleasePart(CollectiblePart part)
    {
        // Drops the part as a collectible half a unit along the player's own up axis, so the drop
        // point follows the player's orientation.
        part.SetCollectible(transform.position + transform.up * 0.5f);
    }

    public bool interruptible = true;
    public CombatSystem.Hit_Strength knockedDownResistance = CombatSystem.Hit_Strength.HARD;
    public CombatSystem.Hit_Strength hitStunResistance = CombatSystem.Hit_Strength.MEDIUM;

    /// <summary>
    /// Seconds of speed-scaled fixed time after which FixedUpdate restores isRecovered and
    /// isRecovered_Hard even if the player never reaches a recovering state.
    /// </summary>
    float timeToRecover = 8;
    float timeToRecover_Hard = 8;

    /// <summary>
    /// Unlike the other setters, this one does not restart the walk state when it is already
    /// current.
    /// </summary>
    public void SetWalk()
    {
        if (currentState != assigned_Walk)
        {
            SetState(assigned_Walk);
        }
    }

    public void SetRun()
    {
        SetState(assigned_Run);
    }

    public void SetJump()
    {
        SetState(assigned_Jump);
    }

    public void SetDoubleJump()
    {
        SetState(assigned_DoubleJump);
    }



    public void SetFall()
    {
        SetState(assigned_Fall);
    }

    public void SetFallRecovery()
    {
        SetState(assigned_FallRecovery);
    }

    public void SetKnockDown()
    {
        SetState(assigned_KnockedDown);
    }

    public void SetHitStun()
    {
        // On the ground a hit stuns; in the air it knocks the player down. currentState must
        // already be set.
        if (currentState.CheckGround())
        {
            SetState(assigned_HitStun);
        }
        else
        {
            SetState(assigned_KnockedDown);
        }
    }

    public void SetDeath()
    {
        SetState(assigned_Death);
    }

    public void SetState(CharacterState.StateType state)
    {
        // Forces a state by type. Types without a case, such as DOUBLE_JUMP and RUNNING_JUMP, only
        // log a warning and leave the state unchanged.
        switch (state)
        {
            case CharacterState.StateType.WALK:
                SetWalk();
                break;
            case CharacterState.StateType.RUN:
                SetRun();
                break;
            case CharacterState.StateType.FALL_RECOVERY:
                SetFallRecovery();
                break;
            case CharacterState.StateType.JUMP:
                SetJump();
                break;
            case CharacterState.StateType.FALL:
                SetFall();
                break;
            case CharacterState.StateType.HIT_STUN:
                SetHitStun();
                break;
            case CharacterState.StateType.KNOCKED_DOWN:
                SetKnockDown();
                break;
            case CharacterState.StateType.DEATH:
                SetDeath();
                break;
            default:
                Debug.LogWarning("Unable to set state '" + state + "' forcefully.");
                break;
        }
    }

    /// <summary>
    /// Tries to enter the given state, falling back along alternativeState whenever the state is
    /// blocked. The gates are, in order: recovery flags, the state's own CheckSet, and a current
    /// DEATH state. On success, the old state ends and the new one inherits the old state's
    /// movement direction, up vector and stored rotation.
    /// </summary>
    public virtual void SetState(CharacterState state)
    {
        // Example: a state with needsRecover is requested before the recovery flag has come back;
        // the state is refused and its alternativeState, if any, is tried through this same
        // method.
        if (!isRecovered && state.needsRecover)
        {
            if (state.alternativeState)
            {
                SetState(state.alternativeState);
            }
            return;
        }

        if (!isRecovered_Hard && state.needsRecover_Hard)
        {
            if (state.alternativeState)
            {
                SetState(state.alternativeState);
            }
            return;
        }

        if (state.CheckSet())
        {
            // Every successful path passes this check, so this method never leaves a DEATH state.
            if (currentState && currentState.stateType == CharacterState.StateType.DEATH)
            {
                if (state.alternativeState)
                {
                    SetState(state.alternativeState);
                }
                return;
            }

            // Each entered jump, double jump or running jump adds one to the JUMPS unlock.
            if (state.stateType == CharacterState.StateType.JUMP || state.stateType == CharacterState.StateType.DOUBLE_JUMP || state.stateType == CharacterState.StateType.RUNNING_JUMP)
            {
                GameFlow.Unlocks.Unlock_System.IncrementUnlock("JUMPS");
            }

            // Entering a state that needs recovery clears the flag and restarts its timer, so
            // further needsRecover states are refused until FixedUpdate restores the flag.
            if (state.needsRecover)
            {
                isRecovered = false;
                recoveryTimer = 0;
            }
            if (state.needsRecover_Hard)
            {
                isRecovered_Hard = false;
                recoveryTimer_Hard = 0;
            }

            // Defaults for the very first state: the gravity vector as up and the model's forward
            // as the move direction.
            Vector3 storeUpDir = gravityVector;
            Vector3 storeMoveDir = model.forward;
            Quaternion storeReturningRot = Quaternion.identity;

            // The old state is ended and disabled before the handover, so only one state component
            // runs its update.
            if (currentState)
            {
                currentState.EndState();
                currentState.activeState = false;
                currentState.enabled = false;

                storeUpDir = currentState.upDir;
                storeMoveDir = currentState.moveDir;
                storeReturningRot = currentState.previousRot;
            }

            previousState = currentState;
            currentState = state;
            currentState.enabled = true;

            currentState.moveDir = storeMoveDir;
            currentState.upDir = storeUpDir;
            currentState.previousRot = storeReturningRot;

            currentState.SetState();

            // Modifiers are reapplied to the new state without advancing their time, so effects
            // they impose hold after the state resets its own values.
            foreach (var mod in modifiers)
            {
                mod.UpdateWithoutTimeIncrease(this);
            }
        }
        else if (state.alternativeState)
        {
            // A state that fails its own CheckSet falls through to its alternative, if it has one.
            SetState(state.alternativeState);
        }
    }

    /// <summary>
    /// Enumerated lazily in the order character, head, body, arm, leg, current weapon. Side weapons
    /// that are not selected contribute nothing.
    /// </summary>
    public IEnumerable<CharacterState> GetAllStates()
    {
        if (part_character)
        {
            foreach (var state in part_character.StateList)
            {
                yield return state;
            }
        }
        if (part_head)
        {
            foreach (var state in part_head.StateList)
            {
                yield return state;
            }
        }
        if (part_body)
        {
            foreach (var state in part_body.StateList)
            {
                yield return state;
            }
        }
        if (part_arm)
        {
            foreach (var state in part_arm.StateList)
            {
                yield return state;
            }
        }
        if (part_leg)
        {
            foreach (var state in part_leg.StateList)
            {
                yield return state;
            }
        }
        if (current_Weapon)
        {
            foreach (var state in current_Weapon.StateList)
            {
                yield return state;
            }
        }
    }

    /// <summary>
    /// Same order and scope as GetAllStates, filtered to one state type.
    /// </summary>
    public IEnumerable<CharacterState> GetStates(CharacterState.StateType state)
    {
        if (part_character)
        {
            foreach (var partState in GetPartStates(part_character, state))
            {
                yield return partState;
            }
        }
        if (part_head)
        {
            foreach (var partState in GetPartStates(part_head, state))
            {
                yield return partState;
            }
        }
        if (part_body)
        {
            foreach (var partState in GetPartStates(part_body, state))
            {
                yield return partState;
            }
        }
        if (part_arm)
        {
            foreach (var partState in GetPartStates(part_arm, state))
            {
                yield return partState;
            }
        }
        if (part_leg)
        {
            foreach (var partState in GetPartStates(part_leg, state))
            {
                yield return partState;
            }
        }
        if (current_Weapon)
        {
            foreach (var partState in GetPartStates(current_Weapon, state))
            {
                yield return partState;
            }
        }
    }

    IEnumerable<CharacterState> GetPartStates(CollectiblePart part, CharacterState.StateType state)
    {
        foreach (var partState in part.StateList)
        {
            if (partState.stateType == state)
            {
                yield return partState;
            }
        }
    }

    /// <summary>
    /// The type list mirrors modifiers one-for-one, so a type can appear more than once when the
    /// same kind of modifier stacks. A modifier already in the list is only initialized again,
    /// which restarts its time.
    /// </summary>
    public void AddModifier(Player_Modifier mod)
    {
        if (!modifiers.Contains(mod))
        {
            modifiers.Add(mod);
            modifier_Types.Add(mod.GetType());
        }
        mod.InitializeModifier(this);
    }

    public void RemoveModifier(Player_Modifier mod)
    {
        // EndModifier runs before removal, so the modifier still sees itself listed while undoing
        // its effect. List.Remove drops only the first matching type entry, keeping one entry per
        // stacked modifier that remains.
        mod.EndModifier(this);
        modifiers.Remove(mod);
        modifier_Types.Remove(mod.GetType());
        // Only modifiers flagged autoKill are destroyed; others survive removal and can be added
        // again.
        if (mod.autoKill)
        {
            Destroy(mod);
        }
    }
    #endregion

    #region Update
    void Update()
    {
        // In states that accept input, weapon choice and full combo input are read; in other
        // states only evade and jump cancels are checked. Either path can fill storedCombo for the
        // next FixedUpdate.
        if (currentState.canInput)
        {
            CheckWeapon();
            CheckInput();
        }
        else
        {
            CheckInputEvadeJump();
        }

        currentState.UpdateDraw();

        // Every 30 seconds, the whole minutes since Initialize are written to SURVIVE_TIME if they
        // exceed the stored value. Example: 150 seconds in gives 150 / 60 = 2 minutes.
        if (Time.time > lastSurviveCheck + 30f)
        {
            lastSurviveCheck = Time.time;
            int surviveTimeInc = (int)(Time.time - startTime);
            int surviveMin = surviveTimeInc / 60;

            int currentSurvive = GameFlow.Unlocks.Unlock_System.GetUnlock("SURVIVE_TIME").unlock_value;

            if (currentSurvive < surviveMin)
            {
                GameFlow.Unlocks.Unlock_System.SetUnlock("SURVIVE_TIME", surviveMin);
            }
        }
    }

    void LateUpdate()
    {
        currentState.LateUpdateDraw();
    }

    void OnDestroy()
    {
        // The model object is destroyed along with the player, and the static player reference is
        // cleared only if it still points to this instance.
        Destroy(model.gameObject);
        if (Level_Controller.player == this)
        {
            Level_Controller.player = null;
        }
    }
    #endregion

    #region Physics
    void FixedUpdate()
    {
        // Runs before the state update, so a tunnelling correction or enemy pass-through from the
        // last step is settled before the state moves the body again.
        CheckPhysicsIntegrity();

        // Expired modifiers are gathered into sets first, because RemoveModifier changes the
        // modifiers list and that list cannot be modified while it is being enumerated.
        var removeMods = new HashSet<Player_Modifier>();
        var calculateMods = new HashSet<Player_Modifier>();

        foreach (var mod in modifiers)
        {
            // A negative modifierLength means the modifier has no time limit; otherwise it expires
            // once timeEllapsed reaches the length.
            if (mod.modifierLength >= 0 && mod.timeEllapsed >= mod.modifierLength)
            {
                removeMods.Add(mod);
            }
            else
            {
                calculateMods.Add(mod);
            }
        }

        foreach (var mod in removeMods)
        {
            RemoveModifier(mod);
        }

        // The combo buffered by Update is entered at the start of the physics step, and the input
        // buffer is cleared so the same presses are not matched again.
        if (storedCombo != null)
        {
            SetState(storedCombo);
            GameInput.ClearBuffer();
            storedCombo = null;
        }

        currentState.UpdateState();

        foreach (var mod in calculateMods)
        {
            mod.UpdateModifier(this);
        }

        // Evading and falling use a mass of 100 instead of 1, so collisions with other rigidbodies
        // push the player much less in those states.
        if (currentState.stateType == CharacterState.StateType.EVADE || currentState.stateType == CharacterState.StateType.FALL)
        {
            RigidBody.mass = 100;
        }
        else
        {
            RigidBody.mass = 1;
        }
        // Time.deltaTime inside FixedUpdate is the fixed step. Scaling it by speedFactor makes a
        // 0.5 factor stretch the 8-second recovery to 16 seconds.
        recoveryTimer += Time.deltaTime * speedFactor;
        recoveryTimer_Hard += Time.deltaTime * speedFactor;

        // Walking, recovering from a fall, running out the timer, or a state flagged
        // recoversOnEnter restores each flag. Only SetState clears them.
        if (currentState.stateType == CharacterState.StateType.WALK || currentState.stateType == CharacterState.StateType.FALL_RECOVERY || recoveryTimer > timeToRecover || currentState.recoversOnEnter)
        {
            isRecovered = true;
        }
        if (currentState.stateType == CharacterState.StateType.WALK || currentState.stateType == CharacterState.StateType.FALL_RECOVERY || recoveryTimer_Hard > timeToRecover_Hard || currentState.recoversOnEnter)
        {
            isRecovered_Hard = true;
        }
    }

    /// <summary>
    /// Position at the end of the last physics check, used to measure how far the body moved in one
    /// fixed step.
    /// </summary>
    Vector3 previousPos = Vector3.zero;
    float recoveryTimer = 0;
    float recoveryTimer_Hard = 0;

    [SerializeField]
    float physicsCorrection = 0.01f;

    [SerializeField]
    float physicsCapsuleRadius = 0.95f;

    /// <summary>
    /// The reduced input check used while the state blocks normal input but allows fast cancels: it
    /// runs the same combo search as CheckInput, but only EVADE, JUMP and DOUBLE_JUMP states can be
    /// buffered.
    /// </summary>
    public void CheckInputEvadeJump()
    {
        if (currentState.allowsFastEvadeJumpCancel)
        {
            if (Game_Controller.isInControl)
            {
                // Slot 0 holds the live state and slot 1 holds the default part's state of the
                // same type, so each part's combos are checked from both. Types without a default
                // mapping leave slot 1 null.
                CharacterState[] currentStates = new CharacterState[2];
                switch (currentState.stateType)
                {
                    case CharacterState.StateType.WALK:
                        currentStates[1] = default_assigned_Walk;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.RUN:
                        currentStates[1] = default_assigned_Run;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.JUMP:
                        currentStates[1] = default_assigned_Jump;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.DOUBLE_JUMP:
                        currentStates[1] = default_assigned_DoubleJump;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.RUNNING_JUMP:
                        currentStates[1] = default_assigned_RunningJump;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.FALL:
                        currentStates[1] = default_assigned_Fall;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.FALL_RECOVERY:
                        currentStates[1] = default_assigned_FallRecovery;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.HIT_STUN:
                        currentStates[1] = default_assigned_HitStun;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.KNOCKED_DOWN:
                        currentStates[1] = default_assigned_KnockedDown;
                        currentStates[0] = currentState;
                        break;
                    case CharacterState.StateType.DEATH:
                        currentStates[1] = default_assigned_Death;
                        currentStates[0] = currentState;
                        break;
                    default:
                        currentStates[0] = currentState;
                        currentStates[1] = null;
                        break;
                }
                CharacterState returnState = null;

                // Starts from any combo already buffered. After each match it is reset to null, so
                // each CheckStateInput call starts fresh, while returnState keeps the last
                // non-null match.
                CharacterState viableState = storedCombo;
                CharacterState[] partStates;

                // Collects the states allowed to be buffered; the final pop loop accepts
                // returnState only if it is one of these.
                Stack<CharacterState> viablesReached = new Stack<CharacterState>();

                if (part_default != null)
                {
                    partStates = part_default.StateList;
                    foreach (var item in partStates)
                    {
                        if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                        {
                            viablesReached.Push(item);
                        }
                    }


                    // The default-type state is checked before the live state, so for the same
                    // part a match from the live state overrides one from the default state.
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }

                {
                    // Parts are visited as weapon, character, leg, arm and body, with head last,
                    // so when several parts match, the head's result is the one kept.
                    if (current_Weapon != null)
                    {
                        partStates = current_Weapon.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    if (part_character != null)
                    {
                        partStates = part_character.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    if (part_leg != null)
                    {
                        partStates = part_leg.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    if (part_arm != null)
                    {
                        partStates = part_arm.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    if (part_body != null)
                    {
                        partStates = part_body.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    if (part_head != null)
                    {
                        partStates = part_head.StateList;
                        foreach (var item in partStates)
                        {
                            if (item.stateType == CharacterState.StateType.EVADE || item.stateType == CharacterState.StateType.JUMP || item.stateType == CharacterState.StateType.DOUBLE_JUMP)
                            {
                                viablesReached.Push(item);
                            }
                        }
                        viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }

                        viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                        if (viableState != null)
                        {
                            returnState = viableState;
                            viableState = null;
                        }
                    }
                    // If the match has the same runtime class as one of the default part's states,
                    // it is swapped for the equipped state of that type. For example, matching the
                    // default JUMP class while a leg part supplies its own JUMP state yields the
                    // leg's state.
                    foreach (var part in part_default_object.GetComponents<CharacterState>())
                    {
                        if (returnState != null && returnState.GetType() == part.GetType())
                        {
                            switch (part.stateType)
                            {
                                case CharacterState.StateType.WALK:
                                    returnState = assigned_Walk;
                                    break;
                                case CharacterState.StateType.RUN:
                                    returnState = assigned_Run;
                                    break;
                                case CharacterState.StateType.JUMP:
                                    returnState = assigned_Jump;
                                    break;
                                case CharacterState.StateType.DOUBLE_JUMP:
                                    returnState = assigned_DoubleJump;
                                    break;
                                case CharacterState.StateType.RUNNING_JUMP:
                                    returnState = assigned_RunningJump;
                                    break;
                                case CharacterState.StateType.FALL:
                                    returnState = assigned_Fall;
                                    break;
                                case CharacterState.StateType.FALL_RECOVERY:
                                    returnState = assigned_FallRecovery;
                                    break;
                                case CharacterState.StateType.HIT_STUN:
                                    returnState = assigned_HitStun;
                                    break;
                                case CharacterState.StateType.KNOCKED_DOWN:
                                    returnState = assigned_KnockedDown;
                                    break;
                                case CharacterState.StateType.DEATH:
                                    returnState = assigned_Death;
                                    break;
                            }
                        }

                    }

                    // The match is buffered only if it is among the collected candidates.
                    // Otherwise storedCombo keeps its earlier value, which can happen when the
                    // match is an attack or a remapped state outside this filter.
                    if (returnState != null)
                    {
                        bool complete = false;
                        while (!complete && viablesReached.Count > 0)
                        {
                            CharacterState falseBack = viablesReached.Pop();

                            if (falseBack == returnState)
                            {
                                storedCombo = falseBack;
                                complete = true;
                            }
                             
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Full input check for states that accept input: every state of every visited part is a
    /// candidate, and the best match is stored in storedCombo for FixedUpdate to enter.
    /// </summary>
    public void CheckInput()
    {
        if (currentState.canInput && Game_Controller.isInControl)
        {
            CharacterState[] currentStates = new CharacterState[2];
            switch (currentState.stateType)
            {
                case CharacterState.StateType.WALK:
                    currentStates[1] = default_assigned_Walk;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.RUN:
                    currentStates[1] = default_assigned_Run;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.JUMP:
                    currentStates[1] = default_assigned_Jump;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.DOUBLE_JUMP:
                    currentStates[1] = default_assigned_DoubleJump;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.RUNNING_JUMP:
                    currentStates[1] = default_assigned_RunningJump;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.FALL:
                    currentStates[1] = default_assigned_Fall;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.FALL_RECOVERY:
                    currentStates[1] = default_assigned_FallRecovery;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.HIT_STUN:
                    currentStates[1] = default_assigned_HitStun;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.KNOCKED_DOWN:
                    currentStates[1] = default_assigned_KnockedDown;
                    currentStates[0] = currentState;
                    break;
                case CharacterState.StateType.DEATH:
                    currentStates[1] = default_assigned_Death;
                    currentStates[0] = currentState;
                    break;
                default:
                    currentStates[0] = currentState;
                    currentStates[1] = null;
                    break;
            }
            CharacterState returnState = null;

            // Starts from the combo already buffered this frame. Each non-null match replaces
            // returnState and resets the candidate, so the last part visited that matches wins.
            CharacterState viableState = storedCombo;
            CharacterState[] partStates;

            Stack<CharacterState> viablesReached = new Stack<CharacterState>();

            if (part_default != null)
            {
                partStates = part_default.StateList;
                // Every state of the default part can be buffered here, not only evades and jumps
                // as in the cancel check.
                foreach (var item in partStates)
                {
                    viablesReached.Push(item);
                }
                viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                if (viableState != null)
                {
                    returnState = viableState;
                    viableState = null;
                }

                viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                if (viableState != null)
                {
                    returnState = viableState;
                    viableState = null;
                }
            }

            {
                // Visit order is default part, current weapon, character, leg, arm, body, head;
                // later parts override earlier matches.
                if (current_Weapon != null)
                {
                    partStates = current_Weapon.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                if (part_character != null)
                {
                    partStates = part_character.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                if (part_leg != null)
                {
                    partStates = part_leg.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                if (part_arm != null)
                {
                    partStates = part_arm.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                if (part_body != null)
                {
                    partStates = part_body.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                if (part_head != null)
                {
                    partStates = part_head.StateList;
                    foreach (var item in partStates)
                    {
                        viablesReached.Push(item);
                    }
                    viableState = ComboManager.CheckStateInput(currentStates[1], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }

                    viableState = ComboManager.CheckStateInput(currentStates[0], viableState, partStates);

                    if (viableState != null)
                    {
                        returnState = viableState;
                        viableState = null;
                    }
                }
                // The same remap as in the cancel check: a match whose class is that of a
                // default-part state becomes the assigned state of that type, so equipment
                // overrides take effect.
                foreach (var part in part_default_object.GetComponents<CharacterState>())
                {
                    if (returnState != null && returnState.GetType() == part.GetType())
                    {
                        switch (part.stateType)
                        {
                            case CharacterState.StateType.WALK:
                                returnState = assigned_Walk;
                                break;
                            case CharacterState.StateType.RUN:
                                returnState = assigned_Run;
                                break;
                            case CharacterState.StateType.JUMP:
                                returnState = assigned_Jump;
                                break;
                            case CharacterState.StateType.DOUBLE_JUMP:
                                returnState = assigned_DoubleJump;
                                break;
                            case CharacterState.StateType.RUNNING_JUMP:
                                returnState = assigned_RunningJump;
                                break;
                            case CharacterState.StateType.FALL:
                                returnState = assigned_Fall;
                                break;
                            case CharacterState.StateType.FALL_RECOVERY:
                                returnState = assigned_FallRecovery;
                                break;
                            case CharacterState.StateType.HIT_STUN:
                                returnState = assigned_HitStun;
                                break;
                            case CharacterState.StateType.KNOCKED_DOWN:
                                returnState = assigned_KnockedDown;
                                break;
                            case CharacterState.StateType.DEATH:
                                returnState = assigned_Death;
                                break;
                        }
                    }

                }

                // Buffers the match only if it was among the collected states, found by popping
                // the stack until it appears; a failed search leaves storedCombo as it was.
                if (returnState != null)
                {
                    bool complete = false;
                    while (!complete && viablesReached.Count > 0)
                    {
                        CharacterState falseBack = viablesReached.Pop();

                        if (falseBack == returnState)
                        {
                            storedCombo = falseBack;
                            complete = true;
                        }

                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Enemy colliders whose contact with the player capsule is currently ignored. The list is
    /// rebuilt every fixed step by CheckPhysicsIntegrity.
    /// </summary>
    List<Collider> disabledColliders;

    /// <summary>
    /// Keeps the capsule from passing through the ground on a fast move, and lets the player pass
    /// through enemies it overlaps: collisions with overlapped enemies are ignored for one step and
    /// restored the next, unless the overlap persists.
    /// </summary>
    void CheckPhysicsIntegrity()
    {
        if (CapCollider)
        {
            // Only moves longer than 1.95 radii in one step are swept. Example: a radius of 0.5
            // sweeps any move over 0.975 units.
            if (Vector3.Distance(previousPos, transform.position) > CapCollider.radius * 1.95f)
            {
                Vector3 dir = (transform.position - previousPos).normalized;

                RaycastHit hit;

                // The sweep starts one radius up from the previous position, uses a sphere of half
                // the radius, covers the full distance moved, and only hits the ground layers.
                if(Physics.SphereCast(previousPos + transform.up * CapCollider.radius, CapCollider.radius/2f, dir, out hit, Vector3.Distance(previousPos, transform.position), groundLayerMask))
                {
                    // Places the capsule base 0.05 units short of the hit point along the move and
                    // one radius down, undoing the one-radius lift of the cast.
                    transform.position = hit.point - dir * 0.05f - transform.up * CapCollider.radius;
                }
                
            }

        }
        // Updated after any correction, so the next step measures from the corrected position.
        // Teleports should call ResetPhysicsPosition so they are not swept.
        previousPos = transform.position;

        List<Collider> finalDisabledColliders = new List<Collider>();
        // Each enemy that is still active has collision restored. Either collider is briefly
        // enabled around Physics.IgnoreCollision if it was disabled, then put back as it was.
        if (disabledColliders != null)
        {
            foreach (var item in disabledColliders)
            {
                if (item && item.gameObject.activeInHierarchy)
                {
                    bool turnOffColliderState = false;
                    bool turnOffCharacterState = false;
                    if (!item.enabled)
                    {
                        item.enabled = true;
                        turnOffColliderState = true;
                    }
                    if (!CapCollider.enabled)
                    {
                        CapCollider.enabled = true;
                        turnOffCharacterState = true;
                    }
                    Physics.IgnoreCollision(CapCollider, item, false);
                    if (turnOffColliderState)
                    {
                        item.enabled = false;
                    }
                    if (turnOffCharacterState)
                    {
                        CapCollider.enabled = false;
                    }
                }
                else if (item)
                {
                    // Inactive enemies stay ignored and are kept for a later step; destroyed ones
                    // are dropped from the list.
                    finalDisabledColliders.Add(item);
                }
            }
        }

        disabledColliders = finalDisabledColliders;

        // Two small spheres, 0.4 radii wide, at the capsule's bottom and top centres. Any active
        // enemy found is ignored for this step and its state gets PlayerCollision(null). Because
        // active entries are restored every step, an enemy that stays overlapped is re-added and
        // notified again on each fixed step.
        foreach (var item in Physics.OverlapSphere(transform.position + transform.up * CapCollider.radius, CapCollider.radius * 0.4f, enemy_LayerMask))
        {
            if (!disabledColliders.Contains(item) && item.gameObject.activeInHierarchy && CapCollider.enabled)
            {
                disabledColliders.Add(item);
                Physics.IgnoreCollision(CapCollider, item);
                Enemy_CharacterController eCC = CombatSystem.GetEnemyController(item);
                if (eCC != null)
                {
                    eCC.currentState.PlayerCollision(null);
                }
            }
        }
        foreach (var item in Physics.OverlapSphere(transform.position + transform.up * (CapCollider.height - CapCollider.radius), CapCollider.radius * 0.4f, enemy_LayerMask))
        {
            if (!disabledColliders.Contains(item) && item.gameObject.activeInHierarchy && CapCollider.enabled)
            {
                disabledColliders.Add(item);
                Physics.IgnoreCollision(CapCollider, item);
                Enemy_CharacterController eCC = CombatSystem.GetEnemyController(item); 
                if (eCC != null)
                {
                    eCC.currentState.PlayerCollision(null);
                }
            }
        }
    }

    #region PartInteractions

    /// <summary>
    /// The incoming strength passes through arm, leg, body, head and then the current weapon, each
    /// taking the previous result; the character part is not consulted.
    /// </summary>
    public virtual CombatSystem.Hit_Strength HitByAttack(CombatSystem.Hit_Strength strength)
    {
        if (part_arm != null)
        {
            strength = part_arm.HitByAttack(strength);
        }
        if (part_leg != null)
        {
            strength = part_leg.HitByAttack(strength);
        }
        if (part_body != null)
        {
            strength = part_body.HitByAttack(strength);
        }
        if (part_head != null)
        {
            strength = part_head.HitByAttack(strength);
        }
        if (current_Weapon != null)
        {
            strength = current_Weapon.HitByAttack(strength);
        }

        return strength;
    }

    public virtual void EnemyHurt(Enemy_CharacterController enemy, int damage, bool dead = false)
    {

        // The current state is told first, then the arm, leg, body, head and current weapon, so
        // parts see the hit after the state has handled it.
        currentState.EnemyHurt(enemy, damage, dead);
        if (part_arm != null)
        {
            part_arm.EnemyHurt(enemy, damage, dead);
        }
        if (part_leg != null)
        {
            part_leg.EnemyHurt(enemy, damage, dead);
        }
        if (part_body != null)
        {
            part_body.EnemyHurt(enemy, damage, dead);
        }
        if (part_head != null)
        {
            part_head.EnemyHurt(enemy, damage, dead);
        }
        if (current_Weapon != null)
        {
            current_Weapon.EnemyHurt(enemy, damage, dead);
        }
    }
    #endregion

    #region XPSystem
    public void ModifyXP(int amm)
    {
        // The cast truncates toward zero: 7 with xpMod 1.5 gives 10, and -7 gives -10.
        int modAmount = (int)(((float)amm) * xpMod);
        playerXP.AddParts(modAmount);
    }

    public void SpendBuckets(int amount)
    {
        // Negative amounts throw. An amount larger than the buckets held is silently ignored,
        // because SubtractBuckets' false result is discarded.
        if (amount < 0)
        {
            throw new ArgumentOutOfRangeException("amount", "Buckets to spend cannot be less than 0");
        }

        playerXP.SubtractBuckets(amount);
    }

    public int GetTotalXP()
    {
        // Counts the pool plus the XP each equipped part and all three weapons have accumulated,
        // selected or not.
        int total = playerXP.TotalParts;

        if (part_character != null)
        {
            total += part_character.GetAccumulatedXP();
        }
        if (part_leg != null)
        {
            total += part_leg.GetAccumulatedXP();
        }
        if (part_arm != null)
        {
            total += part_arm.GetAccumulatedXP();
        }
        if (part_body != null)
        {
            total += part_body.GetAccumulatedXP();
        }
        if (part_head != null)
        {
            total += part_head.GetAccumulatedXP();
        }
        if (leftWeapon != null)
        {
            total += leftWeapon.GetAccumulatedXP();
        }
        if (defaultWeapon != null)
        {
            total += defaultWeapon.GetAccumulatedXP();
        }
        if (rightWeapon != null)
        {
            total += rightWeapon.GetAccumulatedXP();
        }
        return total;
    }
    #endregion

    #region PhysicsCollisions

    void OnCollisionEnter(Collision collision)
    {
        if (currentState)
        {
            currentState.PassCollision(collision);

            // Any tag containing "Ground" counts, so several ground tags can be told apart through
            // lastGroundTouched.
            if (collision.gameObject.tag.Contains("Ground"))
            {
                lastGroundTouched = collision.gameObject.tag;
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        // Unlike OnCollisionEnter, this and OnCollisionExit assume currentState is set, so
        // collisions before Initialize throw.
        currentState.PassCollisionStay(collision);
    }

    void OnCollisionExit(Collision collision)
    {
        currentState.PassCollisionExit(collision);
    }
    #endregion

    /// <summary>
    /// Call after moving the player directly, so the next CheckPhysicsIntegrity does not read the
    /// jump as tunnelling and sweep the player back.
    /// </summary>
    public void ResetPhysicsPosition()
    {
        previousPos = transform.position;
    }

    #region Modifiers
    public void ModifyMaxHealth(int inc)
    {
        // Goes through the private ExtraHealth setter, so the missing health is preserved on a
        // gain, current health is clamped on a loss, and the maximum is capped at 40.
        ExtraHealth += +inc;
    }

    public void ModifyDamageBoost(int damageInc)
    {
        damageBoost += damageInc;
    }

    public void ModifyResistances(int physicalInc, int electricInc, int plasmaInc)
    {
        physicalHitResistance += physicalInc;
        electricalHitResistance += electricInc;
        plasmaHitResistance += plasmaInc;
    }
    #endregion

    void CheckMaxHealth()
    {
        int unlockMaxHealth = GameFlow.Unlocks.Unlock_System.GetUnlock("MAX_HEARTS").unlock_value;
        int unlockMinHealth = GameFlow.Unlocks.Unlock_System.GetUnlock("MIN_HEARTS").unlock_value;

        // Hearts are half points, rounded down: a MaxHealth of 9 counts as 4. The largest and
        // smallest heart counts seen are written to MAX_HEARTS and MIN_HEARTS when they go past
        // the stored values.
        int maxHeart = MaxHealth / 2;

        if (unlockMaxHealth < maxHeart)
        {
            GameFlow.Unlocks.Unlock_System.SetUnlock("MAX_HEARTS", maxHeart);
        }
        if (maxHeart < unlockMinHealth)
        {
            GameFlow.Unlocks.Unlock_System.SetUnlock("MIN_HEARTS", maxHeart);
        }
    }
}
