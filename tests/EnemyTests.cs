/*
 * Builds enemies and bosses from inactive template objects and plays them through the stepped
 * engine loop at 0.02 s a frame. The constructor resets the combat and level statics and registers
 * a combat config under its Resources path, with every ParticlePool field pointing at one small
 * pool. It also lays a 100 by 100 floor and builds a disabled player controller with a fist
 * attack. Helpers assemble prefabs with bones for every position_ field, pieces for every part_
 * field, and states with clips and attacks, then spawn copies. Punch swings the fist through a
 * full attack so damage arrives through hit detection, while Flow and Until step frames until a
 * state or condition is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Pool;
using UnityEngine;
using Xunit;
using static Fields;

// Enemies and bosses: spawning, the AI's walk and attack, hits through CombatSystem, modifiers,
// death and drops, and one boss of each kind from its spawn to an attack and to its death.
public class EnemyTests
{
    /// <summary>
    /// Shared by Punch and PlayerAt, and also set as the level's player and target.
    /// </summary>
    Player_CharacterController player;
    Player_Attack fist;
    /// <summary>
    /// The hit-effect pool, reused by the Quassy test as its teleport pool.
    /// </summary>
    ParticlePool effects;

    public EnemyTests()
    {
        EngineLoop.Reset();
        Combat_Director.Reset(2, 0.5f, 2);
        // Static fields outlive a test instance, so these two private director values are zeroed
        // by reflection to keep attack timing and attack counts from an earlier test out of this
        // one.
        SetStatic(typeof(Combat_Director), "timeLastAttackWillEnd", 0f);
        SetStatic(typeof(Combat_Director), "currentSimultaneousAttacks", 0);
        Game_Controller.isInControl = true;
        // Only the blast test sets a camera, and every other test runs without one.
        CameraController._instance = null;

        // The combat settings CombatSystem loads from Resources, with one particle pool for every effect.
        var pooled = Prefab("hitEffect");
        // The pooled effect is itself an inactive object, and the pool makes its copies from it.
        pooled.AddComponent<ParticleSystem>();
        pooled.AddComponent<PooledParticle>();
        var pool = effects = Prefab("hitPool").AddComponent<ParticlePool>();
        Set(pool, "prefabs", new PooledObject[] { pooled.GetComponent<PooledParticle>() });
        // Four effects recycled oldest-first let many hits in one test reuse the same few objects.
        Set(pool, "policy", PoolReusePolicy.RecycleOldest);
        Set(pool, "poolSize", 4);
        var config = Prefab("CombatConfig");
        config.AddComponent<Combat.CombatConfig>();
        // Every non-public instance field of type ParticlePool gets the same pool, however many
        // the config declares, so no field names are needed.
        foreach (FieldInfo f in typeof(Combat.CombatConfig).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (f.FieldType == typeof(ParticlePool))
            {
                f.SetValue(config.GetComponent<Combat.CombatConfig>(), pool);
            }
        }
        // Writes into the private static cache of loaded resources, keyed by requested type and
        // path joined with "|", so loading the combat config from that path returns this object.
        var loaded = (IDictionary)typeof(Resources).GetField("loaded", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        loaded["UnityEngine.Object|UtilityElements/Combat/CombatConfig"] = config;

        // The level's controller, only for its hit pause.
        var level = Prefab("level");
        Level_Controller._instance = level.AddComponent<Level_Controller>();
        FieldInfo shakes = typeof(Level_Controller).GetField("cameraShakes", BindingFlags.Static | BindingFlags.NonPublic);
        // Fills the private static camera-shakes field with a new empty instance of its own
        // declared type.
        shakes.SetValue(null, Activator.CreateInstance(shakes.FieldType));

        // The ground.
        var floor = new GameObject("floor").AddComponent<BoxCollider>();
        // Centred at y −0.5 with a height of 1, the box's top is at y 0, where enemies and the
        // player stand.
        floor.gameObject.layer = LayerMask.NameToLayer("CollidableScenery");
        floor.size = new Vector3(100f, 1f, 100f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);

        // The player as the enemies see it: a targetable character with a weapon state and a fist attack.
        var body = new GameObject("player");
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("Player");
        player = body.AddComponent<Player_CharacterController>();
        // Disabled so its own updates do not move it, and the tests place it directly through
        // PlayerAt.
        player.enabled = false;
        player.model = new GameObject("Model").transform;
        player.model.parent = body.transform;
        var weapon = Prefab("weapon");
        var state = weapon.AddComponent<CharacterState>();
        // A weapon state holding one part, given as the player's current state.
        state.SetPart(weapon.AddComponent<CollectiblePart>());
        player.currentState = state;
        Level_Controller.player = player;
        Level_Controller.targetPos = body.transform;
        var hand = new GameObject("fist");
        hand.transform.parent = body.transform;
        fist = hand.AddComponent<Player_Attack>();
        // The fist's box is centred 1.5 ahead at height 1 and measures 3 by 2 by 3. It covers z 0
        // to 3 in front of the player, 1.5 to each side and y 0 to 2, so an enemy 1.5 ahead sits
        // in its middle.
        fist.collisionPositions = new[] { new Vector3(0f, 1f, 1.5f) };
        fist.collisionSizes = new[] { new Vector3(3f, 2f, 3f) };
        // The hit is checked at the attack's halfway point, which Punch passes with
        // UpdateAttack(1f).
        fist.activationPoints = new[] { 0.5f };
        // Sets the fist attack up once, before any Punch call.
        fist.AwakeAttack();
    }

    // ---- helpers ----

    static void Frames(int count, float dt = 0.02f)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(dt);
        }
    }

    // An inactive object standing for a prefab: nothing on it wakes until it or a copy of it is activated.
    static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static AnimationClip[] Clips(string name, int count)
    {
        var clips = new AnimationClip[count];
        for (int i = 0; i < count; i++)
        {
            // Each clip lasts 1 s and loops, named after the state type plus its index.
            clips[i] = new AnimationClip { name = name + i, length = 1f, wrapMode = WrapMode.Loop };
        }
        return clips;
    }

    // An enemy prefab: the controller with its body, capsule and model, whose bones are the position_ fields.
    static T Enemy<T>(string name, int health) where T : Enemy_CharacterController
    {
        var go = Prefab(name);
        go.layer = LayerMask.NameToLayer("Enemies");
        go.AddComponent<Rigidbody>();
        // The capsule is lifted so its centre is 1 above the enemy's feet on the floor.
        go.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        T enemy = go.AddComponent<T>();
        enemy.maxHealth = health;
        // Grounding checks against the same layer the floor is on.
        enemy.groundLayerMask = LayerMask.GetMask("CollidableScenery");
        var model = new GameObject("model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<MeshRenderer>();
        enemy.model = model.transform;
        enemy.model_animation = model.AddComponent<Animation>();
        int i = 0;
        // Every public field starting with position_ gets a new bone named for the rest of the
        // name, which Substring(9) keeps by dropping the nine letters of the prefix.
        foreach (FieldInfo f in typeof(Enemy_CharacterController).GetFields())
        {
            if (f.Name.StartsWith("position_"))
            {
                var bone = new GameObject(f.Name.Substring(9));
                bone.transform.SetParent(model.transform, false);
                // Bones are spread so none overlap: x cycles −0.4, 0, 0.4 and y rises 0.1 per bone
                // from 0.4. For example, i = 4 gives (0, 0.8, 0).
                bone.transform.localPosition = new Vector3((i % 3 - 1) * 0.4f, 0.4f + 0.1f * i, 0f);
                f.SetValue(enemy, bone.transform);
                i++;
            }
        }
        return enemy;
    }

    // A part (a child of the enemy, or a prefab when enemy is null) that brings states and a piece for
    // every bone.
    static P Part<P>(string name, Enemy_CharacterController enemy) where P : EnemyPart
    {
        // A null enemy converts to false, so the part becomes an inactive prefab, and otherwise a
        // child of the live enemy.
        var go = enemy ? new GameObject(name) : Prefab(name);
        if (enemy)
        {
            go.transform.SetParent(enemy.transform, false);
        }
        P part = go.AddComponent<P>();
        foreach (FieldInfo f in typeof(EnemyPart).GetFields())
        {
            if (f.Name.StartsWith("part_"))
            {
                // The five letters of "part_" are dropped, so a field part_head yields a piece
                // named headPiece.
                var piece = new GameObject(f.Name.Substring(5) + "Piece");
                piece.transform.SetParent(go.transform, false);
                f.SetValue(part, piece.transform);
            }
        }
        return part;
    }

    static S State<S>(EnemyPart part, EnemyState.StateType type, float duration, float valuation = 1f) where S : EnemyState
    {
        // States sit on the part's own object, and valuation defaults to 1, so a state given a
        // higher value, such as the attacks' 10, outranks the others.
        S state = part.gameObject.AddComponent<S>();
        state.type = type;
        state.duration = duration;
        state.standardValuation = valuation;
        state.animations = Clips(typeof(S).Name, 5);
        return state;
    }

    static EnemyAttack Reach(EnemyState state, float length)
    {
        var attack = state.gameObject.AddComponent<EnemyAttack>();
        // The box is centred length/2 ahead and is length deep, so it spans 0 to length in front.
        // Reach(…, 2f) covers z 0 to 2, 2 wide and y 0 to 2.
        attack.collisionPositions = new[] { new Vector3(0f, 1f, length / 2f) };
        attack.collisionSizes = new[] { new Vector3(2f, 2f, length) };
        attack.activationPoints = new[] { 0.5f };
        attack.attack_Damage = 1;
        state.attacks = new[] { attack };
        return attack;
    }

    static E Live<E>(E enemy, Vector3 position) where E : Enemy_CharacterController
    {
        // Positioned before activation, so the enemy wakes where it should stand.
        enemy.transform.position = position;
        enemy.gameObject.SetActive(true);
        return enemy;
    }

    // The player's fist lands one blow on whatever enemy stands in front of the player.
    void Punch(int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type = CombatSystem.Damage_Type.PHYSICAL)
    {
        fist.attack_Damage = damage;
        fist.attack_Strength = strength;
        fist.attack_Type = type;
        // One full fist swing: start, one frame, progress past the 0.5 activation point, end, then
        // one more frame for the hit to take effect.
        fist.SetAttack(player);
        Frames(1);
        fist.UpdateAttack(1f);
        fist.SetAttackEnd(player);
        Frames(1);
    }

    void PlayerAt(Vector3 position, Vector3 facing)
    {
        player.transform.position = position;
        player.transform.rotation = Quaternion.LookRotation(facing);
    }

    // BigGrunt as its prefab holds it: one body part bringing spawn, walk, punch, hit stun, knock-down and death.
    static Enemy_CharacterController BigGrunt()
    {
        var enemy = Enemy<Enemy_CharacterController>("BigGrunt", 10);
        // Gravity is off, so the walk speed is not changed by falling against the floor.
        enemy.RigidBody.useGravity = false;
        // Its body part is a separate inactive prefab, as the enemy's possibleParts refer to it.
        var part = Part<EnemyPart>("BigGrunt_Body", null);
        State<Enemy_SpawnState_EnemyState>(part, EnemyState.StateType.SPAWN, 0.5f);
        var walk = State<BigGrunt_Walk_EnemyState>(part, EnemyState.StateType.WALK, 1f);
        walk.timeToStartWalk = 0.2f;
        walk.tracksOnStart = true;
        walk.autotrackThresholds = new[] { new Vector2(0f, 1f) };
        walk.targettingRotationSpeed = 10f;
        walk.movementCurveHorizontal = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        // The constant curve and a speed of 3 give the steady walking speed of 3 checked by the
        // slow-down test.
        walk.movementSpeedHorizontal = 3f;
        // The punch's valuation of 10 against the default 1 of the other states, with a reach of
        // 2.
        Reach(State<BigGrunt_Punch_EnemyState>(part, EnemyState.StateType.ATTACK, 1f, 10f), 2f);
        State<BigGrunt_HitStun_EnemyState>(part, EnemyState.StateType.HIT_STUN, 0.5f);
        var knockDown = State<BigGrunt_KnockDown_EnemyState>(part, EnemyState.StateType.KNOCKED_DOWN, 1.5f);
        knockDown.knockDown_Forced_Modifier = part.gameObject.AddComponent<Enemy_Modifier>();
        // A duration of −1 is given to the death state here, as it is to the other death states
        // below.
        State<BigGrunt_Death_EnemyState>(part, EnemyState.StateType.DEATH, -1f);
        enemy.possibleParts = new EnemyPart[] { part };
        // Index 0 picks the first and only entry of possibleParts.
        enemy.spawnLists = new[] { new Enemy_CharacterController.SpawnList { parts = new[] { 0 } } };
        return enemy;
    }

    // A copy of the prefab with its build, placed in the scene as a spawner would leave it.
    static E Spawned<E>(E prefab, Vector3 position) where E : Enemy_CharacterController
    {
        E enemy = (E)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
        // Builds the copy's parts from its first spawn list, or from null when the prefab has
        // none.
        enemy.InstantiateEnemy(enemy.spawnLists.Length > 0 ? enemy.spawnLists[0] : null);
        enemy.SetSpawn();
        enemy.gameObject.SetActive(true);
        return enemy;
    }

    static void Until(Func<bool> done, int maxFrames = 500)
    {
        // Stops at the first frame the condition holds, or after maxFrames (500 frames, 10 s). The
        // final assert fails the test if it was never reached.
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Frames(1);
        }
        Assert.True(done());
    }

    static C Child<C>(Component parent, string name) where C : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<C>();
    }

    // A piece the death state drops: a collider on one of the bones.
    static Enemy_Death_Part DeathPart(Transform bone)
    {
        var piece = new GameObject("piece");
        piece.transform.SetParent(bone, false);
        // The piece starts as a trigger, and the drop tests check that it becomes a solid collider
        // once dropped.
        piece.AddComponent<BoxCollider>().isTrigger = true;
        return piece.AddComponent<Enemy_Death_Part>();
    }

    // The kinds of state the enemy goes through until it reaches the given one.
    static List<EnemyState.StateType> Flow(Enemy_CharacterController enemy, EnemyState.StateType until, int maxFrames = 500)
    {
        var seen = new List<EnemyState.StateType>();
        for (int i = 0; i < maxFrames; i++)
        {
            Frames(1);
            EnemyState.StateType now = enemy.currentState.type;
            // Only changes are recorded, so a state lasting many frames appears once. A spawn,
            // walk, then attack gives [SPAWN, WALK, ATTACK], and a type that comes back after
            // another one is recorded again.
            if (seen.Count == 0 || seen[seen.Count - 1] != now)
            {
                seen.Add(now);
            }
            if (now == until)
            {
                break;
            }
        }
        return seen;
    }

    /// <summary>
    /// The order most enemies here are expected to go through from their spawn to their first
    /// attack.
    /// </summary>
    static readonly EnemyState.StateType[] SpawnWalkAttack = { EnemyState.StateType.SPAWN, EnemyState.StateType.WALK, EnemyState.StateType.ATTACK };

    // A room with one ground insertor and a spawner whose ground pool holds the given enemy.
    static EnemySpawner Spawner(Enemy_CharacterController prefab, out Room_Controller room)
    {
        room = new GameObject("room").AddComponent<SquareRoom_Controller>();
        var insertor = new GameObject("insertor").AddComponent<Enemy_Insertor_Room>();
        insertor.transform.parent = room.transform;
        insertor.allowsGround = true;
        insertor.enemyPosition = new GameObject("enemyPosition").transform;
        insertor.enemyPosition.parent = insertor.transform;
        // The spawn point sits 2 up and 0.5 back inside the insertor.
        insertor.enemyPosition.localPosition = new Vector3(0f, 2f, -0.5f);
        room.insertors = new[] { insertor };
        var pool = new GameObject("pool").AddComponent<EnemyPool>();
        pool.enemies = new[] { prefab };
        var spawner = new GameObject("spawner").AddComponent<EnemySpawner>();
        spawner.transform.parent = room.transform;
        // All three pools are the same one-enemy pool, and only one ground enemy is asked for.
        spawner.ground_enemies = spawner.air_enemies = spawner.automatic_enemies = pool;
        spawner.number_groundEnemies = 1;
        return spawner;
    }

    // ---- enemies ----

    [Fact]
    public void SpawnedEnemyComesOutWalksAtThePlayerAttacksInReachAndIsLetGoOnceKilled()
    {
        Room_Controller room;
        EnemySpawner spawner = Spawner(BigGrunt(), out room);
        // The player stands 7 ahead of the spawn area facing back, so the enemy has to walk before
        // it can reach.
        PlayerAt(new Vector3(0f, 0f, 7f), -Vector3.forward);
        spawner.SetUpSpawn(room);
        spawner.Spawn();
        Frames(2);

        Enemy_CharacterController enemy = spawner.spawned[0];
        Assert.Equal(room.transform, enemy.transform.parent);
        Assert.Single(enemy.parts);
        Assert.Equal(SpawnWalkAttack, Flow(enemy, EnemyState.StateType.ATTACK));
        // An enemy stopped between 0.5 and 2.5 from the player fits the punch's reach of 2.
        Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 0.5f, 2.5f);
        Assert.True(Combat_Director.IsAggressive(enemy));

        // Without respawns the spawner spawns once; with them, again once its enemies are dead.
        PlayerAt(enemy.transform.position - enemy.transform.forward * 1.5f, enemy.transform.forward);
        Punch(50, CombatSystem.Hit_Strength.HARD);
        Assert.False(spawner.Alive);
        // With respawns off, a second Spawn after the kill adds no enemy. With them on, a new copy
        // is spawned.
        spawner.Spawn();
        Assert.Empty(spawner.spawned);
        spawner.respawns = true;
        spawner.Spawn();
        Assert.NotEqual(enemy, spawner.spawned[0]);
    }

    [Fact]
    public void AnEnemyAttacksWhenAnyOfItsStatesAttacksReachesThePlayer()
    {
        Enemy_CharacterController prefab = BigGrunt();
        EnemyState punch = prefab.possibleParts[0].GetComponent<BigGrunt_Punch_EnemyState>();
        // A second attack on the punch state with a small box 3 behind the enemy.
        var backKick = punch.gameObject.AddComponent<EnemyAttack>();
        backKick.collisionPositions = new[] { new Vector3(0f, 1f, -3f) };
        backKick.collisionSizes = new[] { Vector3.one };
        backKick.activationPoints = new[] { 0.5f };
        punch.attacks = new[] { punch.attacks[0], backKick };
        Enemy_CharacterController enemy = Spawned(prefab, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 3f), -Vector3.forward);

        Assert.Equal(SpawnWalkAttack, Flow(enemy, EnemyState.StateType.ATTACK));
    }

    [Fact]
    public void PlayerHitsHurtStunKnockDownAndKillAsTheirStrengthSays()
    {
        Enemy_CharacterController enemy = Spawned(BigGrunt(), Vector3.zero);
        // The player 1.5 behind facing +z puts the enemy at the fist's centre.
        PlayerAt(new Vector3(0f, 0f, -1.5f), Vector3.forward);
        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);

        // A soft 2 takes 10 to 8 without a stun.
        Punch(2, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(8, enemy.currentHealth);
        Assert.NotEqual(EnemyState.StateType.HIT_STUN, enemy.currentState.type);

        // A medium 1 takes 8 to 7 and stuns, and the test waits for the walk to return before the
        // next hit.
        Punch(1, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(7, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.HIT_STUN, enemy.currentState.type);
        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);

        // A hard hit knocks down and takes 1 more, leaving 6.
        Punch(1, CombatSystem.Hit_Strength.HARD);
        Assert.Equal(EnemyState.StateType.KNOCKED_DOWN, enemy.currentState.type);

        // Resistance takes from each hit, but a hit always does at least one point.
        enemy.physicalHitResistance = 5;
        // A 3 against a resistance of 5 would be negative, but the one-point floor takes 6 to 5.
        Punch(3, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(5, enemy.currentHealth);
        enemy.physicalHitResistance = 0;

        // 20 damage on 5 health stops at 0 rather than going negative, and counts one kill.
        Punch(20, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(0, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.DEATH, enemy.currentState.type);
        Assert.Equal(1, Combat_Director.numberEnemiesKilledInLevel);
        Assert.False(Combat_Director.IsAggressive(enemy));
        Assert.Equal(LayerMask.NameToLayer("Non_AttackableEnemies"), enemy.gameObject.layer);

        // The dead take no more hits and stay dead.
        Punch(5, CombatSystem.Hit_Strength.UNBLOCKABLE);
        Assert.Equal(0, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.DEATH, enemy.currentState.type);

        // The body fades out and is removed.
        Frames(150);
        Assert.True(enemy == null);
        // Removing the body does not count the kill a second time.
        Assert.Equal(1, Combat_Director.numberEnemiesKilledInLevel);
    }

    // A blast hurts an enemy once, however many of its colliders it covers.
    [Fact]
    public void ABlastHurtsAnEnemyOnceHoweverManyOfItsCollidersItCovers()
    {
        Enemy_CharacterController enemy = Spawned(BigGrunt(), Vector3.zero);
        // A second collider on the same enemy, overlapping the capsule, so the blast covers two of
        // its colliders.
        enemy.gameObject.AddComponent<SphereCollider>().center = new Vector3(0f, 1f, 0f);
        // The player stands 8 back, out of the way, and does not figure in the blast.
        PlayerAt(new Vector3(0f, 0f, -8f), Vector3.forward);
        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);
        CameraController._instance = Prefab("camera").AddComponent<CameraController>();
        // The camera's layer mask is the one the blast is given here, limited to the Enemies
        // layer.
        CameraController._instance.playerAndEnemyLayers = LayerMask.GetMask("Enemies");

        // Two damage inside radius 2 around (0,1,1) takes 10 to 8, not to 6, so the enemy is hit
        // once although two colliders are covered.
        CombatSystem.DoEnemyExplosion(new Vector3(0f, 1f, 1f), 2f, 2, CombatSystem.Hit_Strength.SOFT, CombatSystem.Damage_Type.PHYSICAL, 0);
        Assert.Equal(8, enemy.currentHealth);
    }

    [Fact]
    public void DyingLifterDropsItsDeathPartsAndExplosion()
    {
        var lifter = Enemy<Enemy_CharacterController>("Lifter", 5);
        lifter.gameObject.AddComponent<Lifter_Positioner>();
        // Here the part is built directly as a child of the lifter rather than as a prefab.
        var part = Part<EnemyPart>("Lifter_Body", lifter);
        State<Lifter_Walk_EnemyState>(part, EnemyState.StateType.WALK, 1f);
        var death = State<Lifter_Death_EnemyState>(part, EnemyState.StateType.DEATH, -1f);
        // Dies after 1 s, within the 60 frames (1.2 s) the test waits afterwards.
        death.timeToDeath = 1f;
        death.bigExplosion = Child<ParticleSystem>(lifter, "explosion");
        Enemy_Death_Part dropped = DeathPart(lifter.position_rightLeg);
        Live(lifter, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, -1.5f), Vector3.forward);
        Frames(2);
        Assert.Equal(EnemyState.StateType.WALK, lifter.currentState.type);

        Punch(5, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(EnemyState.StateType.DEATH, lifter.currentState.type);
        // At the moment of death the piece is still on the bone.
        Assert.True(dropped.transform.IsChildOf(lifter.transform));

        Frames(60);
        Assert.True(lifter == null);
        Assert.True(dropped != null);
        // Once the lifter is gone, the piece is unparented and given a rigidbody, so it survives
        // the lifter's destruction, and its collider is no longer a trigger.
        Assert.Null(dropped.transform.parent);
        Assert.NotNull(dropped.GetComponent<Rigidbody>());
        Assert.False(dropped.GetComponent<Collider>().isTrigger);
        Assert.True(death.bigExplosion != null && death.bigExplosion.isPlaying);
    }

    [Fact]
    public void APartsVariantAppliesFromTheSpawnWhileTheEnemysOwnModifierWaitsToBeAdded()
    {
        Enemy_CharacterController prefab = BigGrunt();
        // One modifier sits on the part prefab and another on the enemy itself.
        prefab.possibleParts[0].gameObject.AddComponent<BigGrunt_Gigantism_Modifier>();
        prefab.gameObject.AddComponent<Enemy_AirThrow_Modifier>();

        Enemy_CharacterController enemy = Spawned(prefab, Vector3.zero);
        Frames(1);

        // The part's variant raises both maximum and current health from 10 to 20 one frame after
        // the spawn.
        Assert.Equal(20, enemy.maxHealth);
        Assert.Equal(20, enemy.currentHealth);
        var airThrow = enemy.GetComponent<Enemy_AirThrow_Modifier>();
        Assert.True(airThrow != null);
        // The copied enemy-level modifier exists as a component but is not in the active modifiers
        // list.
        Assert.DoesNotContain(airThrow, enemy.modifiers);
    }

    [Fact]
    public void APartThatDisablesOthersHidesTheBonesOwnPieceAndTakesItsPlace()
    {
        Enemy_CharacterController prefab = BigGrunt();
        prefab.possibleParts[0].disableOthers = true;
        // The model's own head: a piece whose mesh sits one level below it.
        var ownHead = new GameObject("ownHead");
        ownHead.transform.SetParent(prefab.position_head, false);
        ownHead.AddComponent<Renderable_Part>();
        // The mesh renderer is one level below the Renderable_Part object, not on the object
        // itself.
        Child<MeshRenderer>(ownHead.transform, "mesh");

        Enemy_CharacterController enemy = Spawned(prefab, Vector3.zero);

        Transform bone = enemy.position_head;
        // With disableOthers on, the model's own head is hidden while the part's headPiece on the
        // same bone stays active.
        Assert.False(bone.Find("ownHead").gameObject.activeSelf);
        Assert.True(bone.Find("headPiece").gameObject.activeSelf);
    }

    [Fact]
    public void SlowDownModifierSlowsTheEnemyForItsLengthOnlyOnce()
    {
        Enemy_CharacterController enemy = Spawned(BigGrunt(), Vector3.zero);
        // The player stands 9 ahead so the enemy walks long enough to reach full speed, which
        // Until waits for.
        PlayerAt(new Vector3(0f, 0f, 9f), -Vector3.forward);
        Until(() => enemy.RigidBody.velocity.magnitude > 2.9f);

        var slow = enemy.gameObject.AddComponent<Enemy_SlowDown_Modifier>();
        slow.slowFactor = 0.5f;
        slow.slowLength = 1f;
        // Half speed for 1 s: after 10 frames the factor is 0.5 and the velocity is 3 × 0.5 = 1.5.
        enemy.AddModifier(slow);
        Frames(10);
        Assert.Equal(0.5f, enemy.speedFactor, 3);
        Assert.Equal(1.5f, enemy.RigidBody.velocity.magnitude, 1);

        // Added again while it runs it starts its time over, without slowing twice.
        enemy.AddModifier(slow);
        // Adding it again leaves the factor at 0.5 rather than 0.25.
        Assert.Equal(0.5f, enemy.speedFactor, 3);
        // By now 1 s has passed since the first add, yet the modifier is still present, because
        // its time started over at the second add.
        Frames(40);
        Assert.Contains(slow, enemy.modifiers);

        // 15 more frames (1.1 s after the second add) remove it and restore the factor. Two frames
        // later the velocity is back at 3.
        Frames(15);
        Assert.DoesNotContain(slow, enemy.modifiers);
        Assert.Equal(1f, enemy.speedFactor, 3);
        Frames(2);
        Assert.Equal(3f, enemy.RigidBody.velocity.magnitude, 1);
    }

    [Fact]
    public void ShieldBlocksPlayerHitsExceptWhileStunnedOrAgainstUnblockableOnes()
    {
        Enemy_CharacterController enemy = Spawned(BigGrunt(), Vector3.zero);
        var shield = Child<BoxCollider>(enemy.model, "shield");
        // The shield box stands 0.7 in front of the model at chest height, between the enemy and
        // the player.
        shield.transform.localPosition = new Vector3(0f, 1f, 0.7f);
        shield.size = new Vector3(1.5f, 1.5f, 0.2f);
        shield.gameObject.AddComponent<HitBlocker>();
        PlayerAt(new Vector3(0f, 0f, 2f), -Vector3.forward);
        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);

        // The shield takes the soft hit, so health stays 10, but the enemy still goes into hit
        // stun.
        Punch(3, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(10, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.HIT_STUN, enemy.currentState.type);

        // A stunned enemy holds its shield down.
        Punch(3, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(7, enemy.currentHealth);

        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);
        Assert.True(shield.GetComponent<HitBlocker>().blockerActive);
        // Once walking, with the blocker active again, an unblockable 3 passes it: 7 − 3 = 4, and
        // the enemy is knocked down.
        Punch(3, CombatSystem.Hit_Strength.UNBLOCKABLE);
        Assert.Equal(4, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.KNOCKED_DOWN, enemy.currentState.type);
    }

    [Fact]
    public void UninterruptibleStateTakesDamageWithoutStunAndEndsWithTheState()
    {
        Enemy_CharacterController enemy = Spawned(BigGrunt(), Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, -1.5f), Vector3.forward);
        Until(() => enemy.currentState.type == EnemyState.StateType.WALK);
        var armor = enemy.gameObject.AddComponent<Enemy_StateUninterruptibility_Modifier>();
        enemy.AddModifier(armor);
        Frames(1);

        // A hard 2 takes 10 to 8 while the walk carries on unbroken.
        Punch(2, CombatSystem.Hit_Strength.HARD);
        Assert.Equal(8, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.WALK, enemy.currentState.type);

        // An unblockable 2 takes 8 to 6, knocks down and ends the armour. The modifier leaves the
        // list and interruptible turns back on.
        Punch(2, CombatSystem.Hit_Strength.UNBLOCKABLE);
        Assert.Equal(6, enemy.currentHealth);
        Assert.Equal(EnemyState.StateType.KNOCKED_DOWN, enemy.currentState.type);
        Assert.DoesNotContain(armor, enemy.modifiers);
        Assert.True(enemy.interruptible);
        Frames(1);
        // One frame later the modifier component itself is destroyed.
        Assert.True(armor == null);
    }

    [Fact]
    public void BdssAuraCountsEachLiveEnemyInsideItOnce()
    {
        var aura = new GameObject("bdssAura");
        aura.AddComponent<SphereCollider>().isTrigger = true;
        // A trigger sphere of radius 3 at the origin, which covers the enemy 1 away but not the
        // one 10 away.
        aura.GetComponent<SphereCollider>().radius = 3f;
        var trigger = aura.AddComponent<BdssTrigger>();
        Spawned(BigGrunt(), new Vector3(1f, 0f, 0f));
        Spawned(BigGrunt(), new Vector3(10f, 0f, 0f));
        PlayerAt(new Vector3(1f, 0f, -1.5f), Vector3.forward);
        Frames(3);
        Assert.Equal(1, trigger.GetNumberEnemies());

        // The enemy at x 1 stands 1.5 ahead of the player, and 50 damage kills it, so the count
        // drops to 0 while the other enemy stays outside.
        Punch(50, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(0, trigger.GetNumberEnemies());
    }

    // ---- bosses ----

    [Fact]
    public void Boss1_1ComesOutRunsAtThePlayerSawsAndDiesAtZeroHealth()
    {
        var boss = Enemy<Boss1_1_Enemy>("Boss1_1", 40);
        boss.timeBetweenAttacks = 0.5f;
        boss.bossGroundParticles = Child<ParticleSystem>(boss, "groundParticles");
        boss.shadowProjection = Child<Projector>(boss, "shadow");
        boss.fireparticles = Child<ParticleSystem>(boss, "fire");
        boss.electricparticles = Child<ParticleSystem>(boss, "electric");
        var part = Part<Boss1_1_Part>("Boss1_1_Body", boss);
        State<Boss1_Spawn>(part, EnemyState.StateType.SPAWN, 1f);
        var run = State<Boss1_Run>(part, EnemyState.StateType.WALK, 1f);
        run.timeToStartWalk = 0f;
        run.movementSpeedHorizontal = 6f;
        run.movementCurveHorizontal = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        var saw = State<Boss1_SawAttack>(part, EnemyState.StateType.ATTACK, 1f, 10f);
        // The run leads into the saw attack.
        run.nextState = saw;
        State<Boss1_HitStun>(part, EnemyState.StateType.HIT_STUN, 0.5f);
        State<Boss1_Death>(part, EnemyState.StateType.DEATH, -1f);
        // Every section uses the same run and saw, so the section change alters speed but not the
        // moves.
        part.section1moves = part.section2moves = part.section3moves = new List<EnemyState> { run };
        part.section1attacks = part.section2attacks = part.section3attacks = new List<EnemyState> { saw };
        Live(boss, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 5f), -Vector3.forward);

        Assert.Equal(new[] { EnemyState.StateType.SPAWN, EnemyState.StateType.WALK }, Flow(boss, EnemyState.StateType.WALK));
        // Three frames into the walk the ground particles have started.
        Frames(3);
        Assert.True(boss.bossGroundParticles.isPlaying);
        Assert.Equal(new[] { EnemyState.StateType.WALK, EnemyState.StateType.ATTACK }, Flow(boss, EnemyState.StateType.ATTACK));

        // A heavy blow below both health thresholds goes through both sections, each faster than the last.
        PlayerAt(boss.transform.position - boss.transform.forward * 1.5f, boss.transform.forward);
        // 30 of 40 health leaves 10, which passes both health thresholds in one blow.
        Punch(30, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(Boss1_1_Enemy.boss_section.SECTION_3, boss.section);
        Assert.Equal(EnemyState.StateType.HIT_STUN, boss.currentState.type);
        Assert.Equal(2.25f, boss.speedFactor, 3);

        // The last 10 kill the boss. 150 frames later the ground particles have stopped and the
        // state stays DEATH.
        Punch(10, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        Frames(150);
        Assert.False(boss.bossGroundParticles.isPlaying);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
    }

    [Fact]
    public void Boss1_2WaitsForItsActivationThenAttacksAndDropsItsPartsWhenKilled()
    {
        Room_Controller room = new GameObject("arena").AddComponent<SquareRoom_Controller>();
        var boss = Enemy<Boss1_2_Enemy>("Boss1_2", 30);
        // The boss and its activation event share the arena room as parent.
        boss.transform.parent = room.transform;
        boss.timeBetweenAttacks = 0.5f;
        var part = Part<Boss1_2_Part>("Boss1_2_Body", boss);
        var spawn = State<Boss1_2_SpawnState>(part, EnemyState.StateType.SPAWN, 1f);
        spawn.bossLight = Child<Light>(boss, "light");
        spawn.smoke = Child<ParticleSystem>(boss, "smoke");
        State<Boss1_2_Walk>(part, EnemyState.StateType.WALK, 1f);
        State<Boss1_2_AttackState>(part, EnemyState.StateType.ATTACK, 1f, 10f);
        var death = State<Boss1_2_Death>(part, EnemyState.StateType.DEATH, -1f);
        death.bossLight = spawn.bossLight;
        death.bigExplosion = Child<ParticleSystem>(boss, "explosion");
        Enemy_Death_Part armor = DeathPart(boss.position_upperBody);
        var activate = new GameObject("activate").AddComponent<Cinematics.Events.Boss2_Activate>();
        activate.transform.parent = room.transform;
        Live(boss, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 7f), -Vector3.forward);

        // 100 frames (2 s) pass the spawn state's 1 s duration, yet the boss stays in SPAWN until
        // the activation event runs.
        Frames(100);
        Assert.Equal(EnemyState.StateType.SPAWN, boss.currentState.type);
        activate.Run();
        Assert.Equal(SpawnWalkAttack, Flow(boss, EnemyState.StateType.ATTACK));
        Assert.True(Combat_Director.IsAggressive(boss));

        PlayerAt(new Vector3(0f, 0f, -1.5f), Vector3.forward);
        // 30 medium from 1.5 behind kills the 30-health boss.
        Punch(30, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        // The armour piece is still on the boss right at death, and 150 frames later it has been
        // dropped with a rigidbody.
        Assert.True(armor.transform.IsChildOf(boss.transform));
        Frames(150);
        Assert.Null(armor.transform.parent);
        Assert.NotNull(armor.GetComponent<Rigidbody>());
        Assert.True(death.bigExplosion.isPlaying);
    }

    [Fact]
    public void BossWormRisesAttacksFromBelowAndSinksDeadWithItsSplashesOff()
    {
        new GameObject("wormCenter").AddComponent<WormCenter>();
        var splash = new GameObject("splash");
        splash.AddComponent<ParticleSystem>();
        splash.AddComponent<WormSplashParticles>();
        var boss = Enemy<BossWorm_Enemy>("BossWorm", 20);
        boss.timeBetweenAttacks = 0.5f;
        // All of the worm's segment bones point at the one head bone.
        boss.tail = boss.spine1 = boss.spine2 = boss.spine3 = boss.spine4 = boss.head = boss.position_head;
        boss.light = new GameObject("light");
        boss.light.transform.parent = boss.transform;
        boss.collidersRunning = new Collider[] { Child<BoxCollider>(boss.position_upperBody, "shell") };
        boss.collidersBroken = new[] { Child<BoxCollider>(boss.position_lowerBody, "weakPoint").gameObject };
        var part = Part<EnemyPart>("BossWorm_Body", boss);
        State<BossWorm_Spawn>(part, EnemyState.StateType.SPAWN, 1f);
        // The WALK slot holds an attack-type component, and the worm moves in its attack states.
        State<BossWorm_Attack>(part, EnemyState.StateType.WALK, 1f);
        var prepare = State<BossWorm_Prepare>(part, EnemyState.StateType.ATTACK, 1f, 10f);
        prepare.distanceToPlayer = 3f;
        prepare.walkPoint = 0.5f;
        prepare.projector = Child<Projector>(boss, "warning");
        // The follow-up attack has a valuation of 0, so prepare, at 10, is the ATTACK state that
        // Flow reaches first.
        prepare.nextstate = State<BossWorm_Attack>(part, EnemyState.StateType.ATTACK, 1f, 0f);
        State<BossWorm_Death>(part, EnemyState.StateType.DEATH, 1f);
        Live(boss, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 6f), -Vector3.forward);

        // Within 10 frames the worm has started the splash (static flag and particle system) and
        // its shell collider is off.
        Frames(10);
        Assert.True(WormSplashParticles.activeParticles);
        Assert.True(splash.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(boss.collidersRunning[0].enabled);
        Assert.Equal(SpawnWalkAttack, Flow(boss, EnemyState.StateType.ATTACK));
        Assert.Same(prepare, boss.currentState);
        // The shell collider turns on only once the follow-up attack starts.
        Until(() => boss.currentState == prepare.nextstate);
        Assert.True(boss.collidersRunning[0].enabled);

        PlayerAt(boss.transform.position - boss.transform.forward * 1.5f, boss.transform.forward);
        Punch(20, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        // 60 frames after death the splash flag, canBeHit and the light are all off.
        Frames(60);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        Assert.False(WormSplashParticles.activeParticles);
        Assert.False(BossWorm_Enemy.canBeHit);
        Assert.False(boss.light.activeSelf);
    }

    [Fact]
    public void PoliceBossMovesAboutItsArenaAttacksWhenItStopsAndDies()
    {
        new GameObject("policeCenter").AddComponent<PoliceBossCenter>().transform.position = new Vector3(0f, 0f, 3f);
        // Sets the walk's static flag so the walk chooses a new position.
        PoliceBoss_Walk.lookForNewPosition = true;
        var boss = Enemy<PoliceBoss_Enemy>("PoliceBoss", 20);
        boss.timeBetweenAttacks = 0.5f;
        var part = Part<EnemyPart>("PoliceBoss_Body", boss);
        State<PoliceBoss_SpawnState>(part, EnemyState.StateType.SPAWN, 1f);
        var walk = State<PoliceBoss_Walk>(part, EnemyState.StateType.WALK, -1f);
        walk.TimeToStartBoost = 0.2f;
        walk.maxIddleTime = 5f;
        // With moveDistance 2 and both height limits at 0, the boss moves along the ground near
        // the centre at (0,0,3).
        Set(walk, "moveDistance", 2f);
        Set(walk, "minHeight", 0f);
        Set(walk, "maxHeight", 0f);
        // A reach of 8 lets the attack hit the player from wherever the boss stops.
        Reach(State<Enemy_AdvancedAttack>(part, EnemyState.StateType.ATTACK, 1f, 10f), 8f);
        State<EnemyState>(part, EnemyState.StateType.DEATH, -1f);
        var backup = Spawned(BigGrunt(), new Vector3(5f, 0f, 0f));
        boss.backupEnemies.Add(backup);
        Live(boss, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 5f), -Vector3.forward);

        Assert.Equal(SpawnWalkAttack, Flow(boss, EnemyState.StateType.ATTACK));
        Assert.False(boss.RigidBody.useGravity);
        Assert.True(boss.transform.position.magnitude > 0.5f);
        // The boss has left the origin and stands 1 to 3 from the centre.
        Assert.InRange(Vector3.Distance(boss.transform.position, new Vector3(0f, 0f, 3f)), 1f, 3f);

        // The police it called in leave its side once dead.
        backup.currentHealth = 0;
        boss.SetWalk();
        Frames(2);
        Assert.Empty(boss.backupEnemies);

        PlayerAt(boss.transform.position - boss.transform.forward * 1.5f, boss.transform.forward);
        Punch(20, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
    }

    [Fact]
    public void QuassyCallsInHelpersWhileHurtAndSendsThemAwayWhenItDies()
    {
        // Sets this unlock and the static canBeHarmed flag before the boss is built.
        GameFlow.Unlocks.Unlock_System.SetUnlock("SLASH_QUEST8_DONE", 0, false);
        Quassy_Enemy.canBeHarmed = true;
        new GameObject("quassyDeath").AddComponent<Quassy_Death_Trigger>();
        var boss = Enemy<Quassy_Enemy>("Quassy", 3);
        boss.timeBetweenAttacks = 0.5f;
        var part = Part<Quassy_Part>("Quassy_Heart", boss);
        part.model = new GameObject("heartModel").transform;
        part.model.SetParent(part.transform, false);
        // The helper pool is a BigGrunt prefab, and teleports use the shared effect pool.
        Set(part, "possibleEnemies", new[] { BigGrunt() });
        Set(part, "teleportPool", effects);
        Set(part, "timeToSpawn", 0.5f);
        State<Quassy_State>(part, EnemyState.StateType.SPAWN, 1f);
        State<Quassy_State>(part, EnemyState.StateType.WALK, 1f);
        // The attack lasts 20 s, so the boss is still attacking when the punches land.
        Reach(State<Enemy_AdvancedAttack>(part, EnemyState.StateType.ATTACK, 20f, 10f), 8f);
        State<Quassy_Death_State>(part, EnemyState.StateType.DEATH, 2f);
        Live(boss, Vector3.zero);
        PlayerAt(new Vector3(0f, 0f, 4f), -Vector3.forward);

        Assert.Equal(SpawnWalkAttack, Flow(boss, EnemyState.StateType.ATTACK));
        // Once running, the heart model has been moved under the boss's model.
        Assert.Equal(part.model.parent, boss.model);

        PlayerAt(boss.transform.position - boss.transform.forward * 1.5f, boss.transform.forward);
        Punch(1, CombatSystem.Hit_Strength.SOFT);
        // One point of 3 moves the boss to phase 1, which brings a helper in.
        Assert.Equal(1, boss.Phase);
        Enemy_CharacterController helper = null;
        // Steps until some enemy other than the boss exists and keeps it in helper.
        Until(() => (helper = Array.Find(UnityEngine.Object.FindObjectsOfType<Enemy_CharacterController>(), e => e != boss)) != null);
        Frames(60);
        // 60 frames after it appears, the helper stands free of any parent at normal scale.
        Assert.Null(helper.transform.parent);
        Assert.Equal(Vector3.one, helper.transform.localScale);

        // The last 2 points kill the boss. 60 frames later the helper is either destroyed or no
        // longer alive.
        Punch(2, CombatSystem.Hit_Strength.SOFT);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        Frames(60);
        Assert.True(helper == null || !helper.IsAlive);
    }

    [Fact]
    public void SatelliteOrbitsTheRoomFiresASpreadAndFallsApartWhenKilled()
    {
        Room_Controller room = new GameObject("room").AddComponent<SquareRoom_Controller>();
        var shot = Prefab("energyShot");
        shot.AddComponent<Rigidbody>().useGravity = false;
        shot.AddComponent<PooledObject>();
        var shots = Prefab("shots").AddComponent<ObjectPool>();
        Set(shots, "prefabs", new[] { shot.GetComponent<PooledObject>() });
        // Eight pooled shots, enough for the spread of four.
        Set(shots, "poolSize", 8);

        var boss = Enemy<Enemy_CharacterController>("Satellite", 10);
        boss.timeBetweenAttacks = 0.5f;
        boss.RigidBody.useGravity = false;
        // Kinematic and without gravity, so the orbit alone moves the boss.
        boss.RigidBody.isKinematic = true;
        boss.gameObject.AddComponent<Terrain.Dynamic_Elements.Orbit>();
        boss.transform.parent = room.transform;
        var part = Part<EnemyPart>("Satellite_Body", boss);
        State<Enemies.EnemyTypes.Satellite.Satellite_Spawn_State>(part, EnemyState.StateType.SPAWN, 0.5f);
        State<Enemies.EnemyTypes.Satellite.SatelliteEmptyState>(part, EnemyState.StateType.WALK, 1f);
        var spread = State<Enemies.EnemyTypes.Satellite.Satellite_SpreadAttack_State>(part, EnemyState.StateType.ATTACK, 1f, 10f);
        Set(spread, "numShots", 4);
        Set(spread, "shots", shots);
        Set(spread, "muzzle", boss.position_head);
        var death = State<Assets.Scripts.Enemies.EnemyTypes.Satellite.Satellite_Death_State>(part, EnemyState.StateType.DEATH, -1f);
        Set(death, "bigExplosion", Child<ParticleSystem>(boss, "explosion"));
        Enemy_Death_Part panel = DeathPart(boss.position_leftArm);
        // Placed 4 to the side and 2 up, with the player at the origin facing it.
        Live(boss, new Vector3(4f, 2f, 0f));
        PlayerAt(new Vector3(0f, 0f, 0f), Vector3.right);

        Assert.Equal(SpawnWalkAttack, Flow(boss, EnemyState.StateType.ATTACK));
        Assert.Equal(room.transform, boss.GetComponent<Terrain.Dynamic_Elements.Orbit>().Around);
        Until(() => boss.currentState.type == EnemyState.StateType.WALK);
        // After the spread, at least 3 of the 4 shots are pooled bodies moving faster than 1.
        Assert.True(Array.FindAll(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), b => b.GetComponent<PooledObject>() && b.velocity.magnitude > 1f).Length >= 3);

        PlayerAt(boss.transform.position - boss.transform.forward * 1.5f, boss.transform.forward);
        Punch(10, CombatSystem.Hit_Strength.MEDIUM);
        Assert.Equal(EnemyState.StateType.DEATH, boss.currentState.type);
        // Unlike the lifter's piece, the panel is detached at the moment of death and the orbit
        // stops.
        Assert.Null(panel.transform.parent);
        Assert.False(boss.GetComponent<Terrain.Dynamic_Elements.Orbit>().enabled);
        Frames(30);
        // 30 frames (0.6 s) later the boss is destroyed while the panel remains.
        Assert.True(boss == null);
        Assert.True(panel != null);
    }
}
