/*
 * Electric idle state that adds nothing to the Enemy_AdvancedState defaults.
 */
using UnityEngine;

public class Boss1_ElectricIddle : Enemy_AdvancedState{



}
