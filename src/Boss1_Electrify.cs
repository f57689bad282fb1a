/*
 * Electrify state that adds nothing to the Enemy_AdvancedState defaults.
 */
using UnityEngine;

public class Boss1_Electrify : Enemy_AdvancedState{



}
