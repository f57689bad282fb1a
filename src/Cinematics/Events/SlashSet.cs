/*
 * Copies slashMoves into the static Slash_WalkState.SlashStatic and targetsenemies into
 * Slash_WalkState.TargetsEnemies. The values stay until something writes them again.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Set Slash variables")]
public class SlashSet : EventBehaviour
{
	public bool slashMoves;
	public bool targetsenemies;
	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run(){
		Slash_WalkState.SlashStatic = slashMoves;
		Slash_WalkState.TargetsEnemies = targetsenemies;
	}
}
}
