/*
 * Evade state available only with a full Frankie set. Once progress passes the first
 * invulnerability threshold it hides the player model and shows a ball. It ends early when the
 * evade button is released and restores the model when the attack ends. Enemies that hit the
 * player during it are stunned.
 */
using System;
using UnityEngine;

public class FrankieEvade : CharacterAttackState
{
    public GameObject ball;

    public ParticleSystem ballParticles;
    public ParticleSystem blockParticles;

    bool ballSet;

    public override Boolean CheckSet()
    {

        // Requires the part controller's complete-set flag in addition to the base conditions.
        return base.GetComponent<FrankiePartController>().hasCompleteSet && base.CheckSet();

    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();

        // Progress is the fraction of duration compared with the first threshold's x; with
        // duration 40 and x 0.25 the ball appears at time 10.
        if (currentTimeInOperation / (float)duration >= invulnerabilityThresholds[0].x && !ballSet)
        {
            SetBall();
        }

        // Releasing evade jumps time to the end of the duration.
        if (!GameInput.IsPressed(InputButton.Evade))
        {
            currentTimeInOperation = duration;
        }
    }
    public virtual void SetAttack()
    {
        ballSet = false;
    }


    public override void EndAttack()
    {
        UnsetBall();
    }


    /// <summary>
    /// The ballSet guard makes repeated calls harmless, and UnsetBall reverses exactly these steps.
    /// </summary>
    void SetBall()
    {
        if (!ballSet)
        {
            ballSet = true;

            ballParticles.Simulate(0.005f);
            ballParticles.Play();

            Level_Controller.player.model.gameObject.SetActive(false);
            ball.SetActive(true);
        }


    }

    void UnsetBall()
    {
        if (ballSet)
        {
            ballSet = false;

            ballParticles.Simulate(0.005f);
            ballParticles.Play();

            Level_Controller.player.model.gameObject.SetActive(true);
            ball.SetActive(false);
        }
    }

    public override void HitByEnemy(Enemy_CharacterController enemy)
    {
        enemy.SetHitStun();

        blockParticles.Play();
        MainAudioController.PlaySound(Audio.SoundType.Block);
    }
}
