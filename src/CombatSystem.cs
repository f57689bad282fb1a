/*
 * Resolves hits against the player and enemies: a public entry point picks the reaction from the
 * hit strength, an Execute method applies the type's resistance, plays particles and sounds and
 * subtracts health, and the caller then handles death and, for the player, a short invulnerability
 * modifier. DoExplosion gathers the colliders in a sphere and sends each player and enemy through
 * those same paths, resolving enemy parts through GetEnemyController. The shared state is the
 * lazily created CombatConfig, which supplies the particle pools, colours and damage ratios, plus
 * the two hit-pause lengths. Enemy hits also register the enemy with Combat_Director as
 * aggressive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Audio;
using Pool;
using GameFlow.Unlocks;

public static class CombatSystem {

    /// <summary>
    /// Backing field for the config, null until first access and set back to null when the instance
    /// is destroyed.
    /// </summary>
    private static Combat.CombatConfig combatConfig;
    private static Combat.CombatConfig CombatConfig {
        get {
            // Unity's overloaded bool test is false both for null and for a destroyed object, so a
            // new instance is loaded from Resources and instantiated in either case. The
            // whenDestroyed handler clears the field so that the next access rebuilds it.
            if (!combatConfig)
            {
                UnityEngine.Object CombatConfigPrefab = Resources.Load("UtilityElements/Combat/CombatConfig");
                GameObject combatConfigInstance = (GameObject)UnityEngine.Object.Instantiate(CombatConfigPrefab);
                combatConfig = combatConfigInstance.GetComponent<Combat.CombatConfig>();
                combatConfig.whenDestroyed += () => { combatConfig = null; };
            }
            return combatConfig;
        }
    }

    [Flags]
    public enum Damage_Type {
        PHYSICAL = 0,
        PLASMA = 1,
        ELECTRICITY = 2,
        DIRECT = 3
    }

    /// <summary>
    /// Strengths are compared with &lt; and &gt;= against resistances below, so their numeric order
    /// is their order of hardness; UNBLOCKABLE is the highest and has its own branch.
    /// </summary>
    [Flags]
    public enum Hit_Strength {
        SCRATCH = 0,
        SOFT = 1,
        MEDIUM = 2,
        HARD = 3,
        UNBLOCKABLE = 4
    }

    /// <summary>
    /// Hit-pause lengths handed to Level_Controller.HitPause: the full one for strong hits and long
    /// pauses, the light one otherwise.
    /// </summary>
    public static float hit_Pause = 0.2f;
    public static float hit_Pause_Light = 0.1f;

    /// <summary>
    /// Maps a damage type to its config colour; DIRECT, and any value not listed, gets
    /// DefaultColour.
    /// </summary>
    public static Color GetColor(Damage_Type type)
    {
        switch (type)
        {
            case Damage_Type.PHYSICAL:
                return CombatConfig.PhysicalColour;

            case Damage_Type.PLASMA:
                return CombatConfig.PlasmaColour;

            case Damage_Type.ELECTRICITY:
                return CombatConfig.ElectricColour;

            default:
                return CombatConfig.DefaultColour;
        }
    }


    //// --- Damage functions --- ////



    public static void DoEnemyExplosion(Vector3 explosionposition, float explosionSize, int damage, Hit_Strength attack_Strength, Damage_Type attack_Type, LayerMask explosionLayers, float shake = 0.5f, bool affectPlayer = true)
    {
        // The enemies returned are the ones the blast damaged while alive, so each one it left
        // dead adds one increment to the ENEMIES_FRIENDLY_KILLED unlock.
        foreach (Enemy_CharacterController enemy in DoExplosion(explosionposition, explosionSize, damage, attack_Strength, attack_Type, explosionLayers, shake, affectPlayer))
        {
            if (!enemy.IsAlive)
            {
                Unlock_System.IncrementUnlock("ENEMIES_FRIENDLY_KILLED", true);
            }
        }
    }

    /// <summary>
    /// Damages what the sphere overlaps, shakes the camera, plays one explosion sound at the centre
    /// and returns, in hit order, the enemies whose damage call succeeded. Enemy hits use the
    /// no-pause path, so the blast adds no hit pause per enemy; a player hit still pauses through
    /// DoPlayerDamage.
    /// </summary>
    public static Enemy_CharacterController[] DoExplosion(Vector3 explosionposition, float explosionSize, int damage, Hit_Strength attack_Strength, Damage_Type attack_Type, LayerMask explosionLayers, float shake = 0.5f, bool affectPlayer = true)
    {


        List<Enemy_CharacterController> enemyList = new List<Enemy_CharacterController>();

        explosionLayers = CameraController._instance.playerAndEnemyLayers;
        Collider[] overlapped;

        overlapped = Physics.OverlapSphere(explosionposition, explosionSize, explosionLayers);

        Level_Controller.ShakeCam(shake, explosionposition);
        // A collider can be both the player and an enemy part, so both checks run per collider. An
        // enemy with several colliders in range is damaged once, by the first that lands.
        foreach (Collider coll in overlapped) {

            if (affectPlayer) {

                Player_CharacterController collController = coll.GetComponent<Player_CharacterController>();
                if (collController)
                {

                    // The position passed is the midpoint of the explosion and the player. It only
                    // drives the feedback direction and the knockback direction.
                    DoPlayerDamage(collController, damage, attack_Strength, attack_Type, (explosionposition + coll.transform.position) / 2, true);

                }

            }


            // The lookup also calls BoxHit on a matched collision box, so the box is notified even
            // when its enemy is already dead or was hit through another collider.
            Enemy_CharacterController enemyController = GetEnemyController(coll);

            if (enemyController)
            {

                if (enemyController.IsAlive && !enemyList.Contains(enemyController))
                {


                    // direction points from the blast centre to the hit collider and position is
                    // the centre itself, so the enemy's hit effects play at the centre, oriented
                    // by the negated direction from the enemy back toward the blast. A collider
                    // exactly at the centre gives a zero direction, which ExecuteEnemyDamage
                    // replaces with the enemy's forward.
                    if (DoEnemyDamageWithoutPause(enemyController, damage, attack_Strength, attack_Type, coll.transform.position - explosionposition, explosionposition)) {
                        enemyList.Add(enemyController);
                    }

                }

            }

        }

        Audio.SoundType explosion;

        explosion = Audio.SoundType.NormalExplosion;



        // Only electricity swaps the sound; every other type, DIRECT included, uses the normal
        // explosion.
        if (attack_Type == Damage_Type.ELECTRICITY)
        {

            explosion = Audio.SoundType.ElectricExplosion;

        }

        MainAudioController.PlaySound(explosion, explosionposition);

        return enemyList.ToArray();

    }

    /// <summary>
    /// Knocks the player down whatever their resistances, with physical-type hit particles, a sound
    /// and a full hit pause, and changes no health; it returns true on every path.
    /// </summary>
    public static bool DoPlayerKnockDown(Player_CharacterController player, Vector3 position)
    {


        if (player) {

            player.currentState.HitByAttack();

        }



        CombatConfig.PhysicalHitParticles.Play(player.transform.position + player.transform.up);

        // dir points from position to the player, so subtracting half of it places the effects
        // half a unit from the point one unit above the player's pivot, toward the source of the
        // hit.
        Vector3 dir = player.transform.position - position;
        dir.Normalize();
        MainAudioController.PlaySound(Audio.SoundType.Hit, player.transform.position + player.transform.up - dir * 0.5f);
        CombatConfig.FeedbackMediumParticles.Play(player.transform.position + player.transform.up - dir * 0.5f, CombatConfig.PhysicalColour);
        CombatConfig.PlayerHitParticles.Play(player.transform.position + player.transform.up - dir * 0.5f);
        CombatConfig.GenericHitParticles.Play(player.transform.position + player.transform.up - dir * 0.5f, player.transform);

        Level_Controller._instance.HitPause(hit_Pause);

        player.SetKnockDown();

        return true;

    }

    /// <summary>
    /// Written into the invulnerability modifier's modifierLength after each landed hit that does
    /// not kill.
    /// </summary>
    public static float invulnerabilityLength = 3.0f;

    /// <summary>
    /// Entry point for hurting the player. It returns false and does nothing while
    /// Game_Controller.isInControl is false. Otherwise the player's HitByAttack may replace the
    /// strength, the strength chooses between damage only, damage with stun or knockdown, and
    /// forced knockdown, and a landed hit then leads either to death or to a renewed
    /// invulnerability modifier. strong chooses the full or the light hit pause.
    /// </summary>
    public static bool DoPlayerDamage(Player_CharacterController player, int ammount, Hit_Strength strength, Damage_Type type, Vector3 position, bool strong = true) {
        bool hitResult = false;

        if (Game_Controller.isInControl)
        {

            if (player)
            {

                player.currentState.HitByAttack();

                // The returned strength replaces the incoming one for every check below.
                strength = player.HitByAttack(strength);

            }

            // Damage with no reaction: a SCRATCH hit, any hit short of UNBLOCKABLE on a
            // non-interruptible player, or a hit below hitStunResistance. Example with
            // hitStunResistance MEDIUM and knockedDownResistance HARD on an interruptible player:
            // SOFT lands here, MEDIUM stuns, HARD knocks down and UNBLOCKABLE takes the last
            // branch.
            if (strength == 0 || (!player.interruptible && strength < Hit_Strength.UNBLOCKABLE) || strength < player.hitStunResistance)
            {
                hitResult = ExecutePlayerDamage(player, ammount, type, position, strong);
            }
            else if (strength < Hit_Strength.UNBLOCKABLE)
            {

                hitResult = ExecutePlayerDamage(player, ammount, type, position, strong);

                if (hitResult)
                {

                    // Offset from the player to the source with its part along the player's up
                    // axis removed, so moveDir stays in the plane perpendicular to the player's
                    // up.
                    Vector3 hitDir = position - player.transform.position - Vector3.Project(position - player.transform.position, player.transform.up);

                    // This branch is reached only with a strength of at least hitStunResistance,
                    // so any blow below knockedDownResistance stuns.
                    if (strength >= player.knockedDownResistance)
                    {
                        player.SetKnockDown();
                    }
                    else if (strength >= player.hitStunResistance)
                    {
                        player.SetHitStun();
                    }
                    // Below 0.025 units the source lies nearly straight above or below, and the
                    // player's facing is used instead.
                    if (hitDir.magnitude > 0.025)
                    {
                        player.currentState.moveDir = hitDir;
                        player.currentState.moveDir.Normalize();
                    }
                    else
                    {
                        player.currentState.moveDir = player.transform.forward;
                        player.currentState.moveDir.Normalize();
                    }

                }


            }
            else if (strength == Hit_Strength.UNBLOCKABLE)
            {

                hitResult = ExecutePlayerDamage(player, ammount, type, position, strong);

                player.SetKnockDown();

                // As for a lesser blow, the knockback follows the flattened source direction, or
                // the player's facing when the source is directly above or below.
                Vector3 hitDir = position - player.transform.position - Vector3.Project(position - player.transform.position, player.transform.up);
                if (hitDir.magnitude < 0.025)
                {
                    player.currentState.moveDir = player.transform.forward;
                    player.currentState.moveDir.Normalize();
                }
                else
                {
                    player.currentState.moveDir = hitDir;
                    player.currentState.moveDir.Normalize();
                }

            }
            // Death and invulnerability follow only a landed hit; IsDead is read after health was
            // subtracted, and death clamps health to zero.
            if (hitResult)
            {
                if (player.IsDead) {

                    player.CurrentHealth = 0;
                    player.SetDeath();
                    MainAudioController.PlaySound(SoundType.Kill, player.transform.position + player.transform.up);

                }

                else {

                    // The modifier component is created once and reused. Each landed hit that does
                    // not kill re-adds it through AddModifier and restarts it by zeroing
                    // timeEllapsed and setting the length, so every such hit starts the full
                    // invulnerability window again.
                    if (!player.gameObject.GetComponent<ExternalInvulneravility_Modifier>())
                    {

                        player.gameObject.AddComponent<ExternalInvulneravility_Modifier>();

                    }

                    player.AddModifier(player.gameObject.GetComponent<ExternalInvulneravility_Modifier>());

                    player.gameObject.GetComponent<ExternalInvulneravility_Modifier>().timeEllapsed = 0.0f;
                    player.gameObject.GetComponent<ExternalInvulneravility_Modifier>().modifierLength = invulnerabilityLength;

                }


            }
        }
        return hitResult;

    }
    /// <summary>
    /// Applies one typed hit to the player: the type's resistance, hit particles, size and
    /// resistance feedback, sounds, the hit pause, then the health loss. It returns false only when
    /// the player is invulnerable.
    /// </summary>
    public static bool ExecutePlayerDamage(Player_CharacterController player, int ammount, Damage_Type type, Vector3 position, bool strong)
    {
        // DIRECT damage bypasses invulnerability and resistance, subtracts the full amount and
        // plays no effects or pause.
        if (type == Damage_Type.DIRECT) {
            player.CurrentHealth -= ammount;
            return true;
        }
        if (player.invulnerable) {
            return false;
        }

        int resistance = 1;

        Vector3 dir = player.transform.position - position;
        dir.Normalize();

        ParticlePool particle = null;

        switch (type) {
            case Damage_Type.PHYSICAL:
                resistance = player.physicalHitResistance;
                particle = CombatConfig.PhysicalHitParticles;
                break;
            case Damage_Type.PLASMA:
                resistance = player.plasmaHitResistance;
                particle = CombatConfig.PlasmaHitParticles;
                break;
            case Damage_Type.ELECTRICITY:
                resistance = player.electricalHitResistance;
                particle = CombatConfig.ElectricHitParticles;
                break;
        }

        if (particle != null) {
            particle.Play(player.transform.position + player.transform.up);
        }
        Audio.SoundType? sound;
        sound = null;

        // Resistance is subtracted and at least 1 damage lands: 10 against resistance 3 gives 7, 2
        // against 5 gives 1, and 10 against -2, a weakness, gives 12.
        int finalAmount = Mathf.Max(ammount - resistance, 1);

        if (finalAmount == 0) {
            particle = CombatConfig.FeedbackNullParticles;
        }
        else {
            // The feedback size follows the share of max health dealt. With MaxHealth 100 and 7
            // damage the share is 0.07; if ScratchDamageRatio were 0.1 that would be a scratch,
            // while a share at or above SmashDamageRatio is a smash.
            float consistency = (float)finalAmount / (float)player.MaxHealth;
            particle = CombatConfig.FeedbackBlockParticles;

            if (consistency < CombatConfig.ScratchDamageRatio)
            {
                particle = CombatConfig.FeedbackScratchParticles;
                sound = Audio.SoundType.Scratch;
            }
            else if (consistency < CombatConfig.SmashDamageRatio)
            {
                particle = CombatConfig.FeedbackMediumParticles;
                sound = Audio.SoundType.Hit;
            }
            else
            {
                particle = CombatConfig.FeedbackSmashParticles;
                sound = Audio.SoundType.Smash;
            }
        }

        particle.Play(player.transform.position + player.transform.up - dir * 0.5f, GetColor(type));
        if (sound != null) {
            MainAudioController.PlaySound((SoundType)sound, player.transform.position + player.transform.up - dir * 0.5f);
        }

        particle = null;
        // A second burst marks weakness (negative resistance) or resistance (positive); none plays
        // at zero.
        if (resistance < 0) {
            particle = CombatConfig.FeedbackWeakParticles;
        }
        else if (resistance > 0) {
            particle = CombatConfig.FeedbackResistParticles;
        }

        if (particle != null) {
            Color color = GetColor(type);
            // Same colour as the size feedback, but forced fully opaque.
            color = new Color(color.r, color.g, color.b, 1.0f);
            particle.Play(player.transform.position + player.transform.up - dir * 0.5f, color);
        }

        sound = null;

        // Type and resistance sign pick one of nine sounds; DIRECT has already returned, so every
        // declared type sets a sound before the cast below.
        switch (type) {
            case Damage_Type.PHYSICAL:
                if (resistance < 0) {
                    sound = Audio.SoundType.PhysicalWeak;
                }
                else if (resistance == 0) {
                    sound = Audio.SoundType.Physical;
                }
                else {
                    sound = Audio.SoundType.PhysicalResist;
                }
                break;
            case Damage_Type.ELECTRICITY:
                if (resistance < 0)
                {
                    sound = Audio.SoundType.ElectricWeak;
                }
                else if (resistance == 0)
                {
                    sound = Audio.SoundType.Electric;
                }
                else
                {
                    sound = Audio.SoundType.ElectricResist;
                }
                break;
            case Damage_Type.PLASMA:
                if (resistance < 0)
                {
                    sound = Audio.SoundType.PlasmaWeak;
                }
                else if (resistance == 0)
                {
                    sound = Audio.SoundType.Plasma;
                }
                else
                {
                    sound = Audio.SoundType.PlasmaResist;
                }
                break;
        }

        MainAudioController.PlaySound((SoundType)sound, player.transform.position + player.transform.up - dir * 0.5f);
        CombatConfig.PlayerHitParticles.Play(player.transform.position + player.transform.up - dir * 0.5f);

        // Neutral or resisted hits get the generic burst and weak hits get the type's weakness
        // burst, parented to the player's transform.
        particle = null;
        if (resistance >= 0) {
            particle = CombatConfig.GenericHitParticles;
        }
        else {
            switch (type) {
                case Damage_Type.PHYSICAL:
                    particle = CombatConfig.PhysicalWeakParticles;
                    break;
                case Damage_Type.ELECTRICITY:
                    particle = CombatConfig.ElectricWeakParticles;
                    break;
                case Damage_Type.PLASMA:
                    particle = CombatConfig.PlasmaWeakParticles;
                    break;
            }
        }
        particle.Play(player.transform.position + player.transform.up - dir * 0.5f, player.transform);

        if (strong) {
            Level_Controller._instance.HitPause(hit_Pause);
        }
        else {
            Level_Controller._instance.HitPause(hit_Pause_Light);
        }

        // Health drops by the same amount as finalAmount, after all effects have played.
        player.CurrentHealth -= Mathf.Max(ammount - resistance, 1);

        return true;
    }

    /// <summary>
    /// Enemy hit followed by a hit pause, but only if the damage landed; longPause picks hit_Pause
    /// over hit_Pause_Light.
    /// </summary>
    public static bool DoEnemyDamageWithPause(Enemy_CharacterController enemy, int ammount, Hit_Strength strength, Damage_Type type, Vector3 direction, Vector3 position, bool longPause = true) {
        if (DoEnemyDamage(enemy, ammount, strength, type, direction, position)) {

            float pauseLength = hit_Pause;

            if (!longPause) {
                pauseLength = hit_Pause_Light;
            }

            Level_Controller._instance.HitPause(pauseLength);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The same enemy hit with no pause; DoExplosion uses it for each enemy in the blast.
    /// </summary>
    public static bool DoEnemyDamageWithoutPause(Enemy_CharacterController enemy, int ammount, Hit_Strength strength, Damage_Type type, Vector3 direction, Vector3 position) {

        return DoEnemyDamage(enemy, ammount, strength, type, direction, position);

    }

    /// <summary>
    /// Enemy counterpart of DoPlayerDamage. An enemy without a current state returns false
    /// untouched. Any other enemy is marked aggressive in Combat_Director even when the hit does
    /// nothing, takes damage and a reaction chosen by strength, dies when health reaches zero, and
    /// receives currentState.HitByAttack at the end, dead ones included.
    /// </summary>
    private static bool DoEnemyDamage(Enemy_CharacterController enemy, int ammount, Hit_Strength strength, Damage_Type type, Vector3 direction, Vector3 position) {
        if (enemy.currentState != null)
        {
            Combat_Director.SetAggressive(enemy);

            bool hitResult = false;
            // An already dead enemy takes no damage and returns false, but still gets the
            // aggressive mark and HitByAttack.
            if (enemy.currentHealth <= 0) {
                hitResult = false;
            }
            else if (enemy.interruptible == false && strength < Hit_Strength.UNBLOCKABLE || strength < enemy.hitStunResistance) {

                // Reached when a non-interruptible enemy takes a hit below UNBLOCKABLE, or when
                // strength is below hitStunResistance. && binds tighter than ||, so the second
                // test applies to interruptible and non-interruptible enemies alike. Unlike the
                // player path, SCRATCH has no case of its own.
                hitResult = ExecuteEnemyDamage(enemy, ammount, type, direction, position);

            }
            else if (strength < Hit_Strength.UNBLOCKABLE) {

                hitResult = ExecuteEnemyDamage(enemy, ammount, type, direction, position);
                if (hitResult) {

                    if (strength >= enemy.knockedDownResistance){

                        enemy.SetKnockDown();

                    }

                    else if (strength >= enemy.hitStunResistance) {

                        enemy.SetHitStun();

                    }

                    // moveDir becomes the negated direction argument only when the flattened
                    // offset to the source exceeds 0.025; otherwise the previous moveDir is kept
                    // and only normalized.
                    Vector3 hitDir = position - enemy.transform.position - Vector3.Project(position - enemy.transform.position, enemy.transform.up);
                    if (hitDir.magnitude > 0.025) {
                        enemy.currentState.moveDir = -direction;
                    }
                    enemy.currentState.moveDir.Normalize();
                }
            }
            else if (strength == Hit_Strength.UNBLOCKABLE) {

                hitResult = ExecuteEnemyDamage(enemy, ammount, type, direction, position);

                enemy.SetKnockDown();

                // Unblockable hits use the flattened offset toward position itself, again keeping
                // the previous moveDir when that offset is within 0.025.
                if ((position - enemy.transform.position - Vector3.Project(position - enemy.transform.position, enemy.transform.up)).magnitude > 0.025)
                {
                    enemy.currentState.moveDir = position - enemy.transform.position - Vector3.Project(position - enemy.transform.position, enemy.transform.up);
                }
                enemy.currentState.moveDir.Normalize();

            }
            // Health is read after ExecuteEnemyDamage applied the hit; death clamps it to zero and
            // plays the kill sound at the enemy's upper point.
            if (hitResult && enemy.currentHealth <= 0) {
                enemy.currentHealth = 0;
                enemy.SetDeath();
                MainAudioController.PlaySound(SoundType.Kill, enemy.transform.position + enemy.transform.up);
            }

            enemy.currentState.HitByAttack();

            return hitResult;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Applies one typed hit to an enemy, like ExecutePlayerDamage but with the effects at
    /// position, oriented along the negated direction, and with the hit reported to the player
    /// controller. Health changes through ReceiveDamage with the resisted amount, and every call
    /// here passes MEDIUM as the strength. It returns false only when the enemy is invulnerable.
    /// </summary>
    public static bool ExecuteEnemyDamage(Enemy_CharacterController enemy, int amount, Damage_Type type, Vector3 direction, Vector3 position) {

        Vector3 dir = -direction;
        dir.Normalize();

        // Normalizing a zero vector gives zero in Unity, which cannot orient the LookRotation
        // calls below, so the enemy's forward stands in.
        if (dir == Vector3.zero) {
            dir = enemy.transform.forward;
        }

        // DIRECT damage skips invulnerability, resistance, effects and the EnemyHurt report, and
        // passes the full amount to ReceiveDamage.
        if (type == Damage_Type.DIRECT) {
            enemy.ReceiveDamage(amount, type, Hit_Strength.MEDIUM);
            return true;
        }
        if (enemy.invulnerable) {
            return false;
        }

        int resistance = 0;
        ParticlePool particle = null;

        switch (type) {
            case Damage_Type.PHYSICAL:
                resistance = enemy.physicalHitResistance;
                particle = CombatConfig.PhysicalHitParticles;
                break;
            case Damage_Type.PLASMA:
                resistance = enemy.plasmaHitResistance;
                particle = CombatConfig.PlasmaHitParticles;
                break;
            case Damage_Type.ELECTRICITY:
                resistance = enemy.electricalHitResistance;
                particle = CombatConfig.ElectricHitParticles;
                break;
        }

        if (particle != null) {
            particle.Play(position, Quaternion.LookRotation(dir, enemy.transform.up));
        }
        Audio.SoundType? sound;
        sound = null;

        int finalAmount = Mathf.Max(amount - resistance, 1);

        if (finalAmount == 0) {
            particle = CombatConfig.FeedbackNullParticles;
        }
        else {
            // Same size classes as for the player, measured against the enemy's maxHealth.
            float consistency = (float)finalAmount / (float)enemy.maxHealth;
            particle = null;

            if (consistency < CombatConfig.ScratchDamageRatio)
            {
                particle = CombatConfig.FeedbackScratchParticles;
                sound = Audio.SoundType.Scratch;
            }
            else if (consistency < CombatConfig.SmashDamageRatio)
            {
                particle = CombatConfig.FeedbackMediumParticles;
                sound = Audio.SoundType.Hit;
            }
            else
            {
                particle = CombatConfig.FeedbackSmashParticles;
                sound = Audio.SoundType.Smash;
            }
        }

        particle.Play(position, GetColor(type));
        if (sound != null) {
            MainAudioController.PlaySound((SoundType)sound, position);
        }

        particle = null;
        if (resistance < 0) {
            particle = CombatConfig.FeedbackWeakParticles;
        }
        else if (resistance > 0) {
            particle = CombatConfig.FeedbackResistParticles;
        }

        if (particle != null) {
            Color color = GetColor(type);
            color = new Color(color.r, color.g, color.b, 1.0f);
            particle.Play(position, color);
        }

        sound = null;

        switch (type) {
            case Damage_Type.PHYSICAL:
                if (resistance < 0)
                {
                    sound = Audio.SoundType.PhysicalWeak;
                }
                else if (resistance == 0)
                {
                    sound = Audio.SoundType.Physical;
                }
                else
                {
                    sound = Audio.SoundType.PhysicalResist;
                }
                break;
            case Damage_Type.ELECTRICITY:
                if (resistance < 0)
                {
                    sound = Audio.SoundType.ElectricWeak;
                }
                else if (resistance == 0)
                {
                    sound = Audio.SoundType.Electric;
                }
                else
                {
                    sound = Audio.SoundType.ElectricResist;
                }
                break;
            case Damage_Type.PLASMA:
                if (resistance < 0)
                {
                    sound = Audio.SoundType.PlasmaWeak;
                }
                else if (resistance == 0)
                {
                    sound = Audio.SoundType.Plasma;
                }
                else
                {
                    sound = Audio.SoundType.PlasmaResist;
                }
                break;
        }

        MainAudioController.PlaySound((SoundType)sound, position);
        CombatConfig.PlayerHitParticles.Play(position, Quaternion.LookRotation(dir, enemy.transform.up));

        particle = null;
        if (resistance >= 0) {
            particle = CombatConfig.GenericHitParticles;
        }
        else {
            switch (type) {
                case Damage_Type.PHYSICAL:
                    particle = CombatConfig.PhysicalWeakParticles;
                    break;
                case Damage_Type.ELECTRICITY:
                    particle = CombatConfig.ElectricWeakParticles;
                    break;
                case Damage_Type.PLASMA:
                    particle = CombatConfig.PlasmaWeakParticles;
                    break;
            }
        }
        // This last burst plays at the lower-body anchor and is parented to the enemy.
        particle.Play(enemy.position_lowerBody.position, Quaternion.LookRotation(dir, enemy.transform.up), enemy.transform);

        bool wasKill = false;
        // Checked before ReceiveDamage, on the health that the blow takes.
        if (enemy.currentHealth <= finalAmount && enemy.currentHealth > 0) {
            wasKill = true;
        }

        enemy.ReceiveDamage(finalAmount, type, Hit_Strength.MEDIUM);

        // The player controller is told the enemy, the damage dealt and whether this blow took the
        // last of its health.
        Level_Controller.player.EnemyHurt(enemy, finalAmount, wasKill);

        return true;
    }

    /// <summary>
    /// Resolves a collider to its enemy: first the collider's own Enemy_CharacterController, else
    /// an Enemy_CollisionBox whose part leads through EnemyPart to the enemy. Returns null for a
    /// null collider, for a box without a part and for anything else.
    /// </summary>
    public static Enemy_CharacterController GetEnemyController(Collider coll) {
        if (coll != null) {
            Enemy_CharacterController controller = coll.gameObject.GetComponent<Enemy_CharacterController>();
            if (controller) {
                return controller;
            }

            Enemy_CollisionBox collBox = coll.gameObject.GetComponent<Enemy_CollisionBox>();

            if (collBox) {
                collBox.BoxHit();
                if (collBox.part) {
                    return collBox.part.GetComponent<EnemyPart>().enemy;
                }
            }
        }

        return null;
    }

    public static void PlayBlock(Vector3 position)
    {
        CombatConfig.FeedbackBlockParticles.Play(position);
    }

    /// <summary>
    /// Block feedback plus a hit pause of the length the caller chooses; the parry overload below
    /// works the same way.
    /// </summary>
    public static void PlayBlock(Vector3 position, float pauseTime)
    {
        PlayBlock(position);
        Level_Controller._instance.HitPause(pauseTime);
    }

    public static void PlayParry(Vector3 position)
    {
        CombatConfig.FeedbackParryParticles.Play(position);
    }

    public static void PlayParry(Vector3 position, float pauseTime)
    {
        PlayParry(position);
        Level_Controller._instance.HitPause(pauseTime);
    }

}
