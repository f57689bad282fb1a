/*
 * Lets a bat attack state be chosen either by the controller's random pick or by the base rule,
 * and has the controller draw a new pick whenever this attack starts.
 */
using UnityEngine;

public class BaseBat_StandardAttack_State : BladeOnAStick_StandardAttack_State {
    private BaseBat_Controller controller;

    public bool random = true;

    private BaseBat_Controller Controller {
        get {
            if (null == controller) {
                controller = GetComponent<BaseBat_Controller> ();
            }
            return controller;
        }
    }

    #region Overrides
    public override bool CheckSet () {
        if (random) {
            // Only the state the controller currently has queued may start.
            if (Controller.NextState == this) {
                return true;
            }
            return false;
        } else {
            return base.CheckSet ();
        }
    }

    public override void SetAttack () {
        base.SetAttack ();

        Controller.SetNextRandomState ();
    }
    #endregion
}
