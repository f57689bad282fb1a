/*
 * Extends ChampionshipGlobes_Controller with a hit counter that unlocks upgrades. Every attack hit
 * counts, and when the total reaches the threshold for the current level, the first
 * not-yet-acquired upgrade is marked acquired and level-up particles play.
 */
using UnityEngine;

public class SevenDaysTrainer_Controller : ChampionshipGlobes_Controller {

    public int enemiesToHitPerLevel = 10;

    public ParticleSystem levelUpParticles;

    private int hitEnemies;

    public override int AttackHit(Enemy_CharacterController enemy) {
        hitEnemies++;

        // The counter is cumulative and never reset, so with enemiesToHitPerLevel at 10 the
        // thresholds are 10, 30 and 60 total hits for levels 0, 1 and 2.
        if (GetLevel() == 0 && hitEnemies >= enemiesToHitPerLevel) {
            // Grants only the first unacquired upgrade in list order.
            foreach (var u in upgradeManager.Upgrades) {
                if (!u.Acquired) {
                    u.Acquired = true;
                    break;
                }
            }

            levelUpParticles.Simulate(0.0005f, true);

            levelUpParticles.Play();
        }

        if (GetLevel() == 1 && hitEnemies >= enemiesToHitPerLevel * 3) {
            foreach (var u in upgradeManager.Upgrades) {
                if (!u.Acquired) {
                    u.Acquired = true;
                    break;
                }
            }

            levelUpParticles.Simulate(0.0005f, true);

            levelUpParticles.Play();
        }

        if (GetLevel() == 2 && hitEnemies >= enemiesToHitPerLevel * 6) {
            foreach (var u in upgradeManager.Upgrades) {
                if (!u.Acquired) {
                    u.Acquired = true;
                    break;
                }
            }

            levelUpParticles.Simulate(0.0005f, true);

            levelUpParticles.Play();
        }

        return 0;
    }
}
