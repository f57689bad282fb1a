/*
 * Reacts to a hit by highlighting the object, spawning a particle copy and playing a dialog
 * sequence chosen by whether the player has any upgrade. Hit clears Sequence first, so a hit that
 * picks no sequence plays nothing. The upgraded sequence is picked only on the first upgraded hit,
 * tracked by hitBefore, while the not-upgraded one can be picked on every hit.
 */
using UnityEngine;

public class QuassyQuest1DialogSetter : TriggableElement
{
    /// <summary>
    /// The getter yields null while no proxy exists; the setter creates the proxy on demand so code
    /// can assign a sequence even when none was serialized.
    /// </summary>
    public Sequences.IEvent SequenceUpgraded
    {
        get { return sequenceUpgraded == null ? null : sequenceUpgraded.Result; }
        set 
        { 
            if(sequenceUpgraded == null) sequenceUpgraded = new IEventProxy();
            sequenceUpgraded.Result = value;
        }
    }

    public Sequences.IEvent SequenceNotUpgraded
    {
        get { return sequenceNotUpgraded == null ? null : sequenceNotUpgraded.Result; }
        set
        {
            if(sequenceNotUpgraded == null) sequenceNotUpgraded = new IEventProxy();
            sequenceNotUpgraded.Result = value;
        }
    }

    [SerializeField]
    private IEventProxy sequenceUpgraded;

    [SerializeField]
    private IEventProxy sequenceNotUpgraded;

    public override void Hit(Vector3 position, int damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type)
    {
        this.Sequence = null;

        this.originalPosition = this.transformToScale.localPosition;
        this.originalScale = this.transformToScale.localScale;
        this.highlighting = true;

        if(this.particles) {
            GameObject p0 = (GameObject) GameObject.Instantiate(this.particles);
            p0.SetActive(true);

            // Loose particles appear halfway between this object and the hit point; fixed ones
            // take this transform's position and rotation.
            if(!this.fixedParticles) {
                p0.transform.position = transform.position + (position - transform.position)/2f;
            } else {
                p0.transform.position = transform.position;
                p0.transform.rotation = transform.rotation;
            }

            ParticleSystem p = p0.GetComponent<ParticleSystem>();
            p.Simulate(0.0005f, true);
            p.Play();
        }

        // Once upgraded and already hit, neither branch runs, so Sequence stays null and nothing
        // plays.
        if(!this.Upgraded()) 
        {
            this.Sequence = this.SequenceNotUpgraded;
        } 
        else if(this.Upgraded() && !this.hitBefore) 
        {
           this.Sequence = this.SequenceUpgraded;
            this.brokenParticles.Stop();
            this.hitBefore = true;
        }

        if(this.Sequence != null && !this.IsPlaying) {
            Level_Controller.ShakeCam(this.shake, transform.position);
            this.Play();
        }
    }

    /// <summary>
    /// Counts the player as upgraded when any weapon slot or body part reports a level above zero,
    /// or the QUASSY_QUEST1_DONE unlock equals exactly 1.
    /// </summary>
    bool Upgraded()
    {
        Player_CharacterController player = Level_Controller.player;

        return (player.leftWeapon && player.leftWeapon.GetLevel() > 0 ||
                player.rightWeapon && player.rightWeapon.GetLevel() > 0 ||
                player.defaultWeapon && player.defaultWeapon.GetLevel() > 0 ||
                player.part_head && player.part_head.GetLevel() > 0 ||
                player.part_body && player.part_body.GetLevel() > 0 ||
                player.part_arm && player.part_arm.GetLevel() > 0 ||
                player.part_leg && player.part_leg.GetLevel() > 0 ||
                player.part_character.GetLevel() > 0 ||
                GameFlow.Unlocks.Unlock_System.GetUnlock("QUASSY_QUEST1_DONE").unlock_value == 1);
    }
}
