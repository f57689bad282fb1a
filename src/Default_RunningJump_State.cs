/*
 * Running jump state; it adds no members to CharacterState.
 */
using UnityEngine;

public class Default_RunningJump_State : CharacterState {
}
