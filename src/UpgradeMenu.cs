/*
 * Keeps one globally reachable upgrade menu that collects every EquipmentIcon beneath it,
 * including inactive ones, and hands a part to each icon bound to a given slot.
 */
using UnityEngine;

public class UpgradeMenu : Menu {
    private static UpgradeMenu instance;
    public static UpgradeMenu Instance {
        get {
            return instance;
        }
    }
    private EquipmentIcon[] slotButtons;

    protected override void DoAwake() {
        base.DoAwake();

        // A second menu throws here, leaving the first as Instance.
        if (instance != null) {
            throw new System.InvalidOperationException("Only one instance of UpgradeMenu allowed.");
        }
        instance = this;

        slotButtons = transform.GetComponentsInChildren<EquipmentIcon>(true);
        Debug.Log("-----------------UpgradeMenu Awake");
    }

    void OnDestroy() {
        // Clears only when this object is the registered one.
        if (instance == this) {
            instance = null;
        }
    }

    public void SetSlot(EquipmentSlot slot, CollectiblePart part) {
        for (int i = 0; i < slotButtons.Length; i++) {
            // Every matching icon gets the part; if none match, nothing changes.
            if (slotButtons[i].slot == slot) {
                slotButtons[i].SetPart(part);
            }
        }
    }
}
