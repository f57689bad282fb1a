/*
 * Collects the Explode callbacks of placed charges in one delegate. ExplodeAll calls each callback
 * once and then clears the delegate, so later calls do nothing until new charges subscribe.
 */
using Pool;
using UnityEngine;

public class C4Controller : LaunchableWeaponController
{
    private System.Action so;
    private event System.Action explodables
    {
        add { so += value; }
        remove { so -= value; }
    }
    public void SubscribeC4(System.Action explode){
        so += explode;
    }
    public void DeSubscribeC4(System.Action explode){
        so -= explode;
    }

    public void ExplodeAll(){
        if(so != null)
            so();
        so = null;
    }
}
