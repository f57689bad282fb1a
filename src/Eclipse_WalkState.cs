using UnityEngine;

public class Eclipse_WalkState : Telly_Walk_State {

    /// <summary>
    /// Forced to change the animations from Telly with minimal code change
    /// </summary>
    public AnimationClip forcedIddle;
    public AnimationClip forcedWalk;

    /// <summary>
    /// The animations are replaced after the base update on every frame, so Telly's walk code is
    /// kept but this character's own clips are used.
    /// </summary>
    public override void UpdateBehaviour()
    {
        base.UpdateBehaviour();
        animations[0] = forcedWalk;
        animations[1] = forcedIddle;
        animations[2] = forcedWalk;
    }
}
