using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Terrain.Dynamic_Elements;
using Terrain.Triggers;
using UnityEngine;
using Xunit;
using static Fields;

// Moving scenery, activators and the lasers they switch, terrain modifier zones and magnetic pickups.
public class SceneryTests : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    Player_CharacterController player;

    public SceneryTests()
    {
        EngineLoop.Reset();
        Console.SetOut(log);
        Game_Controller.isInControl = true;
        Level_Controller.player = null;
        MainAudioController.Clear();
        FieldInfo shakes = typeof(Level_Controller).GetField("cameraShakes", BindingFlags.Static | BindingFlags.NonPublic);
        shakes.SetValue(null, Activator.CreateInstance(shakes.FieldType));
        Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f)).layer = LayerMask.NameToLayer("CollidableScenery");
    }

    public void Dispose() => Console.SetOut(console);

    // ---- moving scenery

    // A mold platform at the top of the scene rises along its curve, lifting the crate on it, and starts over each
    // loop; its molded object shows from half the cycle and turns solid from 0.7.
    [Fact]
    public void AMoldPlatformLiftsWhatStandsOnItAndShowsItsObjectAsTheCycleAdvances()
    {
        MoldPlatform platform = Inactive<MoldPlatform>(new Vector3(0f, 1f, 0f));
        platform.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 0.5f, 3f);
        platform.movementX = platform.movementZ = AnimationCurve.Linear(0f, 0f, 1f, 0f);
        platform.movementY = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        platform.movementScaleY = platform.movementScaleTime = 2f;
        platform.moldedObject = Box("Molded", new Vector3(0f, 5f, 0f), Vector3.one);
        platform.lights = new GameObject("Lights");
        platform.gameObject.SetActive(true);
        GameObject crate = Box("Crate", new Vector3(0f, 1.75f, 0f), Vector3.one, true);
        Frames(30);
        Assert.False(platform.moldedObject.activeSelf);
        Frames(30);
        Assert.InRange(platform.transform.position.y, 2.15f, 2.25f);
        Assert.InRange(crate.transform.position.y, 2.9f, 3f);
        Assert.True(platform.moldedObject.activeSelf && !platform.moldedObject.GetComponent<Collider>().enabled);
        Frames(20);
        Assert.True(platform.moldedObject.GetComponent<Collider>().enabled);
        Frames(25);
        Assert.InRange(platform.transform.position.y, 1f, 1.2f);
        NoErrors();
    }

    // The cabin drops faster than a crate would fall, yet the crate rides it down, shifted with it.
    [Fact]
    public void ASiloElevatorCarriesWhatTouchesItUpAndDown()
    {
        Silo_Elevator silo = Inactive<Silo_Elevator>(Vector3.zero);
        silo.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        silo.elevator = Box("Cabin", new Vector3(0f, 1f, 0f), new Vector3(3f, 0.5f, 3f)).transform;
        silo.elevator.parent = silo.transform;
        silo.movementY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        silo.movementScaleY = 4f;
        silo.gameObject.SetActive(true);
        GameObject crate = Box("Crate", new Vector3(0f, 1.75f, 0f), Vector3.one, true);
        foreach (int frames in new[] { 25, 10, 5 })
        {
            Frames(frames);
            Assert.InRange(crate.transform.position.y - silo.elevator.position.y, 0.7f, 0.8f);
        }
        Assert.InRange(silo.elevator.position.y, 2f, 3f);
        NoErrors();
    }

    // Landed on by the player, a block shakes for timeToFall and drops. Only the player or another falling block
    // sets a block off: a crate landing on the lower one does not, the block dropping onto it does.
    [Fact]
    public void AFallingBlockLandedOnShakesThenDropsAndSetsOffTheBlockBelow()
    {
        FallingBlock lower = FallingBlock(new Vector3(0f, 2f, 0f), 4f);
        FallingBlock upper = FallingBlock(new Vector3(1f, 4f, 0f), 1.5f);
        Box("Crate", new Vector3(-1.5f, 3f, 0f), Vector3.one, true);
        BuildPlayer(new Vector3(1f, 4.5f, 0f));
        Frames(20);
        Assert.InRange(upper.transform.position.y, 3.999f, 4.001f);
        Assert.True(upper.fallParticles.isPlaying && !lower.fallParticles.isPlaying);
        Assert.NotEqual(Vector3.zero, upper.visuals.transform.localPosition);
        Frames(60);
        Assert.True(lower.fallParticles.isPlaying);
        Frames(60);
        Assert.InRange(lower.transform.position.y, 0.2f, 0.3f);
        Assert.InRange(player.transform.position.y, 0.9f, 1.1f);
        NoErrors();
    }

    [Fact]
    public void AMovingElementGoesFromStartToEndAndBack()
    {
        MovingElement element = Inactive<MovingElement>(Vector3.zero);
        element.start = new GameObject("Start").transform;
        element.end = new GameObject("End").transform;
        element.end.position = new Vector3(4f, 0f, 0f);
        element.acceleration = element.deceleration = AnimationCurve.Linear(0f, 1f, 1f, 5f);
        element.gameObject.SetActive(true);
        int frames = 0;
        for (; frames < 200 && Vector3.Distance(element.transform.position, element.end.position) > 0.001f; frames++)
            Frames(1);
        Frames(5);
        Assert.True(frames < 200);
        Assert.InRange(element.transform.position.x, 3f, 3.99f);
        NoErrors();
    }

    // A quarter of the period takes the orbiter a quarter turn round its target, to the wave's crest, facing in.
    [Fact]
    public void AnOrbiterCirclesItsTargetAndFacesIt()
    {
        Orbit orbit = Inactive<Orbit>(new Vector3(0f, 0f, 2f));
        orbit.Around = new GameObject("Planet").transform;
        Set(orbit, "orbitPeriod", 4f);
        Set(orbit, "waveHeight", 1f);
        Set(orbit, "wavePeriod", 4f);
        orbit.BlockVerticalFacing = true;
        orbit.gameObject.SetActive(true);
        Frames(50);
        Assert.True(Vector3.Distance(new Vector3(2f, 1f, 0f), orbit.transform.position) < 0.01f, orbit.transform.position.ToString());
        Assert.True(Vector3.Angle(Vector3.left, orbit.transform.forward) < 1f);
        NoErrors();
    }

    // A blow below strengthToMove leaves a crate be; a strong one frees it from its stack and knocks it away, and
    // breaks a destructible crate, whose dropped pickup bursts out, then flies to the player and heals 2.
    [Fact]
    public void BlowsKnockCratesLooseAndABrokenOneDropsAHealthPickup()
    {
        BuildPlayer(Vector3.zero);
        player.CurrentHealth = 4;
        Transform room = new GameObject("Room").transform, stack = new GameObject("Stack").transform;
        stack.parent = room;
        Movable_Element crate = Movable(new Vector3(-0.6f, 0.5f, 1.5f), CombatSystem.Hit_Strength.MEDIUM);
        crate.transform.parent = stack;
        crate.strengthModifier = 100f;
        Movable_Element breakable = Movable(new Vector3(0.6f, 0.5f, 1.5f), CombatSystem.Hit_Strength.HARD);
        breakable.destrutible = true;
        HealthPickup health = Resources.Load<HealthPickup>("Test/Health");
        health.gameObject.AddComponent<Rigidbody>();
        Set(health, "blastDuration", 0.4f);
        Set(health, "blastRadius", 3f);
        breakable.spawnables = new[] { new Movable_Element.SpawnableCollectible { collectible = health, weight = 1 } };
        Punch(CombatSystem.Hit_Strength.SOFT);
        Frames(20);
        Assert.True(crate.GetComponent<Rigidbody>().isKinematic && breakable != null);
        Assert.Same(stack, crate.transform.parent);
        Punch(CombatSystem.Hit_Strength.HARD);
        HealthPickup dropped = UnityEngine.Object.FindObjectOfType<HealthPickup>();
        Frames(15);
        Assert.False(crate.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(room, crate.transform.parent);
        Assert.True(crate.transform.position.z > 1.7f, crate.transform.position.ToString());
        Assert.True(breakable == null && dropped != null);
        Assert.Equal(4, player.CurrentHealth);
        Frames(250);
        Assert.True(dropped == null);
        Assert.Equal(6, player.CurrentHealth);
        NoErrors();
    }

    // ---- activators and lasers

    // The laser wakes only for what is on the trigger's layers, turns on the player and burns them; leaving puts it out.
    [Fact]
    public void ATriggerSwitchesALaserOnThePlayerWhileTheyAreInside()
    {
        BuildPlayer(new Vector3(0f, 0f, 10f));
        RemoteControlledLaser laser = Laser(new Vector3(3f, 1f, 6f));
        TriggerActivator activator = Zone().AddComponent<TriggerActivator>();
        activator.activables = new ActivableBehaviour[] { laser };
        activator.triggerLayers = LayerMask.GetMask("Player");
        Box("Crate", new Vector3(0f, 0.5f, 0f), Vector3.one, true);
        Frames(10);
        Assert.False(Firing(laser));
        player.transform.position = Vector3.zero;
        Frames(10);
        Assert.True(Firing(laser));
        Assert.True(Vector3.Angle(player.transform.position - laser.transform.position, laser.transform.forward) < 1f);
        Assert.InRange(Vector3.Distance(player.transform.position, laser.laser.GetPosition(1)), 0f, 1f);
        int burnt = player.CurrentHealth;
        Assert.True(burnt < 100);
        player.transform.position = new Vector3(0f, 0f, -10f);
        Frames(10);
        Assert.False(Firing(laser));
        Assert.Equal(burnt, player.CurrentHealth);
        NoErrors();
    }

    // Unrandomized: off for startDelay and a delay, on for a duration, off for a delay, on again.
    [Fact]
    public void ATimedActivatorSwitchesItsLaserOnAndOffInTurn()
    {
        RemoteControlledLaser laser = Laser(new Vector3(0f, 1f, 0f));
        TimedActivator timer = laser.gameObject.AddComponent<TimedActivator>();
        timer.randomized = false;
        timer.startDelay = timer.minDuration = 0.5f;
        timer.minDelay = 1f;
        timer.activables = new ActivableBehaviour[] { laser };
        var seen = new List<bool>();
        foreach (int frames in new[] { 70, 15, 30, 45 })
        {
            Frames(frames);
            seen.Add(Firing(laser));
        }
        Assert.Equal(new[] { false, true, false, true }, seen);
        NoErrors();
    }

    // Switched on with no target, as an enemy's laser state does, the beam keeps its facing and stops at the wall.
    [Fact]
    public void ALaserSwitchedOnWithoutATargetFiresTheWayItFaces()
    {
        RemoteControlledLaser laser = Laser(new Vector3(0f, 1f, 0f));
        Box("Wall", new Vector3(0f, 1f, 8f), new Vector3(4f, 4f, 1f)).layer = LayerMask.NameToLayer("CollidableScenery");
        laser.Activate();
        Frames(2);
        Assert.Equal(Vector3.forward, laser.transform.forward);
        Assert.Equal(new Vector3(0f, 1f, 7.5f), laser.laser.GetPosition(1));
        NoErrors();
    }

    // ---- terrain modifiers and pickups

    // Enemies in the well's radius slow by their distance to the player; a dying one gets its speed back at once,
    // the others once the well wears off after the player leaves.
    [Fact]
    public void AGravityWellZoneSlowsNearbyEnemiesUntilItWearsOff()
    {
        BuildPlayer(new Vector3(0f, 0f, 10f));
        Enemy_CharacterController near = Enemy(new Vector3(2f, 0f, 0f)), far = Enemy(new Vector3(0f, 0f, -6f)), outside = Enemy(new Vector3(30f, 0f, 0f));
        // The near enemy has a second collider, as an enemy with a hit box beside its body does.
        near.gameObject.AddComponent<SphereCollider>();
        GravityWellModifier well = Resources.Load<GravityWellModifier>("Test/Well");
        well.modifierLength = 0.5f;
        Set(well, "wellRadius", 10f);
        Zone().AddComponent<Modifier_Trigger>().modifiers = new Player_Modifier[] { well };
        player.transform.position = Vector3.zero;
        Frames(2);
        Assert.Equal(new[] { 0.44f, 0.72f, 1f }, new[] { near.speedFactor, far.speedFactor, outside.speedFactor }.Select(f => (float)Math.Round(f, 3)));
        near.currentHealth = 0;
        Frames(2);
        Assert.Equal(1f, near.speedFactor, 3);
        Assert.InRange(far.speedFactor, 0.71f, 0.73f);
        player.transform.position = new Vector3(0f, 0f, 10f);
        Frames(40);
        Assert.Equal(1f, far.speedFactor, 3);
        Assert.Empty(player.modifiers);
        NoErrors();
    }

    // The pickup waits for the player within its magnet distance, then flies to them; its regeneration heals
    // `cures` times over the modifier's length, the first at once.
    [Fact]
    public void AModifierPickupComesToANearbyPlayerAndItsRegenerationHealsOverTime()
    {
        BuildPlayer(new Vector3(0f, 0f, 10f));
        player.CurrentHealth = 2;
        Type regenerationType = typeof(Player_Modifier).Assembly.GetType("Terrain.Triggers.RegenerationModifier");
        Player_Modifier regeneration = (Player_Modifier)Resources.Load("Test/Regeneration", regenerationType);
        regeneration.modifierLength = 0.6f;
        GameFlow.Pickups.ModifierPickup pickup = Inactive<GameFlow.Pickups.ModifierPickup>(new Vector3(0f, 1f, 0f));
        pickup.gameObject.AddComponent<Rigidbody>();
        pickup.distanceToMagnetism = 2f;
        Set(pickup, "modifiers", new[] { regeneration });
        pickup.gameObject.SetActive(true);
        Frames(50);
        Assert.True(pickup != null && player.CurrentHealth == 2);
        player.transform.position = new Vector3(0f, 0f, 1f);
        for (int i = 0; i < 250 && pickup != null; i++)
            Frames(1);
        Assert.True(pickup == null);
        Assert.Equal(3, player.CurrentHealth);
        Frames(50);
        Assert.Equal(6, player.CurrentHealth);
        Assert.Empty(player.modifiers);
        NoErrors();
    }

    // ---- the scene's pieces

    // The player as scenery sees it: a body on the Player layer with 100 health, a fist, and its own loop
    // running in a state that only stands.
    void BuildPlayer(Vector3 at)
    {
        GameObject body = Inactive<Rigidbody>(at).gameObject;
        body.tag = "Player";
        body.layer = LayerMask.NameToLayer("Player");
        body.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        player = body.AddComponent<Player_CharacterController>();
        player.model = new GameObject("Model").transform;
        player.model.parent = body.transform;
        player.currentState = Inactive<Standing>(at);
        player.currentState.canInput = player.currentState.allowsFastEvadeJumpCancel = false;
        player.modifiers = new List<Player_Modifier>();
        player.modifier_Types = new List<Type>();
        Set(player, "baseHealth", 100);
        Level_Controller.player = player;
        body.SetActive(true);
        player.CurrentHealth = 100;
        Player_Attack fist = new GameObject("Fist").AddComponent<Player_Attack>();
        fist.transform.SetParent(body.transform, false);
        fist.collisionPositions = new[] { new Vector3(0f, 1f, 1.5f) };
        fist.collisionSizes = new[] { new Vector3(3f, 2f, 3f) };
        fist.activationPoints = new[] { 0.5f };
        fist.AwakeAttack();
    }

    class Standing : CharacterState
    {
        public override void UpdateDraw() { }
        public override void LateUpdateDraw() { }
        public override void PlaySteps() { }
    }

    // The fist lands one blow of 2, as an attack state drives it, on what stands in front of the player.
    void Punch(CombatSystem.Hit_Strength strength)
    {
        Player_Attack fist = player.GetComponentInChildren<Player_Attack>();
        fist.attack_Damage = 2;
        fist.attack_Strength = strength;
        fist.SetAttack(player);
        Frames(1);
        fist.UpdateAttack(1f);
        fist.SetAttackEnd(player);
        Frames(1);
    }

    // An enemy as the well sees it: a body on the Enemies layer with health and a speed factor, its AI off.
    static Enemy_CharacterController Enemy(Vector3 at)
    {
        Enemy_CharacterController enemy = Box("Enemy", at, Vector3.one).AddComponent<Enemy_CharacterController>();
        enemy.gameObject.layer = LayerMask.NameToLayer("Enemies");
        enemy.enabled = false;
        enemy.currentHealth = 10;
        return enemy;
    }

    static FallingBlock FallingBlock(Vector3 at, float width)
    {
        FallingBlock block = Box("Block", at, new Vector3(width, 0.5f, 2f), true).AddComponent<FallingBlock>();
        block.GetComponent<Rigidbody>().isKinematic = true;
        block.visuals = new GameObject("Visuals");
        block.visuals.transform.SetParent(block.transform, false);
        block.vibration = block.timeToFall = 0.5f;
        block.fallParticles = new GameObject("Dust").AddComponent<ParticleSystem>();
        block.fallParticles.playOnAwake = false;
        return block;
    }

    static Movable_Element Movable(Vector3 at, CombatSystem.Hit_Strength strengthToMove)
    {
        Movable_Element movable = Box("Movable", at, Vector3.one).AddComponent<Movable_Element>();
        movable.gameObject.layer = LayerMask.NameToLayer("Movable_Elements");
        movable.GetComponent<Rigidbody>().isKinematic = true;
        movable.strengthToMove = strengthToMove;
        return movable;
    }

    // A laser facing +z that burns the player directly and stops at scenery or the player.
    static RemoteControlledLaser Laser(Vector3 at)
    {
        RemoteControlledLaser laser = new GameObject("Laser").AddComponent<RemoteControlledLaser>();
        laser.transform.position = at;
        laser.laser = laser.gameObject.AddComponent<LineRenderer>();
        laser.impactLayers = LayerMask.GetMask("CollidableScenery", "Player");
        laser.damageLayers = LayerMask.GetMask("Player");
        laser.laserType = CombatSystem.Damage_Type.DIRECT;
        return laser;
    }

    static bool Firing(RemoteControlledLaser laser) => laser.laser.GetPosition(0) != laser.laser.GetPosition(1);

    // A trigger zone 4 wide around the origin.
    static GameObject Zone()
    {
        GameObject zone = Box("Zone", new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 4f));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        return zone;
    }

    static GameObject Box(string name, Vector3 at, Vector3 size, bool body = false)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = size;
        if (body)
            go.AddComponent<Rigidbody>();
        return go;
    }

    // Fields a scene sets are filled in before the object comes alive.
    static T Inactive<T>(Vector3 at) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = at;
        return go.AddComponent<T>();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineLoop.Step(0.02f);
    }

    void NoErrors()
    {
        string[] errors = log.ToString().Split('\n').Where(l => l.StartsWith("Exception:") || l.StartsWith("Error:")).Distinct().Take(5).ToArray();
        Assert.True(errors.Length == 0, string.Join(Environment.NewLine, errors));
    }
}
