/*
 * Fall recovery state; all of its behaviour comes unchanged from CharacterState.
 */
using UnityEngine;

public class Default_FallRecovery_State : CharacterState {
}
