/*
 * Drives the player controller through a level built by hand from GameObjects and Resources-loaded
 * prefabs, stepping the engine in fixed 0.02-second frames and feeding it simulated keys and mouse
 * input. The constructor runs before each test and resets the game's static state. It also sends
 * console output to a log, so exceptions and errors the game writes can be checked. Each test
 * calls BuildLevel first, which sets up the prefabs, floor, menus, input, player, audio, level
 * controller and camera, and then drives time with Frames, Press, WalkUntil or Highest. Part,
 * State, Widget, Child and Inactive assemble parts and states before their objects wake, and
 * Errors and NoErrors read the log for failure messages and final checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Camera_GUI.GUI.HUD;
using UnityEngine;
using Xunit;
using static Fields;

// The player as a level holds it: moving, fighting, equipment and upgrades, and trigger modifiers.
public class PlayerTests : IDisposable
{
    /// <summary>
    /// Keeps the console writer from before the test so Dispose can restore it; log collects
    /// everything the game writes meanwhile and is what Errors scans.
    /// </summary>
    readonly TextWriter output = Console.Out;
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Both are set by BuildLevel and stay null until then, which is why every test calls it before
    /// touching the player or camera.
    /// </summary>
    Player_CharacterController player;
    CameraController cameraController;
    /// <summary>
    /// Counts parts built in this test; Part appends it to the Resources path, so the two katanas
    /// in the weapon test ask for "Test/Katana1" and "Test/Katana2" rather than one path.
    /// </summary>
    int prefabs;

    /// <summary>
    /// xUnit creates a new instance for each test, so this reset runs before every test and statics
    /// left by an earlier test cannot leak in.
    /// </summary>
    public PlayerTests()
    {
        EngineLoop.Reset();
        // From here on game output lands in log; Dispose switches back to the saved writer.
        Console.SetOut(log);
        // A fresh GUID folder under the temp path gives each test its own persistent data
        // location, so nothing saved by one test can be read by another; Dispose deletes it.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        // SetStatic and Field come from the statically imported Fields class; nulling these cached
        // statics keeps an earlier test's instances and saved values out of this one.
        SetStatic(typeof(VirtualFiles.FileProvider), "instance", null);
        SetStatic(typeof(GameFlow.Unlocks.Unlock_System), "savedValues", null);
        ((System.Collections.IDictionary)Field(typeof(GameFlow.Unlocks.Unlock_System), "sessionValues").GetValue(null)).Clear();
        // Input singletons are cleared because BuildLevel adds a new GameInput to each level.
        SetStatic(typeof(GameInput), "singleInstance", null);
        SetStatic(typeof(GameInput), "inputCapture", null);
        SetStatic(typeof(CombatSystem), "combatConfig", null);
        // BuildLevel creates a new level controller and player, so the old references are dropped
        // first.
        Level_Controller.player = null;
        Level_Controller._instance = null;
        Level_Controller.ClearEquipment();
        CharacterLoader.SelectedCharacter = null;
        CameraState.currentVector = Vector3.zero;
        // Both flags start true, as the tests steer the player and camera by input from the first
        // frame.
        Game_Controller.isInControl = true;
        Game_Controller.isInCameraControl = true;
        TimeWrapper.ResetTime();
        Combat_Director.Clear();
        MainAudioController.Clear();
    }

    /// <summary>
    /// The console is restored first, so anything written during cleanup goes to the real output.
    /// </summary>
    public void Dispose()
    {
        Console.SetOut(output);
        // The death test loads DeathMenu and may leave a load in progress; both are statics and
        // are put back to a neutral state here.
        LevelLoader.lastLevelLoaded = LevelLoader.Level.MainMenu;
        SetStatic(typeof(LevelLoader), "isLoadInProgress", false);
        // The delete is recursive. DirectoryNotFoundException derives from IOException, so a test
        // that never created the folder is also ignored, and a failed cleanup cannot fail a
        // passing test.
        try
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        catch (IOException)
        {
        }
    }

    // ---- moving

    [Fact]
    public void PlayerWalksJumpsAndLandsOnTheFloorWhileTheCameraFollows()
    {
        // BuildLevel drops the player from y 0.5 and runs 40 frames, so it should now be walking
        // on the floor top at y 0.
        BuildLevel();
        Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
        Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
        Vector3 cameraStart = cameraController.transform.position;

        // W is held 50 frames (1 s of game time), then released for 30 frames so the camera can
        // catch up; the player must pass z 2 and the camera must move more than 1.5 forward.
        Input.SetKey(KeyCode.W, true);
        Frames(50);
        Input.SetKey(KeyCode.W, false);
        Frames(30);
        Assert.True(player.transform.position.z > 2f, "walked to " + player.transform.position + Errors());
        Assert.True(cameraController.transform.position.z - cameraStart.z > 1.5f, "camera at " + cameraController.transform.position);

        // Space is held through 25 frames while Highest records the peak, and it fails if JUMP
        // never shows.
        Input.SetKey(KeyCode.Space, true);
        float top = Highest(25, CharacterState.StateType.JUMP);
        Input.SetKey(KeyCode.Space, false);
        // 100 frames (2 s) let the player come down and return to WALK at floor height.
        Frames(100);

        Assert.True(top > 1f, "jumped to " + top + Errors());
        Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
        Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
        NoErrors();
    }

    // A second press in the air jumps again, once: the next press while falling does nothing.
    [Fact]
    public void ASecondPressInTheAirDoubleJumpsOnlyOnce()
    {
        BuildLevel();
        Input.SetKey(KeyCode.Space, true);
        // The first jump rises for 15 frames; Space is then released for 2 frames so the next hold
        // starts as a new press.
        float single = Highest(15, CharacterState.StateType.JUMP);
        Input.SetKey(KeyCode.Space, false);
        Frames(2);

        Input.SetKey(KeyCode.Space, true);
        float second = Highest(40, CharacterState.StateType.DOUBLE_JUMP);
        Input.SetKey(KeyCode.Space, false);
        // The double jump must peak more than one unit above the single jump's peak.
        Assert.True(second > single + 1f, single + " then " + second + Errors());
        Assert.Equal(CharacterState.StateType.FALL, player.currentState.stateType);

        // Press holds the key for one frame; in FALL after the double jump, this press must leave
        // the state unchanged.
        Press(KeyCode.Space);
        Frames(2);
        Assert.Equal(CharacterState.StateType.FALL, player.currentState.stateType);
        NoErrors();
    }

    [Fact]
    public void AHardLandingGoesThroughFallRecoveryBeforeWalking()
    {
        // This overload skips the 40 settling frames, so the fall from 12 units starts at once.
        BuildLevel(new Vector3(0f, 12f, 0f));
        bool recovered = false;
        // Runs at most 150 frames (3 s) and stops once WALK is reached; recovered records whether
        // any frame showed FALL_RECOVERY, since that state is brief.
        for (int i = 0; i < 150 && player.currentState.stateType != CharacterState.StateType.WALK; i++)
        {
            Frames(1);
            recovered |= player.currentState.stateType == CharacterState.StateType.FALL_RECOVERY;
        }

        Assert.True(recovered);
        Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
        Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
        NoErrors();
    }

    // A blow at the stun resistance staggers the player, one at the knock-down resistance or an
    // unblockable one throws them down; either way they are pushed away from it, in front or
    // behind, and get back to walking.
    [Theory]
    [InlineData(CombatSystem.Hit_Strength.MEDIUM, CharacterState.StateType.HIT_STUN, 2f)]
    [InlineData(CombatSystem.Hit_Strength.HARD, CharacterState.StateType.KNOCKED_DOWN, 2f)]
    [InlineData(CombatSystem.Hit_Strength.UNBLOCKABLE, CharacterState.StateType.KNOCKED_DOWN, -2f)]
    public void AStrongBlowStaggersOrFloorsThePlayerWhoThenGetsUp(CombatSystem.Hit_Strength strength, CharacterState.StateType reaction, float source)
    {
        BuildLevel();

        // The blow comes from z = source while the player stands near z 0, so true means it landed
        // and the state must change to the expected reaction at once.
        Assert.True(CombatSystem.DoPlayerDamage(player, 1, strength, CombatSystem.Damage_Type.PHYSICAL, new Vector3(0f, 1f, source)));
        Assert.Equal(reaction, player.currentState.stateType);
        // 100 frames (2 s) cover the longest reaction, the knock-down, and its recovery.
        Frames(100);

        Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
        // Pushed away means z has the opposite sign to the source: with source 2 the player must
        // end below z -0.05, with -2 above z 0.05.
        Assert.True(player.transform.position.z * source < -0.1f, "ended at " + player.transform.position);
        // Health starts at 10, as the scrap test asserts, and the blow did 1.
        Assert.Equal(9, player.CurrentHealth);
        NoErrors();
    }

    // The worn part's meshes go onto the player's bones and show, all but the face, which keeps
    // whatever state the face expressions gave it.
    [Fact]
    public void EquippedMeshesGoOntoThePlayersBonesAndTheFaceKeepsItsState()
    {
        BuildLevel();
        // Character built the head and its Face child with both renderers disabled, so an enabled
        // head shows the game turned it on and a disabled face shows it left that state alone.
        Transform head = player.part_character.part_head;

        // The head must have been moved under the HeadBone transform BuildPlayer made.
        Assert.Same(player.position_head, head.parent);
        Assert.True(head.GetComponent<MeshRenderer>().enabled);
        Assert.False(head.Find("Face").GetComponent<MeshRenderer>().enabled);
        NoErrors();
    }

    // ---- fighting

    [Fact]
    public void SoftAttackPressedInReachOfAnEnemyDamagesItThroughCombatSystem()
    {
        // The enemy stands 1.8 ahead facing the player. The blow's box, centred one unit ahead and
        // 1.5 deep, reaches z 1.75, into the enemy's capsule, which with Unity's default 0.5
        // radius starts at z 1.3.
        BuildLevel(Katana(CombatSystem.Hit_Strength.SOFT));
        Enemy_CharacterController enemy = BuildEnemy(new Vector3(0f, 0f, 1.8f), false);
        Frames(10);
        // The katana passed as a starting part must be the weapon in hand after the level settles.
        Assert.Same(player.defaultWeapon, player.current_Weapon);

        Press(KeyCode.Mouse0);
        Frames(30);

        // The blow's 2 plus the katana's damage boost of 1 during the slash.
        Assert.Equal(7, enemy.currentHealth);
        // The katana's boost applies only during the slash, so it is back to 0 once it ends.
        Assert.Equal(0, player.damageBoost);
        Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
        NoErrors();
    }

    // The shield blocks only when the line from the player's chest to the enemy crosses it; a blocked
    // enemy is not counted among those the blow struck.
    [Theory]
    [InlineData(CombatSystem.Hit_Strength.MEDIUM, 0f, 10)]
    [InlineData(CombatSystem.Hit_Strength.UNBLOCKABLE, 0f, 7)]
    [InlineData(CombatSystem.Hit_Strength.MEDIUM, 0.7f, 7)]
    public void AShieldInTheWayStopsTheHitUnlessItIsUnblockable(CombatSystem.Hit_Strength strength, float shieldAside, int healthLeft)
    {
        // The shield sits 0.6 in front of the enemy, at z 1.2, and spans x -0.6 to 0.6. A shift of
        // 0.7 moves it to x 0.1 to 1.3, off the straight line from the player at x 0 to the enemy,
        // so the hit lands.
        BuildLevel(Katana(strength));
        Enemy_CharacterController enemy = BuildEnemy(new Vector3(0f, 0f, 1.8f), true);
        enemy.model.Find("Shield").position += new Vector3(shieldAside, 0f, 0f);
        Frames(10);

        Press(KeyCode.Mouse0);
        Frames(30);

        // 10 means the blow was blocked, 7 means the 2 damage plus the katana's 1 boost got
        // through.
        Assert.Equal(healthLeft, enemy.currentHealth);
        // Only a struck enemy counts as hit (air slashes launch those, combos follow on them).
        Assert.Equal(healthLeft < 10 ? 1 : 0, player.defaultWeapon.StateList[0].attacks[0].enemiesHit.Length);
        NoErrors();
    }

    // The shotgun's air shot aims at an enemy in range even when the shot before it was cut short
    // by a blow.
    [Fact]
    public void TheShotgunsAirShotAimsAfreshAfterOneWasCutShort()
    {
        // The shotgun is added after the level exists and is not one of the starting parts.
        BuildLevel();
        Enemy_CharacterController first = BuildEnemy(new Vector3(0f, 0f, 1.8f), false);
        // Set before the shot is fired; the static cameraShakes gets a new instance of whatever
        // type that field is declared with, so the test never names that type.
        cameraController.playerAndEnemyLayers = LayerMask.GetMask("Player", "Enemies");
        SetStatic(typeof(Level_Controller), "cameraShakes", Activator.CreateInstance(Field(typeof(Level_Controller), "cameraShakes").FieldType));
        // Built inactive with an UpgradeManager so its states and fields can be filled before it
        // wakes.
        OldShooter_Controller shotgun = Inactive<OldShooter_Controller>("Shotgun", typeof(UpgradeManager));
        // The air shot is the state under test; the reload state only needs a type, a length and a
        // clip.
        OldShooter_AirShoot_State shot = shotgun.airShotState = State(shotgun.gameObject.AddComponent<OldShooter_AirShoot_State>(), CharacterState.StateType.SOFT_ATTACK_AIR_START, 0.2f, "shoot");
        shotgun.reloadState = State(shotgun.gameObject.AddComponent<OldShooter_Reload_State>(), CharacterState.StateType.SOFT_ATTACK_GROUND_START, 0.2f, "reload");
        shotgun.gameObject.SetActive(true);
        // One ParticleSystem serves all three particle fields of the shot.
        shot.shootParticles = shot.noAmmoParticles = shot.explosionParticles = Widget<ParticleSystem>(shotgun, "Flash");
        shot.shotLayers = LayerMask.GetMask("Enemies");
        player.position_rightHand = Child(player, "RightHand");
        Frames(10);
        // Set after settling, so the recoil state is whatever state the player is in then.
        shot.recoilState = player.currentState;

        // The first shot starts, and two frames later a MEDIUM blow from ahead interrupts it.
        player.SetState(shot);
        Frames(2);
        CombatSystem.DoPlayerDamage(player, 1, CombatSystem.Hit_Strength.MEDIUM, CombatSystem.Damage_Type.PHYSICAL, new Vector3(0f, 1f, 2f));
        // The first enemy moves far out of range, and a second one takes its place where the first
        // stood.
        first.transform.position = new Vector3(0f, 0f, 30f);
        Enemy_CharacterController second = BuildEnemy(new Vector3(0f, 0f, 1.8f), false);
        // 100 frames let the stun pass before the second shot.
        Frames(100);
        player.SetState(shot);
        Frames(20);

        // The first enemy is untouched and the second takes 1, so the new shot picked the enemy
        // now in range.
        Assert.Equal(new[] { 10, 9 }, new[] { first.currentHealth, second.currentHealth });
        NoErrors();
    }

    // Only the blow that kills counts as a kill: the worn scavenger head drops its health pickup then.
    [Fact]
    public void TheKillingBlowAloneIsReportedAsAKill()
    {
        BuildLevel(Katana(CombatSystem.Hit_Strength.SOFT));
        // A copy of the scavenger head is worn, so the part whose kill behaviour is tested belongs
        // to this player.
        player.SetNewPart((CollectiblePart)UnityEngine.Object.Instantiate(Scavenger()));
        Enemy_CharacterController enemy = BuildEnemy(new Vector3(0f, 0f, 1.8f), false);
        Frames(10);
        // Set after settling so each slash (2 plus 1 boost) cuts 6 to 3, then 3 to 0.
        enemy.currentHealth = 6;

        Press(KeyCode.Mouse0);
        Frames(30);
        // At 3 health the enemy is alive, so no pickup may exist yet.
        Assert.Equal(3, enemy.currentHealth);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<HealthPickup>());

        Press(KeyCode.Mouse0);
        Frames(2);
        // Waits up to 30 more frames for the second slash to bring health to 0.
        for (int i = 0; i < 30 && enemy.currentHealth > 0; i++)
        {
            Frames(1);
        }
        // Exactly one pickup, for the one killing blow.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<HealthPickup>());
    }

    // Worn armour takes its resistance off a blow; a blow that lands leaves the player
    // invulnerable for CombatSystem.invulnerabilityLength.
    [Fact]
    public void ArmourSoftensABlowAndALandedBlowLeavesThePlayerBrieflyInvulnerable()
    {
        // With armour 2, a 3-damage physical blow costs 3 - 2 = 1, so health goes 10 to 9.
        BuildLevel(PoliceBody(2));
        Vector3 front = player.transform.position + player.transform.forward;

        Assert.True(CombatSystem.DoPlayerDamage(player, 3, CombatSystem.Hit_Strength.SOFT, CombatSystem.Damage_Type.PHYSICAL, front));
        Assert.Equal(9, player.CurrentHealth);
        Frames(10);
        // Ten frames later the same blow must be refused and health stays at 9.
        Assert.False(CombatSystem.DoPlayerDamage(player, 3, CombatSystem.Hit_Strength.SOFT, CombatSystem.Damage_Type.PHYSICAL, front));
        Assert.Equal(9, player.CurrentHealth);

        // After 160 frames in all the window has closed and the blow lands: 9 - 1 = 8.
        Frames(150);
        Assert.True(CombatSystem.DoPlayerDamage(player, 3, CombatSystem.Hit_Strength.SOFT, CombatSystem.Damage_Type.PHYSICAL, front));
        Assert.Equal(8, player.CurrentHealth);

        // Direct damage, as from falling off the level, gets through and does not lengthen it.
        Assert.True(CombatSystem.DoPlayerDamage(player, 1, CombatSystem.Hit_Strength.SCRATCH, CombatSystem.Damage_Type.DIRECT, front));
        // Another 160 frames, the wait that outlasted the first blow's window, before a blow must
        // land again.
        Frames(160);
        Assert.True(CombatSystem.DoPlayerDamage(player, 3, CombatSystem.Hit_Strength.SOFT, CombatSystem.Damage_Type.PHYSICAL, front));
        NoErrors();
    }

    // ---- equipment and upgrades

    [Fact]
    public void TouchingABodyPartOpensThePickupMenuAndEquippingItGivesItsResistances()
    {
        // Lay puts the armour at z 4 and waits 80 frames, so walking forward runs into it.
        BuildLevel();
        PickupMenu menu = BuildPickupMenu();
        CollectiblePart armour = Lay(PoliceBody(2));

        WalkUntil(() => menu.gameObject.activeSelf);
        // With the body slot empty, the menu opens on the body button, so Return equips.
        Assert.Same(menu.bodyButton.gameObject, UICamera.selectedObject);
        Press(KeyCode.Return);
        Frames(2);

        // Equipped, the part is no longer collectible and adds 2 to both resistances.
        Assert.Same(armour, player.part_body);
        Assert.False(armour.isCollectible);
        Assert.Equal(2, player.physicalHitResistance);
        Assert.Equal(2, player.electricalHitResistance);
        Assert.False(menu.gameObject.activeSelf);
        NoErrors();
    }

    // With the slot taken, the menu starts on Drop, so the worn part is swapped only by moving to
    // the slot first; the old part then lies where the new one lay and its resistances go.
    [Fact]
    public void APartForATakenSlotReplacesTheWornOneOnlyFromTheSlotButton()
    {
        // The player starts wearing armour 2, and armour 5 lies ahead.
        BuildLevel(PoliceBody(2));
        PickupMenu menu = BuildPickupMenu();
        CollectiblePart worn = player.part_body;
        CollectiblePart better = Lay(PoliceBody(5));
        Assert.Equal(2, player.plasmaHitResistance);

        WalkUntil(() => menu.gameObject.activeSelf);
        // With the body slot taken the menu opens on Drop; RightArrow moves to the slot button
        // before Return.
        Assert.Same(menu.dropButton.gameObject, UICamera.selectedObject);
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Frames(2);

        Assert.Same(better, player.part_body);
        // The old part becomes collectible again, is unparented from the player, and its 2
        // resistance gives way to the new 5.
        Assert.True(worn.isCollectible);
        Assert.Null(worn.transform.parent);
        Assert.Equal(5, player.plasmaHitResistance);
        NoErrors();
    }

    [Fact]
    public void ScrappingAPickedUpPartHealsThePlayerByItsScrapValue()
    {
        BuildLevel();
        PickupMenu menu = BuildPickupMenu();
        CollectiblePart armour = Lay(PoliceBody(2));
        // Health starts at 10, the figure the other health assertions count from.
        Assert.Equal(10, player.CurrentHealth);

        WalkUntil(() => menu.gameObject.activeSelf);
        // RightArrow moves from the body button to Scrap.
        Press(KeyCode.RightArrow);
        Assert.Same(menu.scuttleButton.gameObject, UICamera.selectedObject);
        Press(KeyCode.Return);
        Frames(2);

        // Scrapping raises both health and maximum health from 10 to 12.
        Assert.Equal(12, player.CurrentHealth);
        Assert.Equal(12, player.MaxHealth);
        // Unity's overloaded == reports a destroyed object as null, so this checks the scrapped
        // part was destroyed.
        Assert.True(armour == null);
        Assert.Null(player.part_body);
        NoErrors();
    }

    // A second primary weapon goes to the free left slot; the player keeps the katana in hand
    // until the left weapon key takes the new one.
    [Fact]
    public void ASecondWeaponPickedUpGoesToTheFreeSideSlotAndItsKeyTakesItInHand()
    {
        BuildLevel(Katana(CombatSystem.Hit_Strength.SOFT));
        PickupMenu menu = BuildPickupMenu();
        CollectibleWeapon first = player.defaultWeapon;
        // A second katana, HARD this time, laid ahead.
        CollectibleWeapon second = (CollectibleWeapon)Lay(Katana(CombatSystem.Hit_Strength.HARD));

        WalkUntil(() => menu.gameObject.activeSelf);
        // With the left weapon slot free, the menu opens on the left button.
        Assert.Same(menu.leftButton.gameObject, UICamera.selectedObject);
        Press(KeyCode.Return);
        // 20 frames after equipping, the new katana sits in the left slot while the first stays in
        // hand.
        Frames(20);
        Assert.Same(second, player.leftWeapon);
        Assert.Same(first, player.current_Weapon);

        // Q switches to the left weapon.
        Press(KeyCode.Q);
        Frames(2);
        Assert.Same(second, player.current_Weapon);
        Assert.Equal(Player_CharacterController.Weapon_Places.LEFT, player.CurrentWeaponPosition);
        NoErrors();
    }

    // The upgrade button refuses while the player has no bucket of XP.
    [Fact]
    public void AnXPPickupFillsABucketThatBuysAnUpgradeOfTheWornPart()
    {
        BuildLevel(PoliceBody(2));
        CollectiblePart armour = player.part_body;
        // The button offers the armour's single upgrade, costing 1 and named Thicker in
        // PoliceBody.
        UpgradeButton button = BuildUpgradeButton(armour.upgradeManager.Upgrades[0]);
        // Acquiring with no bucket of XP must leave the upgrade unacquired.
        button.Acquire();
        Assert.False(armour.upgradeManager.Upgrades[0].Acquired);

        // The XP pickup gives 10, is drawn to the player within one unit and gets a Rigidbody.
        XPPickup xp = Prefab<XPPickup>("Test/XP", pickup =>
        {
            pickup.gameObject.AddComponent<Rigidbody>();
            pickup.xpToGive = 10;
            pickup.distanceToMagnetism = 1f;
        });
        UnityEngine.Object.Instantiate(xp, new Vector3(1f, 2f, 2f), Quaternion.identity);
        // 100 frames (2 s) for the pickup at (1, 2, 2) to reach the player and fill one bucket.
        Frames(100);
        Assert.Equal(1, player.playerXP.Buckets);

        // The second try spends the bucket and acquires the upgrade.
        button.Acquire();
        Assert.True(armour.upgradeManager.Upgrades[0].Acquired);
        Assert.Equal(0, player.playerXP.Buckets);
        Frames(2);
        // The upgrade adds one to the armour's 2 resistance, giving 3 and part level 1.
        Assert.Equal(3, player.physicalHitResistance);
        Assert.Equal(1, armour.GetLevel());
        NoErrors();
    }

    // ---- triggers

    // The boost lasts while the player stands inside and for the modifier's length after leaving;
    // a second zone of the same modifier refreshes the one boost instead of adding another.
    [Fact]
    public void AnAttackModifierZoneBoostsThePlayerWhileInsideIt()
    {
        BuildLevel();
        // The boost lasts 0.5 s, 25 frames, after leaving a zone.
        Terrain.Triggers.AttackModifier boost = Prefab<Terrain.Triggers.AttackModifier>("Test/Boost", mod => mod.modifierLength = 0.5f);
        // The zones are 2 deep at z 3 and z 5, spanning 2 to 4 and 4 to 6, so the player walks
        // from one straight into the other.
        foreach (float z in new[] { 3f, 5f })
        {
            BoxCollider zone = new GameObject("BoostZone").AddComponent<BoxCollider>();
            zone.transform.position = new Vector3(0f, 1f, z);
            zone.size = new Vector3(4f, 2f, 2f);
            zone.isTrigger = true;
            // Both zones hold the same modifier object, so the second refreshes the boost rather
            // than adding another.
            zone.gameObject.AddComponent<Modifier_Trigger>().modifiers = new Player_Modifier[] { boost };
        }

        WalkUntil(() => player.damageBoost == 4);
        // Sixty frames standing in the first zone must not lessen the boost.
        Frames(60);
        Assert.Equal(4, player.damageBoost);

        // At z 7 the player has left the second zone at z 6, yet the boost still runs its 0.5 s
        // tail and only one modifier is held.
        WalkUntil(() => player.transform.position.z > 7f);
        Assert.Equal(4, player.damageBoost);
        Assert.Single(player.modifiers);

        // 40 frames (0.8 s) outlast the 0.5 s tail, so the boost and the modifier are gone.
        Frames(40);
        Assert.Equal(0, player.damageBoost);
        Assert.Empty(player.modifiers);
        NoErrors();
    }

    // ---- death and respawn

    // Falling out of the level costs a heart through CombatSystem: with one to spare the screen fades
    // and the player comes back at the respawn point; on the last one the player dies, and its death
    // state fades out and has the level load the death menu.
    [Theory]
    [InlineData(2)]
    [InlineData(1)]
    public void FallingOutOfTheLevelRespawnsThePlayerOrOnTheLastHeartLoadsTheDeathMenu(int health)
    {
        BuildLevel();
        // The player starts on a game level, so the death load moves away from it.
        LevelLoader.lastLevelLoaded = LevelLoader.Level.Factory;
        Level_Controller.roomList = new List<Room_Controller>();
        LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        // The loader knows only the DeathMenu scene and gets an empty array of the
        // loading-transition field's element type.
        Set(loader, "levels", new[] { new LevelLoader.SceneSelector(LevelLoader.Level.DeathMenu, "DeathMenu") });
        Set(loader, "loadingTransitions", Array.CreateInstance(Field(typeof(LevelLoader), "loadingTransitions").FieldType.GetElementType(), 0));
        // The HUD gets cinematic bars and a fade with one sprite, and the fade becomes the static
        // instance as well.
        GUI_HUD.Instance.cinematicHUD = new GameObject("Bars").AddComponent<HUDCinematic>();
        HUDFade fade = new GameObject("Fade").AddComponent<HUDFade>();
        fade.widgets = new UIWidget[] { new GameObject("FadeSprite").AddComponent<UISprite>() };
        GUI_HUD.Instance.hudElements = new HUDElement[] { HUDFade._instance = fade };
        // The respawn point is one unit to the side of the start, so a respawn shows as a move to
        // (1, 0, 0).
        new GameObject("RespawnPoint").transform.position = new Vector3(1f, 0f, 0f);
        GameObject.Find("RespawnPoint").AddComponent<Player_RespawnPoint>();
        // A trigger from z 3.5 to 4.5 right across the walking path acts as the level's edge.
        BoxCollider pit = new GameObject("Boundary").AddComponent<BoxCollider>();
        pit.transform.position = new Vector3(0f, 1f, 4f);
        pit.size = new Vector3(4f, 2f, 1f);
        pit.isTrigger = true;
        pit.gameObject.AddComponent<Level_Boundary>();
        player.CurrentHealth = health;

        // The fade starts for a respawn; at the last heart the player dies instead.
        WalkUntil(() => fade.isFading || player.IsDead);
        if (health > 1)
        {
            // With 2 hearts, after 60 frames the player stands back at the respawn point with 1
            // left, walking, and the fade has finished.
            Frames(60);
            Assert.True(Vector3.Distance(new Vector3(1f, 0f, 0f), player.transform.position) < 0.05f, "back at " + player.transform.position);
            Assert.Equal(1, player.CurrentHealth);
            Assert.Equal(CharacterState.StateType.WALK, player.currentState.stateType);
            Assert.False(fade.isFading);
            NoErrors();
            return;
        }
        Assert.Equal(CharacterState.StateType.DEATH, player.currentState.stateType);
        // Waits up to 400 frames (8 s) for the death state's fade and the DeathMenu load.
        for (int i = 0; i < 400 && Application.loadedLevelName != "DeathMenu"; i++)
        {
            Frames(1);
        }
        Assert.Equal("DeathMenu", Application.loadedLevelName);
        Assert.Equal(LevelLoader.Level.DeathMenu, LevelLoader.lastLevelLoaded);
        // Time scale must be 1 once the menu loads.
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    // ---- the tester GUI

    [Fact]
    public void AClickOnAStateButtonOfTheTesterGUISetsThePlayersState()
    {
        BuildLevel();
        // The tester GUI needs a frame to run before it can take a click.
        new GameObject("Tester").AddComponent<PlayerStateOverride>();
        Frames(1);
        CharacterState[] states = player.GetAllStates().ToArray();
        int index = Array.FindIndex(states, s => s.stateType == CharacterState.StateType.KNOCKED_DOWN);
        // Buttons sit in rows of eight, each (Screen.width - 100) / 8 wide.
        int width = (Screen.width - 100) / 8;

        // Unity's mouse position counts y from the bottom while the rows run from the top. So
        // index 10 is column 2 and row 1, at x 60 + 2 * width and y Screen.height - 160.
        Input.mousePosition = new Vector3(60 + (index % 8) * width, Screen.height - (110 + 50 * (index / 8)), 0f);
        // Press runs one frame with the button down, which is enough for the click to set the
        // state.
        Press(KeyCode.Mouse0);

        Assert.Same(states[index], player.currentState);
        NoErrors();
    }

    // ---- the level: floor, player, camera, input, menus and the prefabs the code loads

    void BuildLevel(params CollectiblePart[] startingParts)
    {
        // Starts 0.5 above the floor top, and 40 frames (0.8 s) let the player land and settle.
        BuildLevel(new Vector3(0f, 0.5f, 0f), startingParts);
        Frames(40);
    }

    /// <summary>
    /// Runs no frames, so the caller decides when time starts, as the hard-landing test does.
    /// </summary>
    void BuildLevel(Vector3 playerAt, params CollectiblePart[] startingParts)
    {
        // The prefabs come first because objects created later load them as they wake.
        Prefab<CollectibleIndicator>("UtilityElements/CharacterAndParts/CollectibleIndicator", indicator =>
        {
            indicator.letter1 = Widget<MeshRenderer>(indicator, "Letter1").gameObject;
            indicator.letter2 = Widget<MeshRenderer>(indicator, "Letter2").gameObject;
            indicator.circle1 = Child(indicator, "Circle1");
            indicator.circle2 = Child(indicator, "Circle2");
            indicator.circle3 = Child(indicator, "Circle3");
        });
        // A pool of two pooled hit effects that recycles the oldest when both are in use.
        Pool.PooledParticle effect = Prefab<Pool.PooledParticle>("Test/HitEffect", e => e.gameObject.AddComponent<ParticleSystem>());
        Pool.ParticlePool effects = Prefab<Pool.ParticlePool>("Test/HitEffects", pool =>
        {
            Set(pool, "prefabs", new Pool.PooledObject[] { effect });
            Set(pool, "poolSize", 2);
            Set(pool, "policy", Pool.PoolReusePolicy.RecycleOldest);
        });
        Prefab<Combat.CombatConfig>("UtilityElements/Combat/CombatConfig", config =>
        {
            // Every private ParticlePool field of the config, however many there are, points at
            // the same pool.
            foreach (FieldInfo f in typeof(Combat.CombatConfig).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Pool.ParticlePool)))
            {
                f.SetValue(config, effects);
            }
        });

        // Centred at y -0.5 and 1 deep, the floor's top is at y 0 and it is 60 units across, on a
        // layer the player's ground mask includes.
        GameObject floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("CollidableScenery");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
        new GameObject("Menus").AddComponent<MenuController>();
        new GameObject("UpgradeMenu").AddComponent<UpgradeMenu>();
        new GameObject("HUD").AddComponent<GUI_HUD>();
        new GameObject("Input").AddComponent<GameInput>();

        // The player is built before the level controller, which takes it as the default player.
        player = BuildPlayer(playerAt);
        // The scene's audio (its music left out) and level controller wake as in a scene; the level's
        // Start, which generates rooms, is left out.
        MainAudioController audio = Inactive<MainAudioController>("Audio");
        Set(audio, "config", audio.gameObject.AddComponent<AudioConfig>());
        Set(audio, "menuSoundSource", audio.gameObject.AddComponent<AudioSource>());
        Set(audio, "combatSoundSource", audio.gameObject.AddComponent<AudioSource>());
        // A disabled component still gets Awake when its object activates, but not OnEnable, Start
        // or Update.
        audio.enabled = false;
        audio.gameObject.SetActive(true);
        Level_Controller level = Inactive<Level_Controller>("Level");
        // The level object gets the tag Level_Controller before it activates.
        level.tag = "Level_Controller";
        level.enabled = false;
        level.defaultPlayer = player;
        // Starting parts become the level's possible parts, with as many to give as were passed,
        // zero when none.
        level.possiblePlayerParts = startingParts;
        level.playerPartsToGive = startingParts.Length;
        level.gameObject.SetActive(true);
        // The camera comes last, once the player it follows exists.
        cameraController = BuildCamera(new Vector3(0f, 3f, -6f));
    }

    Player_CharacterController BuildPlayer(Vector3 position)
    {
        // Built inactive with a Rigidbody and capsule, so every field below is set before its
        // Awake runs.
        Player_CharacterController p = Inactive<Player_CharacterController>("Player", typeof(Rigidbody), typeof(CapsuleCollider));
        p.gameObject.layer = LayerMask.NameToLayer("Player");
        p.tag = "Player";
        p.transform.position = position;
        // Rigidbody gravity is switched off on the player.
        p.GetComponent<Rigidbody>().useGravity = false;
        // With the default 2 height and a centre 1 up, the capsule spans y 0 to 2, so the
        // transform sits at the player's feet.
        p.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        p.model = new GameObject("Model").transform;
        p.model_animation = p.model.gameObject.AddComponent<Animation>();
        p.position_head = Child(p.model, "HeadBone");
        p.groundLayerMask = LayerMask.GetMask("CollidableScenery", "Movable_Elements", "PlayerOnlyCollidable");
        // The inverse mask is the bitwise complement of the ground layers.
        p.inverseGroundLayerMask = ~p.groundLayerMask;
        p.enemy_LayerMask = LayerMask.GetMask("Enemies");
        // The default object and the character part are set before activation, while the player is
        // still inactive.
        p.part_default_object = DefaultPart().gameObject;
        p.part_character = Character();
        p.gameObject.SetActive(true);
        return p;
    }

    // The default object: one plain state of each basic kind, the fallbacks of combo matching.
    CollectiblePart DefaultPart()
    {
        // Ten states, each with duration -1, the value the character's walk, fall and death states
        // use as well, and the single clip name "default".
        return Part<CollectiblePart>("Default", CollectiblePart.PartType.DEFAULT, part => new (Type, CharacterState.StateType)[]
        {
            (typeof(Default_Walk_State), CharacterState.StateType.WALK), (typeof(Default_Run_State), CharacterState.StateType.RUN),
            (typeof(Default_Jump_State), CharacterState.StateType.JUMP), (typeof(Default_DoubleJump_State), CharacterState.StateType.DOUBLE_JUMP),
            (typeof(Default_RunningJump_State), CharacterState.StateType.RUNNING_JUMP), (typeof(Default_Fall_State), CharacterState.StateType.FALL),
            (typeof(Default_FallRecovery_State), CharacterState.StateType.FALL_RECOVERY), (typeof(Default_HitStun_State), CharacterState.StateType.HIT_STUN),
            (typeof(Default_KnockDown_State), CharacterState.StateType.KNOCKED_DOWN), (typeof(Default_Death_State), CharacterState.StateType.DEATH),
        }.Select(k => State((CharacterState)part.gameObject.AddComponent(k.Item1), k.Item2, -1f, "default")).ToArray());
    }

    // The starting character (12 health) with its moving states; stun and knock-down need recovery.
    Telly_Controller Character()
    {
        return Part<Telly_Controller>("Telly", CollectiblePart.PartType.DEFAULT, telly =>
        {
            // The character's movement values are plain upgrade values.
            telly.speedMod = new UpgradeFloat(1f);
            telly.jumpLength = new UpgradeFloat(10f);
            telly.evadeLength = telly.evadeSpeed = telly.backflipLength = telly.backflipSpeed = new UpgradeFloat(1f);
            // Unlock upgrades and an equipment storage with no unlocked equipment come from
            // prefabs.
            Set(telly, "unlockUpgrades", Prefab<UnlockUpgrades>("Test/Unlocks", null));
            Set(telly, "allowedEquipmentPrefab", Prefab<GameFlow.Equipment.EquipmentStorage>("Test/Equipment",
                storage => Set(storage, "unlockedEquipment", new CollectiblePart[0])));
            GameObject go = telly.gameObject;
            MeshRenderer head = Widget<MeshRenderer>(telly, "Head");
            MeshRenderer face = Widget<MeshRenderer>(head, "Face");
            // The head and face materials are named Heart_Body and Heart_Face.
            head.sharedMaterial = new Material((Shader)null) { name = "Heart_Body" };
            face.sharedMaterial = new Material((Shader)null) { name = "Heart_Face" };
            // Both renderers start disabled, so the equipment test can tell what the game changed.
            head.enabled = face.enabled = false;
            telly.part_head = head.transform;
            var jump = State(go.AddComponent<Telly_Jump_State>(), CharacterState.StateType.JUMP, 0.5f, "jump");
            var second = State(go.AddComponent<Telly_DoubleJump_State>(), CharacterState.StateType.DOUBLE_JUMP, 0.5f, "flip");
            var fall = State(go.AddComponent<Telly_Fall_State>(), CharacterState.StateType.FALL, -1f, "fall", "fallFast");
            // One linear 0 to 1 curve drives the jump, double jump and fall.
            jump.jumpCurve = second.jumpCurve = fall.fallCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            var stun = State(go.AddComponent<Telly_HitStun_State>(), CharacterState.StateType.HIT_STUN, 0.4f, "hitLeft", "hitRight");
            var knockDown = State(go.AddComponent<Telly_KnockDown_State>(), CharacterState.StateType.KNOCKED_DOWN, 1f, "thrown", "down", "floored");
            knockDown.hitGroundParticles = Widget<ParticleSystem>(telly, "Dust").transform;
            // This must come after the State calls, since State resets needsRecover to false.
            stun.needsRecover = knockDown.needsRecover = true;
            return new CharacterState[]
            {
                State(go.AddComponent<Telly_Walk_State>(), CharacterState.StateType.WALK, -1f, "walk", "idle", "run"),
                State(go.AddComponent<Telly_FallRecovery_State>(), CharacterState.StateType.FALL_RECOVERY, 0.3f, "landing"),
                State(go.AddComponent<Telly_Death_State>(), CharacterState.StateType.DEATH, -1f, "death"),
                jump, second, fall, stun, knockDown,
            };
        });
    }

    // A katana whose ground slash hits a box one unit ahead of the player at half its length.
    Katana_Controller Katana(CombatSystem.Hit_Strength strength)
    {
        // A soft-slash state of 0.4 s whose single blow of 2 damage has the given strength.
        return Part<Katana_Controller>("Katana", CollectiblePart.PartType.WEAPON, katana =>
        {
            katana.damageBoost = new UpgradeInt(1);
            katana.speedFactor = new UpgradeFloat(1f);
            katana.canDoSpecialAttack = new UpgradeBool(false);
            var slash = State(katana.gameObject.AddComponent<Katana_Ground_SoftSlash_State>(), CharacterState.StateType.SOFT_ATTACK_GROUND_START, 0.4f, "slash");
            slash.trail = Widget<WeaponTrail>(katana, "Trail").gameObject;
            Player_Attack attack = Widget<Player_Attack>(katana, "Blow");
            attack.attack_Strength = strength;
            attack.attack_Damage = 2;
            attack.collisionPositions = new[] { new Vector3(0f, 1f, 1f) };
            attack.collisionSizes = new[] { new Vector3(1.5f, 2f, 1.5f) };
            // The blow activates halfway through the slash.
            attack.activationPoints = new[] { 0.5f };
            slash.attacks = new[] { attack };
            return new CharacterState[] { slash };
        });
    }

    // Body armour adding `resistance` to every resistance while worn, one more with its upgrade.
    PoliceBody PoliceBody(int resistance)
    {
        return Part<PoliceBody>("Armour", CollectiblePart.PartType.BODY, armour =>
        {
            // The upgrade value starts at the given resistance, and the second argument sets the
            // one more its upgrade gives.
            armour.resistances = new UpgradeInt(resistance, 1);
            // A single level-0 upgrade costing 1, set by reflection on the part's UpgradeManager.
            Set(armour.GetComponent<UpgradeManager>(), "upgrades", new[] { new UpgradeInfo { Level = 0, Cost = 1, Name = "Thicker" } });
            return new CharacterState[0];
        });
    }

    // A head that drops a health pickup at every kill.
    UpgradeBehaviours.ScavengerHead Scavenger()
    {
        return Part<UpgradeBehaviours.ScavengerHead>("Scavenger", CollectiblePart.PartType.HEAD, head =>
        {
            // The head has killsToGive 16 and resistancesToTake 0, and its pickup prefab comes
            // from Resources.
            head.killsToGive = new UpgradeInt(16);
            head.resistancesToTake = new UpgradeInt(0);
            head.healthpickup = Prefab<HealthPickup>("Test/Health", null).gameObject;
            return new CharacterState[0];
        });
    }

    // A copy of the part on the floor ahead, past the delay before it can be picked up.
    CollectiblePart Lay(CollectiblePart prefab)
    {
        // Placed four ahead and one up; 80 frames (1.6 s) pass before the part is returned.
        CollectiblePart part = (CollectiblePart)UnityEngine.Object.Instantiate(prefab, new Vector3(0f, 1f, 4f), Quaternion.identity);
        Frames(80);
        return part;
    }

    // An enemy of 10 health standing in its walk state, with a shield in front of it if asked.
    Enemy_CharacterController BuildEnemy(Vector3 position, bool shield)
    {
        Enemy_CharacterController enemy = Inactive<Enemy_CharacterController>("Enemy", typeof(Rigidbody), typeof(CapsuleCollider));
        enemy.gameObject.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = position;
        // Faces -z, toward a player standing at the origin.
        enemy.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
        // Kinematic, so the enemy's Rigidbody is not moved by physics forces.
        enemy.GetComponent<Rigidbody>().isKinematic = true;
        enemy.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        enemy.maxHealth = 10;
        enemy.groundLayerMask = LayerMask.GetMask("CollidableScenery");
        enemy.model_animation = Widget<Animation>(enemy, "Model");
        enemy.model = enemy.model_animation.transform;
        enemy.position_lowerBody = Child(enemy, "Hips");
        // One walk state with one idle clip and empty attack, particle, threshold and step arrays.
        EnemyState walk = Widget<EnemyPart>(enemy, "Body").gameObject.AddComponent<EnemyState>();
        walk.type = EnemyState.StateType.WALK;
        walk.animations = new[] { new AnimationClip { name = "enemyIdle", length = 1f } };
        walk.attacks = new EnemyAttack[0];
        walk.particles = new ParticleSystem[0];
        walk.invulnerabilityThresholds = walk.uninterruptibilityThresholds = new Vector2[0];
        walk.soundStepPositions = new float[0];
        if (shield)
        {
            // The shield goes under the model so it can be found by the name "Shield", and it is
            // placed 0.6 toward the player.
            BoxCollider plate = Widget<BoxCollider>(enemy.model, "Shield");
            plate.transform.position = position + new Vector3(0f, 1f, -0.6f);
            plate.size = new Vector3(1.2f, 2f, 0.2f);
            plate.isTrigger = true;
            // HitBlocker is what makes the trigger plate a shield.
            plate.gameObject.AddComponent<HitBlocker>();
        }
        enemy.gameObject.SetActive(true);
        return enemy;
    }

    CameraController BuildCamera(Vector3 position)
    {
        CameraController controller = Inactive<CameraController>("Camera", typeof(Camera));
        GameObject go = controller.gameObject;
        go.tag = "MainCamera";
        go.transform.position = position;
        // The private camera field points at the Camera added with the controller.
        Set(controller, "gameCamera", go.GetComponent<Camera>());
        // Each public field whose type lives in UnityStandardAssets.ImageEffects gets a component
        // of that type.
        foreach (FieldInfo effect in typeof(CameraController).GetFields().Where(f => f.FieldType.Namespace == "UnityStandardAssets.ImageEffects"))
        {
            effect.SetValue(controller, go.AddComponent(effect.FieldType));
        }
        controller.groundLayer = LayerMask.GetMask("CollidableScenery");
        controller.enemyLayers = LayerMask.GetMask("Enemies");
        Standard_CameraState standard = go.AddComponent<Standard_CameraState>();
        standard.correctionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The one standard state serves every camera state and is current from the start.
        controller.standard_CameraState = controller.running_CameraState = controller.air_cameraState = standard;
        controller.fixed_cameraState = controller.death_cameraState = controller.currentCameraState = standard;
        go.SetActive(true);
        // An FPS counter is created and initialised with the camera.
        new GameObject("FPS").AddComponent<HUDFPSCounter>().InitializeElement();
        return controller;
    }

    // The menu as the level's interface holds it, hidden, with the pickup router pointing at it.
    PickupMenu BuildPickupMenu()
    {
        // The UI camera is created first, since the menu's navigation reads its selected object.
        new GameObject("UI").AddComponent<UICamera>();
        PickupMenu menu = Inactive<PickupMenu>("PickupMenu");
        menu.titleSprite = Widget<UISprite>(menu, "Title");
        menu.partDescription = Widget<UILabel>(menu, "Description");
        menu.partLabelType = Widget<UILabel>(menu, "Type");
        Transform hint = Child(menu, "Hint");
        Set(menu, "buttonDescriptionLabel", Widget<UILabel>(hint, "Text"));
        Set(menu, "buttonDescriptionHearts", Widget<UISprite>(hint, "Hearts"));
        Set(menu, "heartPrefab", Prefab<UISprite>("Test/Heart", null));
        // Slot buttons keep their icons through out; head, body, arms and legs all equip through
        // EquipCentre.
        menu.leftButton = Button(menu, "Left", out menu.leftIcon, menu.EquipLeft);
        menu.centreButton = Button(menu, "Centre", out menu.centreIcon, menu.EquipCentre);
        menu.rightButton = Button(menu, "Right", out menu.rightIcon, menu.EquipRight);
        menu.headButton = Button(menu, "Head", out menu.headIcon, menu.EquipCentre);
        menu.bodyButton = Button(menu, "Body", out menu.bodyIcon, menu.EquipCentre);
        menu.armsButton = Button(menu, "Arms", out menu.armsIcon, menu.EquipCentre);
        menu.legsButton = Button(menu, "Legs", out menu.legsIcon, menu.EquipCentre);
        // Drop and Scrap reuse one discarded icon variable.
        menu.dropButton = Button(menu, "Drop", out UISprite unused, menu.Drop);
        menu.scuttleButton = Button(menu, "Scrap", out unused, menu.Scrap);
        menu.dropLabel = Widget<UILabel>(menu.dropButton, "Label");
        menu.scuttleLabel = Widget<UILabel>(menu.scuttleButton, "Label");
        menu.noLeftWeapon = menu.noCentreWeapon = menu.noRightWeapon = Texture("noWeapon");
        menu.noHead = menu.noBody = menu.noArms = menu.noLegs = Texture("noPart");
        // The router's pickupMenu field is pointed at the menu built here.
        new GameObject("PickupCall").AddComponent<PickupCall>().pickupMenu = menu;
        return menu;
    }

    // A key-navigable button whose click runs the action and then closes the menu.
    static UIButtonKeys Button(PickupMenu menu, string name, out UISprite icon, EventDelegate.Callback action)
    {
        // The button keys, its icon child and the click handler all share one child object named
        // after the button.
        UIButtonKeys keys = Widget<UIButtonKeys>(menu, name);
        icon = Widget<UISprite>(keys, "Icon");
        UIButton button = keys.gameObject.AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate(action));
        // Hide is added after the action, so the action runs first and the menu closes after it.
        button.onClick.Add(new EventDelegate(menu.Hide));
        return keys;
    }

    UpgradeButton BuildUpgradeButton(UpgradeInfo upgrade)
    {
        // Widgets are added while the button is inactive.
        UpgradeButton button = Inactive<UpgradeButton>("UpgradeButton");
        button.iconToggle = Widget<UIToggle>(button, "Toggle");
        button.iconOn = Widget<UISprite>(button, "On");
        button.iconOff = Widget<UISprite>(button, "Off");
        button.nameLabel = Widget<UILabel>(button, "Name");
        button.descriptionLabel = Widget<UILabel>(button, "Description");
        button.costGrid = Widget<UIFilledGrid>(button, "Cost");
        button.bucketPrefab = Prefab<UISprite>("Test/Bucket", null).gameObject;
        button.gameObject.SetActive(true);
        // Upgrade is assigned only after the button has been activated.
        button.Upgrade = upgrade;
        return button;
    }

    // Prefabs are objects outside the scene (Resources gives them); Instantiate brings copies to life.
    static T Prefab<T>(string path, Action<T> setUp) where T : Component
    {
        // Resources.Load gives the asset itself, not a copy, so setUp changes the prefab that
        // later Instantiate calls copy; a null setUp leaves it as loaded.
        T prefab = Resources.Load<T>(path);
        setUp?.Invoke(prefab);
        return prefab;
    }

    T Part<T>(string name, CollectiblePart.PartType type, Func<T, CharacterState[]> states) where T : CollectiblePart
    {
        // The counter makes each part's path unique within a test, and setUp fills type, manager,
        // textures and states.
        return Prefab<T>("Test/" + name + (++prefabs), part =>
        {
            part.partType = type;
            part.gameObject.AddComponent<UpgradeManager>();
            part.indicatorTexture = Texture(name + "Icon");
            part.upperPickupMessage = Texture(name + "Title");
            part.descriptor = name;
            part.offTextures = part.onTextures = new Texture[0];
            part.onOffMaterials = new Material[0];
            // The states callback runs after the UpgradeManager is added, so PoliceBody can find
            // it.
            part.StateList = states(part);
        });
    }

    static S State<S>(S state, CharacterState.StateType type, float duration, params string[] clips) where S : CharacterState
    {
        state.stateType = type;
        // Every state starts needing no recovery; callers that want recovery set it afterwards.
        state.needsRecover = false;
        state.duration = new UpgradeFloat(duration);
        // Each clip name becomes an AnimationClip one second long.
        state.animations = clips.Select(c => new AnimationClip { name = c, length = 1f }).ToArray();
        return state;
    }

    static Texture2D Texture(string name)
    {
        // A named empty texture that lets icons and titles be told apart.
        return new Texture2D { name = name };
    }

    static T Widget<T>(Component parent, string name) where T : Component
    {
        return Child(parent, name).gameObject.AddComponent<T>();
    }

    static Transform Child(Component parent, string name)
    {
        // The child is created at the origin, and setting its parent keeps its world position, so
        // it stays there.
        Transform child = new GameObject(name).transform;
        child.parent = parent.transform;
        return child;
    }

    // Fields a scene sets are filled in before the object comes alive.
    static T Inactive<T>(string name, params Type[] others) where T : Component
    {
        GameObject go = new GameObject(name);
        // Deactivated before any component is added, so none wakes until the caller activates the
        // object; the extra types go on before T.
        go.SetActive(false);
        foreach (Type t in others)
        {
            go.AddComponent(t);
        }
        return go.AddComponent<T>();
    }

    // ---- frames, keys, log and reflection

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each step is 0.02 s, so 50 frames make one second of game time.
            EngineLoop.Step(0.02f);
        }
    }

    static void Press(KeyCode key)
    {
        // The key is down for exactly one frame and released without stepping.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
    }

    void WalkUntil(Func<bool> done)
    {
        // Checks before each frame and gives up after 200 frames (4 s), then asserts with the
        // position and logged errors.
        Input.SetKey(KeyCode.W, true);
        for (int i = 0; i < 200 && !done(); i++)
        {
            Frames(1);
        }
        Input.SetKey(KeyCode.W, false);
        Assert.True(done(), "walked to " + player.transform.position + Errors());
    }

    // The highest the player gets over the frames, which must pass through the given state.
    float Highest(int frames, CharacterState.StateType through)
    {
        // Starting at float.MinValue means the first frame's height always becomes the top.
        float top = float.MinValue;
        bool seen = false;
        for (int i = 0; i < frames; i++)
        {
            Frames(1);
            top = Math.Max(top, player.transform.position.y);
            seen |= player.currentState.stateType == through;
        }
        Assert.True(seen, "never in " + through + Errors());
        return top;
    }

    // What the game logged as exceptions and errors, for failure messages.
    string Errors()
    {
        // Keeps lines beginning with "Exception:" or "Error:", drops repeats and stops at five.
        string[] lines = log.ToString().Split('\n').Where(l => l.StartsWith("Exception:") || l.StartsWith("Error:")).Distinct().Take(5).ToArray();
        // An empty result means nothing was logged; otherwise a leading newline starts the lines
        // on their own line when appended to a message.
        return lines.Length == 0 ? "" : Environment.NewLine + string.Join(Environment.NewLine, lines);
    }

    void NoErrors()
    {
        // Errors runs twice, once for the check and once for the message shown on failure.
        Assert.True(Errors() == "", Errors());
    }
}
