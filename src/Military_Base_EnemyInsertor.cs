/*
 * Inherits all of Enemy_Insertor's behaviour unchanged, adding nothing.
 */
using UnityEngine;

public class Military_Base_EnemyInsertor : Enemy_Insertor {

}
