/*
 * Exposes the teleport state's end stall, enemy moving and enemy move distance as this part's
 * upgradable values.
 */
using UnityEngine;

public class Collapser_Controller : CollectiblePart {
    public Collapser_Teleport_State collapserState;

    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[] { collapserState.stallOnEnd, collapserState.moveEnemies, collapserState.enemyMoveDistance };
        }
    }
}
