using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies' controller, the enemy side of Player_CharacterController. An enemy is built from
/// EnemyParts (children of this object) whose EnemyState components are its states; one state runs
/// at a time. While the current state is a walk state the AI (ProcessAI) values the move and attack
/// states and switches to the best one; hits come in through CombatSystem (ReceiveDamage, SetHitStun,
/// SetKnockDown, SetDeath), and timed effects through the modifiers list.
/// </summary>
public class Enemy_CharacterController : MonoBehaviour
{
    public string uniqueEnemyName;

    public LayerMask groundLayerMask;
    public LayerMask inverseGroundLayerMask;

    /// <summary>
    /// The enemy's up direction; gravity pulls against it. Level_Controller.basicGravity when left
    /// at zero.
    /// </summary>
    public Vector3 gravityVector;
    public bool adjustUpToNormal;

    public float speedFactor = 1f;

    public int maxHealth = 10;
    public int currentHealth = 10;

    public bool IsAlive
    {
        get
        {
            return currentHealth > 0;
        }
    }

    public bool invulnerable;
    public bool interruptible = true;
    public bool canBeLaunchedIntoAir = true;

    /// <summary>
    /// States clear this while the enemy must hold its ground; the body is then made heavy so
    /// collisions do not push it.
    /// </summary>
    public bool canMove = true;

    public int physicalHitResistance;
    public int plasmaHitResistance;
    public int electricalHitResistance;
    public CombatSystem.Hit_Strength knockedDownResistance = CombatSystem.Hit_Strength.HARD;
    public CombatSystem.Hit_Strength hitStunResistance = CombatSystem.Hit_Strength.MEDIUM;

    public int damageBoost;

    #region Damage highlight
    public float highlightScratch = 0.2f;
    public float highlightSoft = 0.35f;
    public float highlightMedium = 0.5f;
    public float highlightHard = 0.75f;
    public float highlightUnblockable = 1f;
    public float highlightTime = 0.25f;
    public Color highlightPhysical = Color.white;
    public Color highlightPlasma = new Color(1f, 0.5f, 0.1f, 1f);
    public Color highlightElectric = new Color(0.4f, 0.7f, 1f, 1f);
    public CombatSystem.Damage_Type lastDamagedType;
    #endregion

    #region AI
    /// <summary>
    /// Within this distance of its target the enemy asks the Combat_Director to be aggressive.
    /// </summary>
    public float agressionDistance = 10f;
    public float timeBetweenAttacks = 1.5f;
    public float attackTimer;

    /// <summary>
    /// When set, the enemy heads for this instead of the player.
    /// </summary>
    public Transform externalTarget;
    #endregion

    #region Parts and states
    /// <summary>
    /// Every part an enemy of this kind may wear; each SpawnList names a build by indices into it.
    /// </summary>
    public EnemyPart[] possibleParts = new EnemyPart[0];
    public SpawnList[] spawnLists = new SpawnList[0];

    [Serializable]
    public class SpawnList
    {
        /// <summary>
        /// The lowest danger level at which this build may be chosen.
        /// </summary>
        public int dangerLevel;
        public int[] parts = new int[0];

        public IEnumerable<EnemyPart> GetParts(Enemy_CharacterController enemy)
        {
            foreach (int index in parts)
            {
                if (index >= 0 && index < enemy.possibleParts.Length && enemy.possibleParts[index] != null)
                {
                    yield return enemy.possibleParts[index];
                }
            }
        }
    }

    /// <summary>
    /// The parts worn, in the order they were set up.
    /// </summary>
    public List<EnemyPart> parts = new List<EnemyPart>();

    protected List<EnemyState> moveStates = new List<EnemyState>();
    protected List<EnemyState> attackStates = new List<EnemyState>();
    List<EnemyState> allStates = new List<EnemyState>();

    EnemyState assigned_Walk;
    EnemyState assigned_HitStun;
    EnemyState assigned_AirHitStun;
    EnemyState assigned_KnockedDown;
    EnemyState assigned_Death;
    EnemyState assigned_Fall;
    EnemyState assigned_Spawn;

    public EnemyState currentState;
    public Transform model;
    public Animation model_animation;
    public AnimationClip danceAnim;

    public Transform position_head;
    public Transform position_upperBody;
    public Transform position_lowerBody;
    public Transform position_rightArm;
    public Transform position_rightForeArm;
    public Transform position_rightHand;
    public Transform position_rightLeg;
    public Transform position_rightForeLeg;
    public Transform position_rightFoot;
    public Transform position_leftArm;
    public Transform position_leftForeArm;
    public Transform position_leftHand;
    public Transform position_leftLeg;
    public Transform position_leftForeLeg;
    public Transform position_leftFoot;
    #endregion

    public List<Enemy_Modifier> modifiers = new List<Enemy_Modifier>();
    /// <summary>
    /// Mirrors modifiers one for one, so the same index finds a modifier from its type.
    /// </summary>
    public List<Type> modifier_Types = new List<Type>();

    public MainAudioController.StepSize soundSize;
    [HideInInspector]
    public string lastGroundTouched;
    public AudioSource audioSource;

    /// <summary>
    /// The shadow under the enemy; ProjectorSize is its size.
    /// </summary>
    public Projector projector;

    /// <summary>
    /// Seconds since the enemy was set up.
    /// </summary>
    public float timeInExecution;

    protected Vector3 previousPos;

    bool initialized;
    float originalMass = -1f;

    Vector3 pathPoint;
    bool hasPathPoint;
    float pathTimer;
    const float pathRefreshTime = 0.2f;
    const float flockingDistance = 2.5f;

    static List<Enemy_CharacterController> liveEnemies = new List<Enemy_CharacterController>();

    CapsuleCollider capCollider;
    public CapsuleCollider CapCollider
    {
        get
        {
            if (!capCollider)
            {
                capCollider = GetComponent<CapsuleCollider>();
            }
            return capCollider;
        }
        set
        {
            capCollider = value;
        }
    }

    Rigidbody rigidBody;
    public Rigidbody RigidBody
    {
        get
        {
            if (!rigidBody)
            {
                rigidBody = GetComponent<Rigidbody>();
            }
            return rigidBody;
        }
    }

    public float ProjectorSize
    {
        get
        {
            return projector ? projector.orthographicSize : 0f;
        }
        set
        {
            if (projector)
            {
                projector.orthographicSize = value;
            }
        }
    }

    #region Set up
    void Awake()
    {
        previousPos = transform.position;
        liveEnemies.Add(this);
    }

    void OnEnable()
    {
        if (model)
        {
            model.gameObject.SetActive(true);
        }
        previousPos = transform.position;
        CapCollider = GetComponent<CapsuleCollider>();
    }

    /// <summary>
    /// A model kept outside the enemy's hierarchy is hidden along with the enemy.
    /// </summary>
    void OnDisable()
    {
        if (model && !model.IsChildOf(transform))
        {
            model.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enemies placed in a scene set themselves up from the parts they hold and start in their
    /// spawn state; spawned ones were set up by InstantiateEnemy and put in a state by their
    /// spawner.
    /// </summary>
    void Start()
    {
        Initialize();
        AfterStartSetup();
        if (!currentState)
        {
            SetSpawn();
        }
    }

    /// <summary>
    /// Runs once Start has set the enemy up, before a placed enemy enters its spawn state.
    /// </summary>
    public virtual void AfterStartSetup()
    {
    }

    /// <summary>
    /// Builds the enemy: the list's parts are created as children, then every part is set up.
    /// </summary>
    public void InstantiateEnemy(SpawnList list)
    {
        if (list != null)
        {
            foreach (EnemyPart prefab in list.GetParts(this))
            {
                EnemyPart part = (EnemyPart)Instantiate(prefab, transform.position, transform.rotation);
                part.transform.parent = transform;
                part.transform.localPosition = Vector3.zero;
                part.transform.localRotation = Quaternion.identity;
                part.gameObject.SetActive(true);
            }
        }
        Initialize();
    }

    /// <summary>
    /// The first call prepares the enemy (health, gravity, sound); each call sets up the parts not set
    /// up yet, with their modifiers.
    /// </summary>
    void Initialize()
    {
        bool first = !initialized;
        if (first)
        {
            initialized = true;
            if (model_animation == null && model)
            {
                model_animation = model.GetComponent<Animation>();
            }
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
                if (audioSource == null)
                {
                    audioSource = gameObject.AddComponent<AudioSource>();
                }
            }
            if (gravityVector == Vector3.zero)
            {
                gravityVector = Level_Controller.basicGravity;
            }
            currentHealth = maxHealth;
        }

        List<EnemyPart> newParts = new List<EnemyPart>();
        foreach (EnemyPart part in GetComponentsInChildren<EnemyPart>(true))
        {
            if (!parts.Contains(part))
            {
                newParts.Add(part);
                parts.Add(part);
                part.enemy = this;
                SetStates(part);
                AttachPart(part);
            }
        }
        foreach (EnemyPart part in newParts)
        {
            part.SetPart();
        }

        // Parts bring their own variants as modifiers (size, speed, resistances); they stay for the
        // enemy's life unless they have a length. Modifiers on the enemy itself wait until the code
        // that applies them adds them (an air throw, a snap to position).
        foreach (EnemyPart part in newParts)
        {
            foreach (Enemy_Modifier mod in part.GetComponentsInChildren<Enemy_Modifier>(true))
            {
                AddModifier(mod);
            }
        }
    }

    /// <summary>
    /// Registers the part's states: each starts disabled, knows its enemy and part, and has its
    /// clips on the model's Animation. Walk states are the AI's move states and attack states its
    /// attacks; for the other kinds the part set up last gives the state used.
    /// </summary>
    protected virtual void SetStates(EnemyPart part)
    {
        foreach (EnemyState state in part.GetComponents<EnemyState>())
        {
            state.enabled = false;
            if (state.transform.parent)
            {
                state.InitializeBehaviour();
            }
            if (state.enemy == null)
            {
                state.enemy = this;
            }
            state.SetPart(part);
            if (model_animation != null && state.animations != null)
            {
                foreach (AnimationClip clip in state.animations)
                {
                    if (clip != null)
                    {
                        model_animation.AddClip(clip, clip.name);
                    }
                }
            }
            allStates.Add(state);

            switch (state.type)
            {
                case EnemyState.StateType.WALK:
                    moveStates.Add(state);
                    assigned_Walk = state;
                    break;
                case EnemyState.StateType.ATTACK:
                    attackStates.Add(state);
                    break;
                case EnemyState.StateType.HIT_STUN:
                    assigned_HitStun = state;
                    break;
                case EnemyState.StateType.AIRHIT_STUN:
                    assigned_AirHitStun = state;
                    break;
                case EnemyState.StateType.KNOCKED_DOWN:
                    assigned_KnockedDown = state;
                    break;
                case EnemyState.StateType.DEATH:
                    assigned_Death = state;
                    break;
                case EnemyState.StateType.FALL:
                    assigned_Fall = state;
                    break;
                case EnemyState.StateType.SPAWN:
                    assigned_Spawn = state;
                    break;
            }
        }
    }

    /// <summary>
    /// Moves each of the part's pieces onto the matching bone, as the enemy gallery does.
    /// </summary>
    void AttachPart(EnemyPart part)
    {
        AttachPiece(part, part.part_head, position_head);
        AttachPiece(part, part.part_upperBody, position_upperBody);
        AttachPiece(part, part.part_lowerBody, position_lowerBody);
        AttachPiece(part, part.part_rightArm, position_rightArm);
        AttachPiece(part, part.part_rightForeArm, position_rightForeArm);
        AttachPiece(part, part.part_rightHand, position_rightHand);
        AttachPiece(part, part.part_rightLeg, position_rightLeg);
        AttachPiece(part, part.part_rightForeLeg, position_rightForeLeg);
        AttachPiece(part, part.part_rightFoot, position_rightFoot);
        AttachPiece(part, part.part_leftArm, position_leftArm);
        AttachPiece(part, part.part_leftForeArm, position_leftForeArm);
        AttachPiece(part, part.part_leftHand, position_leftHand);
        AttachPiece(part, part.part_leftLeg, position_leftLeg);
        AttachPiece(part, part.part_leftForeLeg, position_leftForeLeg);
        AttachPiece(part, part.part_leftFoot, position_leftFoot);
    }

    /// <summary>
    /// A piece already on its bone keeps its place. With disableOthers, the bone's other pieces
    /// (children holding a Renderable_Part) are hidden first.
    /// </summary>
    void AttachPiece(EnemyPart part, Transform piece, Transform bone)
    {
        if (!piece || !bone || piece.parent == bone)
        {
            return;
        }
        if (part.disableOthers)
        {
            foreach (Transform child in bone)
            {
                if (child.GetComponent<Renderable_Part>())
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        piece.gameObject.SetActive(true);
        piece.parent = bone;
        piece.localPosition = Vector3.zero;
        piece.localEulerAngles = Vector3.zero;
    }
    #endregion

    #region Spawn configurations
    /// <summary>
    /// Picks at random one of the builds allowed at this danger; with none allowed, the least
    /// dangerous build.
    /// </summary>
    public SpawnList GetRawSpawnList(int danger)
    {
        List<SpawnList> allowed = new List<SpawnList>();
        SpawnList easiest = null;
        foreach (SpawnList list in spawnLists)
        {
            if (list.dangerLevel <= danger)
            {
                allowed.Add(list);
            }
            if (easiest == null || list.dangerLevel < easiest.dangerLevel)
            {
                easiest = list;
            }
        }
        if (allowed.Count > 0)
        {
            return allowed[UnityEngine.Random.Range(0, allowed.Count)];
        }
        return easiest ?? new SpawnList();
    }

    /// <summary>
    /// Like GetRawSpawnList, but skips builds with a unique part that partsCreated (part name to
    /// number created) already holds uniqueInstances times.
    /// </summary>
    public SpawnList SelectConfiguration(int danger, Dictionary<string, int> partsCreated)
    {
        List<SpawnList> allowed = new List<SpawnList>();
        foreach (SpawnList list in spawnLists)
        {
            if (list.dangerLevel > danger)
            {
                continue;
            }
            bool available = true;
            foreach (EnemyPart part in list.GetParts(this))
            {
                int created;
                if (part.uniquePart && partsCreated.TryGetValue(part.gameObject.name, out created) && created >= part.uniqueInstances)
                {
                    available = false;
                }
            }
            if (available)
            {
                allowed.Add(list);
            }
        }
        if (allowed.Count > 0)
        {
            return allowed[UnityEngine.Random.Range(0, allowed.Count)];
        }
        return GetRawSpawnList(danger);
    }
    #endregion

    #region States
    public void SetWalk()
    {
        if (currentState != assigned_Walk)
        {
            SetState(assigned_Walk);
        }
    }

    /// <summary>
    /// Without a spawn state the enemy starts walking.
    /// </summary>
    public void SetSpawn()
    {
        if (assigned_Spawn)
        {
            SetState(assigned_Spawn);
        }
        else
        {
            SetWalk();
        }
    }

    /// <summary>
    /// Without a fall state the enemy walks.
    /// </summary>
    public void SetFall()
    {
        if (assigned_Fall)
        {
            SetState(assigned_Fall);
        }
        else
        {
            SetWalk();
        }
    }

    /// <summary>
    /// Hit stun applies on the ground. In the air it becomes the air hit stun, or a knock-down,
    /// when the enemy has one.
    /// </summary>
    public void SetHitStun()
    {
        if ((assigned_AirHitStun || assigned_KnockedDown) && currentState && !currentState.CheckGround())
        {
            if (assigned_AirHitStun)
            {
                SetState(assigned_AirHitStun);
            }
            else
            {
                SetKnockDown();
            }
        }
        else if (assigned_HitStun)
        {
            SetState(assigned_HitStun);
        }
    }

    /// <summary>
    /// Without a knock-down state the enemy is stunned instead.
    /// </summary>
    public virtual void SetKnockDown()
    {
        if (assigned_KnockedDown)
        {
            SetState(assigned_KnockedDown);
        }
        else if (assigned_HitStun)
        {
            SetState(assigned_HitStun);
        }
    }

    /// <summary>
    /// The enemy stops being aggressive and counts as killed; without a death state it is removed
    /// at once.
    /// </summary>
    public void SetDeath()
    {
        if (currentState && currentState.type == EnemyState.StateType.DEATH)
        {
            return;
        }
        Combat_Director.SetNotAggressive(this);
        Combat_Director.numberEnemiesKilledInLevel++;
        if (assigned_Death)
        {
            SetState(assigned_Death);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The kinds with a state of their own go through their Set method; the others take the first
    /// state of that type.
    /// </summary>
    public void SetState(EnemyState.StateType type)
    {
        switch (type)
        {
            case EnemyState.StateType.WALK:
                SetWalk();
                break;
            case EnemyState.StateType.HIT_STUN:
                SetHitStun();
                break;
            case EnemyState.StateType.KNOCKED_DOWN:
                SetKnockDown();
                break;
            case EnemyState.StateType.DEATH:
                SetDeath();
                break;
            case EnemyState.StateType.FALL:
                SetFall();
                break;
            case EnemyState.StateType.SPAWN:
                SetSpawn();
                break;
            default:
                OverrideState(type, 0);
                break;
        }
    }

    /// <summary>
    /// Ends the current state and enters the new one, handing over its facing, up direction, ground
    /// normal and model rotation so the change does not snap. Once in a death state, only another
    /// death state can follow.
    /// </summary>
    public virtual void SetState(EnemyState state)
    {
        if (state == null)
        {
            return;
        }
        if (currentState && currentState.type == EnemyState.StateType.DEATH && state.type != EnemyState.StateType.DEATH)
        {
            return;
        }

        Vector3 storeUpDir = gravityVector;
        Vector3 storeMoveDir = transform.forward;
        Vector3 storeNormal = gravityVector;
        Quaternion storeReturningRot = model ? model.rotation : transform.rotation;

        if (currentState)
        {
            currentState.EndState();
            currentState.activeState = false;
            currentState.enabled = false;

            storeUpDir = currentState.upDir;
            storeMoveDir = currentState.moveDir;
            storeNormal = currentState.currentNormal;
            storeReturningRot = currentState.previousRot;
        }

        currentState = state;
        currentState.enabled = true;

        currentState.moveDir = storeMoveDir;
        currentState.upDir = storeUpDir;
        currentState.currentNormal = storeNormal;
        currentState.previousRot = storeReturningRot;

        currentState.SetState(this);

        // Modifiers re-apply their effects to the new state without using up their duration.
        foreach (Enemy_Modifier mod in modifiers.ToArray())
        {
            if (mod && modifiers.Contains(mod))
            {
                mod.UpdateWithoutTimeIncrease(this);
            }
        }
    }

    public bool HasState(EnemyState.StateType type)
    {
        return GetStateOptions(type) > 0;
    }

    /// <summary>
    /// How many of the enemy's states are of this type.
    /// </summary>
    public int GetStateOptions(EnemyState.StateType type)
    {
        int count = 0;
        foreach (EnemyState state in allStates)
        {
            if (state.type == type)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Forces the index-th state of this type, counted in the order the states were set up.
    /// </summary>
    public void OverrideState(EnemyState.StateType type, int index)
    {
        foreach (EnemyState state in allStates)
        {
            if (state.type == type)
            {
                if (index == 0)
                {
                    SetState(state);
                    return;
                }
                index--;
            }
        }
    }
    #endregion

    #region AI
    /// <summary>
    /// Runs on each physics step while the current state is a walk state that may be interrupted.
    /// Near its target the enemy asks to be aggressive. The attack timer builds while walking at
    /// a targetable player; the move states (the current one included) compete by ValueState, and
    /// once the timer passes timeBetweenAttacks an aggressive enemy that the director lets attack
    /// also values its attacks, which must score higher than the best move.
    /// </summary>
    protected virtual void ProcessAI()
    {
        Transform target = Level_Controller.targetPos;
        if (target && !Combat_Director.IsAggressive(this) && Combat_Director.CanBeAggressive()
            && Vector3.Distance(target.position, transform.position) <= agressionDistance)
        {
            Combat_Director.SetAggressive(this);
        }

        bool playerTargetable = Level_Controller.player == null || !Level_Controller.player.untargetable;
        if (currentState.type == EnemyState.StateType.WALK && playerTargetable)
        {
            attackTimer += Time.deltaTime * speedFactor;
        }
        else
        {
            attackTimer = 0f;
        }

        EnemyState bestState = currentState;
        float bestValue = currentState.ValueState();
        float value;
        foreach (EnemyState moveState in moveStates)
        {
            value = moveState.ValueState();
            if (value > bestValue)
            {
                bestState = moveState;
                bestValue = value;
            }
        }
        float bestMoveValue = bestValue;

        if (attackTimer > timeBetweenAttacks && playerTargetable && Combat_Director.IsAggressive(this) && Combat_Director.CanBeginAttack())
        {
            foreach (EnemyState attackState in attackStates)
            {
                value = attackState.ValueState();
                if (value > bestValue)
                {
                    bestState = attackState;
                    bestValue = value;
                }
            }
        }

        if (bestValue > bestMoveValue)
        {
            attackTimer = 0f;
        }

        if (bestState != currentState)
        {
            SetState(bestState);
        }
    }

    /// <summary>
    /// Points the current state at the enemy's target: the external target when one is set,
    /// otherwise the player.
    /// </summary>
    public void SelectTarget()
    {
        if (currentState)
        {
            currentState.target = externalTarget ? externalTarget : Level_Controller.targetPos;
        }
    }

    /// <summary>
    /// Whether nothing of the ground layers stands between the enemy's chest and the player.
    /// </summary>
    public bool IsUnobstructed()
    {
        Transform target = Level_Controller.targetPos;
        if (!target)
        {
            return false;
        }
        Vector3 from = position_upperBody ? position_upperBody.position : transform.position + transform.up;
        return !Physics.Linecast(from, target.position + target.up * 0.5f, groundLayerMask);
    }

    /// <summary>
    /// Refreshes, a few times a second, the point the enemy walks to: its target while it sees it,
    /// otherwise the place it last saw it, and once there its target again.
    /// </summary>
    public void EvaluatePathfinding(float deltaTime)
    {
        pathTimer += deltaTime;
        if (hasPathPoint && pathTimer < pathRefreshTime)
        {
            return;
        }
        pathTimer = 0f;

        Transform target = externalTarget ? externalTarget : Level_Controller.targetPos;
        if (!target)
        {
            return;
        }
        Vector3 toPoint = pathPoint - transform.position;
        toPoint -= Vector3.Project(toPoint, gravityVector);
        if (externalTarget || !hasPathPoint || IsUnobstructed() || toPoint.magnitude < 1f)
        {
            pathPoint = target.position;
            hasPathPoint = true;
        }
    }

    /// <summary>
    /// The direction to walk in, level with the ground: toward the path point, turned away from
    /// other live enemies closer than flockingDistance so a group spreads out.
    /// </summary>
    public Vector3 GetFlockingTargetVector()
    {
        if (!hasPathPoint)
        {
            EvaluatePathfinding(pathRefreshTime);
        }
        Vector3 toGoal = pathPoint - transform.position;
        toGoal -= Vector3.Project(toGoal, gravityVector);
        toGoal.Normalize();

        Vector3 separation = Vector3.zero;
        foreach (Enemy_CharacterController other in liveEnemies)
        {
            if (other == this || !other || !other.isActiveAndEnabled || !other.IsAlive)
            {
                continue;
            }
            Vector3 away = transform.position - other.transform.position;
            away -= Vector3.Project(away, gravityVector);
            float distance = away.magnitude;
            if (distance > 0.001f && distance < flockingDistance)
            {
                separation += away / distance * (1f - distance / flockingDistance);
            }
        }

        Vector3 result = toGoal + separation;
        if (result.magnitude < 0.001f)
        {
            return toGoal;
        }
        return result.normalized;
    }

    /// <summary>
    /// Whether the enemy's chest shows in the game camera; with no camera to ask, it counts as seen.
    /// </summary>
    public bool isInCamera()
    {
        Camera cam = CameraController._instance ? CameraController.GameCamera : Camera.main;
        if (!cam)
        {
            return true;
        }
        Vector3 point = cam.WorldToViewportPoint(position_upperBody ? position_upperBody.position : transform.position + transform.up);
        return point.z > 0 && point.x >= 0 && point.x <= 1 && point.y >= 0 && point.y <= 1;
    }

    /// <summary>
    /// Told by an enemy attack that hit this enemy, with the attacking state's name. Kinds that
    /// react to particular attackers override it.
    /// </summary>
    public virtual void AttackedBy(string attackerStateName)
    {
    }
    #endregion

    #region Damage
    public bool IsResistantTo(CombatSystem.Damage_Type type)
    {
        return GetResistance(type) > 0;
    }

    public bool IsWeakTo(CombatSystem.Damage_Type type)
    {
        return GetResistance(type) < 0;
    }

    int GetResistance(CombatSystem.Damage_Type type)
    {
        switch (type)
        {
            case CombatSystem.Damage_Type.PHYSICAL:
                return physicalHitResistance;
            case CombatSystem.Damage_Type.PLASMA:
                return plasmaHitResistance;
            case CombatSystem.Damage_Type.ELECTRICITY:
                return electricalHitResistance;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Takes the damage from health and flashes the model in the damage type's colour, stronger for
    /// stronger hits. Direct damage only lowers health: no reaction and no flash.
    /// </summary>
    public virtual void ReceiveDamage(int amount, CombatSystem.Damage_Type type, CombatSystem.Hit_Strength strength)
    {
        currentHealth -= amount;
        lastDamagedType = type;

        float magnitude = 0.5f;
        switch (strength)
        {
            case CombatSystem.Hit_Strength.SCRATCH:
                magnitude = highlightScratch;
                break;
            case CombatSystem.Hit_Strength.SOFT:
                magnitude = highlightSoft;
                break;
            case CombatSystem.Hit_Strength.MEDIUM:
                magnitude = highlightMedium;
                break;
            case CombatSystem.Hit_Strength.HARD:
                magnitude = highlightHard;
                break;
            case CombatSystem.Hit_Strength.UNBLOCKABLE:
                magnitude = highlightUnblockable;
                break;
        }

        Color color = Color.white;
        switch (type)
        {
            case CombatSystem.Damage_Type.PHYSICAL:
                color = highlightPhysical;
                break;
            case CombatSystem.Damage_Type.PLASMA:
                color = highlightPlasma;
                break;
            case CombatSystem.Damage_Type.ELECTRICITY:
                color = highlightElectric;
                break;
            case CombatSystem.Damage_Type.DIRECT:
                return;
        }

        HitByAttack(amount, type, strength);

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DamageHighlight(magnitude, highlightTime, color));
        }
    }

    /// <summary>
    /// Called by ReceiveDamage for every hit that is not direct damage, after health has dropped.
    /// Kinds that react to hits (bosses changing phase, counting elemental hits) override it.
    /// </summary>
    protected virtual void HitByAttack(int amount, CombatSystem.Damage_Type type, CombatSystem.Hit_Strength strength)
    {
    }

    /// <summary>
    /// The highlight starts at intensity and fades to nothing over duration.
    /// </summary>
    protected IEnumerator DamageHighlight(float intensity, float duration, Color color)
    {
        float start = Time.time;
        Color col = color;
        while (Time.time < start + duration)
        {
            col.a = intensity * (1f - (Time.time - start) / duration);
            SetMaterialHighlight(col);
            yield return null;
        }
        col.a = 0f;
        SetMaterialHighlight(col);
    }
    #endregion

    #region Materials
    Renderer[] ModelRenderers()
    {
        return model ? model.GetComponentsInChildren<Renderer>() : GetComponentsInChildren<Renderer>();
    }

    public void SetMaterialColor(Color color)
    {
        foreach (Renderer r in ModelRenderers())
        {
            r.material.color = color;
        }
    }

    public void SetMaterialHighlight(Color color)
    {
        foreach (Renderer r in ModelRenderers())
        {
            if (r.material.HasProperty("_HighlightColor"))
            {
                r.material.SetColor("_HighlightColor", color);
            }
        }
    }

    /// <summary>
    /// 1 is whole, 0 fully decomposed.
    /// </summary>
    public void SetMaterialDecompose(float amount)
    {
        foreach (Renderer r in ModelRenderers())
        {
            if (r.material.HasProperty("_Decompose"))
            {
                r.material.SetFloat("_Decompose", amount);
            }
        }
    }

    public void SetMaterialSelfIllumination(float amount)
    {
        foreach (Renderer r in ModelRenderers())
        {
            if (r.material.HasProperty("_SelfIllum"))
            {
                r.material.SetFloat("_SelfIllum", amount);
            }
        }
    }
    #endregion

    #region Modifiers
    /// <summary>
    /// A modifier already in the list is only initialized again, which restarts its time.
    /// </summary>
    public void AddModifier(Enemy_Modifier mod)
    {
        if (!modifiers.Contains(mod))
        {
            modifiers.Add(mod);
            modifier_Types.Add(mod.GetType());
        }
        mod.InitializeModifier(this);
    }

    /// <summary>
    /// Takes the modifier out of the lists and ends it; one with autoKill is destroyed. A modifier
    /// not in the list is left alone.
    /// </summary>
    public void RemoveModifier(Enemy_Modifier mod)
    {
        int index = modifiers.IndexOf(mod);
        if (index < 0)
        {
            return;
        }
        modifiers.RemoveAt(index);
        modifier_Types.RemoveAt(index);
        mod.EndModifier(this);
        if (mod.autoKill)
        {
            Destroy(mod);
        }
    }
    #endregion

    #region Update
    void Update()
    {
        timeInExecution += Time.deltaTime;
        if (currentState)
        {
            currentState.UpdateDraw();
        }
    }

    void LateUpdate()
    {
        if (currentState)
        {
            currentState.LateUpdateDraw();
        }
        foreach (Enemy_Modifier mod in modifiers.ToArray())
        {
            if (mod && modifiers.Contains(mod))
            {
                mod.DoLateUpdate(this);
            }
        }
    }

    void FixedUpdate()
    {
        if (!currentState)
        {
            return;
        }

        CheckPhysicsIntegrity();

        // Destroyed modifiers are dropped; expired ones are collected first and removed afterwards
        // so the list is not changed while it is read.
        List<Enemy_Modifier> removeMods = new List<Enemy_Modifier>();
        List<Enemy_Modifier> calculateMods = new List<Enemy_Modifier>();
        for (int i = modifiers.Count - 1; i >= 0; i--)
        {
            if (!modifiers[i])
            {
                modifiers.RemoveAt(i);
                modifier_Types.RemoveAt(i);
            }
        }
        foreach (Enemy_Modifier mod in modifiers)
        {
            if (mod.modifierLength >= 0 && mod.timeEllapsed >= mod.modifierLength)
            {
                removeMods.Add(mod);
            }
            else
            {
                calculateMods.Add(mod);
            }
        }
        foreach (Enemy_Modifier mod in removeMods)
        {
            RemoveModifier(mod);
        }

        if (currentState.type == EnemyState.StateType.WALK && currentState.canInterrupt && IsAlive && Level_Controller.targetPos)
        {
            ProcessAI();
        }

        currentState.UpdateState();

        foreach (Enemy_Modifier mod in calculateMods)
        {
            if (mod && modifiers.Contains(mod))
            {
                mod.UpdateModifier(this);
            }
        }

        if (RigidBody)
        {
            if (originalMass < 0)
            {
                originalMass = RigidBody.mass;
            }
            RigidBody.mass = canMove ? originalMass : 100f;
        }
    }

    /// <summary>
    /// Catches tunnelling: if the enemy moved farther than almost a capsule diameter since the last
    /// step, the path is swept and the enemy placed just short of any ground hit.
    /// </summary>
    void CheckPhysicsIntegrity()
    {
        if (CapCollider && Vector3.Distance(previousPos, transform.position) > CapCollider.radius * 1.95f)
        {
            Vector3 dir = (transform.position - previousPos).normalized;
            RaycastHit hit;
            if (Physics.SphereCast(previousPos + transform.up * CapCollider.radius, CapCollider.radius / 2f, dir, out hit, Vector3.Distance(previousPos, transform.position), groundLayerMask))
            {
                transform.position = hit.point - dir * 0.05f - transform.up * CapCollider.radius;
            }
        }
        previousPos = transform.position;
    }

    /// <summary>
    /// Call after moving the enemy by hand so the next tunnelling check does not sweep the jump.
    /// </summary>
    public void ResetPhysicsIntegrityPosition()
    {
        previousPos = transform.position;
    }

    void OnDestroy()
    {
        DoDestroy();
    }

    /// <summary>
    /// The enemy leaves the director and the flock, and takes a model kept outside its hierarchy
    /// with it.
    /// </summary>
    protected virtual void DoDestroy()
    {
        Combat_Director.SetNotAggressive(this);
        liveEnemies.Remove(this);
        if (model && !model.IsChildOf(transform))
        {
            Destroy(model.gameObject);
        }
    }
    #endregion

    #region PhysicsCollisions
    void OnCollisionEnter(Collision collision)
    {
        if (currentState)
        {
            currentState.PassCollision(collision);

            // The last ground is remembered by tag; any tag containing "Ground" counts.
            if (collision.gameObject.tag.Contains("Ground"))
            {
                lastGroundTouched = collision.gameObject.tag;
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (currentState)
        {
            currentState.PassCollisionStay(collision);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (currentState)
        {
            currentState.PassCollisionExit(collision);
        }
    }
    #endregion
}
