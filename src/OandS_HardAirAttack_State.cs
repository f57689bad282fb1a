/*
 * Crossfades the player model to the second clip once the state has run for the first clip's
 * length divided by animationLoops.
 */
using UnityEngine;
using static CombatSystem;

public class OandS_HardAirAttack_State : ChampionshipGloves_AirSlamDown
{
    public override void UpdateAnimation()
    {
        if (currentTimeInOperation >= animations[0].length / animationLoops)
            if (!CharacterState.player.model.GetComponent<Animation>().IsPlaying(animations[1].name))
                CharacterState.player.model.GetComponent<Animation>().CrossFade(animations[1].name, 0.1f);
    }
}
