/*
 * Hard attack that brightens a light and then fires a single explosion. SetAttack caches the speed
 * factor and works out the explosion damage. UpdateBehaviour drives the light's intensity from a
 * curve and, once the lightingTime fraction of the duration has passed, fires the explosion at the
 * light's position with particles and a sound. hasAttacked limits this to once per attack.
 */
using UnityEngine;

public class Boomer_HardAttack : CharacterAttackState {
    private float sp;
    private int dm;
    private CombatSystem.Hit_Strength strength;

    public AnimationCurve lightIntensityCurve;
    public Light light;

    public float intensityMax = 10;
    public float lightingTime = 0.8f;
    public float explosionSize = 1.5f;
    public int damage = 1;

    private bool hasAttacked;

    public ParticleSystem explosionParticles;

    public LayerMask explosionLayers;

    public AudioClip specialSound;

    public override void SetAttack() {
        dm = GetComponent<AdvancedCollectibleWeapon>().GetDamageBoost();
        // dm is the explosion damage: player boost + weapon boost + damage, for example 2 + 1 + 1
        // = 4. The player's damageBoost is not changed, so EndAttack only undoes the speed factor.
        dm = CharacterState.player.damageBoost + dm + damage;
        sp = GetComponent<AdvancedCollectibleWeapon>().GetSpeedFactor();
        CharacterState.player.speedFactor = CharacterState.player.speedFactor * sp;

        light.enabled = true;
        light.intensity = 0f;

        hasAttacked = false;

        // Unparenting leaves the particles in world space, so they stay at the explosion point
        // instead of following the character.
        explosionParticles.transform.parent = null;
    }

    public override void EndAttack() {
        base.EndAttack();

        CharacterState.player.speedFactor = CharacterState.player.speedFactor / sp;

        light.enabled = false;
        light.intensity = 0f;
    }

    public override void SetEndState() {
        if (!goesIntoFall) {
            CharacterState.player.SetFall();
        } else {
            CharacterState.player.SetWalk();
        }
    }

    public override void UpdateBehaviour() {
        base.UpdateBehaviour();

        if (activeState) {
            // The curve value at the normalized time, times intensityMax.
            light.intensity = lightIntensityCurve.Evaluate(currentTimeInOperation / duration) * intensityMax;

            // lightingTime is a fraction of the duration. For example, 0.8 with a 1-second
            // duration fires after 0.8 seconds.
            if (!hasAttacked && currentTimeInOperation / duration > lightingTime) {
                hasAttacked = true;
                DoThunder(light.transform.position);

                explosionParticles.transform.position = light.transform.position;
                explosionParticles.Simulate(0.0005f);
                explosionParticles.Play();

                this.PlaySound(CharacterState.player.audioSource, new AudioClip[] { specialSound }, StartAudio);
            }
        }

    }

    private void DoThunder(Vector3 pos) {
        // An unblockable physical explosion of radius explosionSize at pos, hitting only
        // explosionLayers and dealing dm.
        CombatSystem.DoExplosion(pos , explosionSize, dm, CombatSystem.Hit_Strength.UNBLOCKABLE, CombatSystem.Damage_Type.PHYSICAL, explosionLayers, 0.5f, false);
    }
}
