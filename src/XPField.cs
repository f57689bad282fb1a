/*
 * Label that, on init, shows prefix, a space and the PLAYER_NEXTRUN_XP unlock value.
 */
using GameFlow.Unlocks;

[UnityEngine.ExecuteInEditMode, UnityEngine.AddComponentMenu("NGUI/Custom/XP Field")]
public class XPField : UILabel {

    public string prefix = "XP:";

    protected override void OnInit() {
        base.OnInit();
        this.text = this.prefix + " " + Unlock_System.GetUnlock("PLAYER_NEXTRUN_XP").unlock_value;
    }
}
