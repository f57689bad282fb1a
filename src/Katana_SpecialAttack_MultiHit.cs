/*
 * Special attack made of up to six chained slices, allowed only when the VoltSlicer_Controller on
 * the same object reports canDoSpecial. Each fresh press of the soft attack button queues one more
 * slice. A queued slice starts once the previous slice's time window has opened. Every active
 * slice keeps its own timer, spawns a copy of its template trail and sweeps it around the player.
 * While sweeping, the slice feeds its progress to the single shared multiAttack, which it re-arms
 * when it finishes.
 */
using UnityEngine;

public class Katana_SpecialAttack_MultiHit : Katana_StandardAttack_State
{
	/// <summary>
	/// Length of one slice, which is one seventh of the time up to the cancel point.
	/// </summary>
	float sliceTime;
	
	bool isDoingSlice;
	
	/// <summary>
	/// Number of slices started so far. A value of n runs the blocks for slices 1 to n in
	/// UpdateAnimation.
	/// </summary>
	int currentSlice;
	
	float slice1Time;
	float slice2Time;
	float slice3Time;
	float slice4Time;
	float slice5Time;
	float slice6Time;	
	
	WeaponTrail trail1;
	WeaponTrail trail2;
	WeaponTrail trail3;
	WeaponTrail trail4;
	WeaponTrail trail5;
	WeaponTrail trail6;
	
	public Player_Attack multiAttack;
	
	/// <summary>
	/// Tracks the button's last state so that holding the button counts as only one press.
	/// </summary>
	bool wasAttackPressed;
	bool doNewSlice;
	
	public override void SetAttack()
	{
		base.SetAttack();
		// Starts as true, so a button already held when the attack begins does not queue a second
		// slice.
		wasAttackPressed = true;
		// With duration 1.4 and cancelPoint 0.5, each slice lasts 0.7 / 7 = 0.1 seconds.
		sliceTime = duration*cancelPoint / 7f;		
		currentSlice = 1;
		isDoingSlice = true;
		
		slice1Time = 0;
		slice2Time = 0;
		slice3Time = 0;
		slice4Time = 0;
		slice5Time = 0;
		slice6Time = 0;
		
		// All slices share this one attack and re-arm it as each slice completes.
		multiAttack.AwakeAttack();
		multiAttack.SetAttack(CharacterState.player);
	}
	
	public override bool CheckSet()
	{
		if(GetComponent<VoltSlicer_Controller>().canDoSpecial)
		{
			return true;
		}
		
		return false;
	}
	
	public override void UpdateAnimation()
	{
		// Each slice has three phases. It spawns a trail while t < 1 and none exists. It sweeps
		// while the trail emits. Once t > 1, it stops emission and re-arms multiAttack. The spawn
		// takes one frame, so sweeping starts on the next frame.
		if(currentSlice >= 1)
		{
			// The slice timer uses the player's speed factor, so slices shorten when the player is
			// sped up.
			slice1Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice1Time /sliceTime;
			if(!trail1 && t < 1)
			{
				// The copy takes the template's parent, position and rotation so it starts where
				// the template sits.
				trail1 = GameObject.Instantiate(trails[0].gameObject).GetComponent<WeaponTrail>();
				trail1.transform.parent = trails[0].transform.parent;
				trail1.transform.position = trails[0].transform.position;
				trail1.transform.rotation = trails[0].transform.rotation;
				trail1.StartTrail();
			}
			else if(trail1 && trail1.emit && t > 1)
			{
				multiAttack.SetAttack(CharacterState.player);
				trail1.emit = false;
			}
			else if(trail1 && trail1.emit)
			{
				multiAttack.UpdateAttack(t);
				// Per-frame angle is scaled by 1 / sliceTime, so a full slice adds up to 270
				// degrees about a point half a unit above the player. Odd slices turn one way and
				// even slices turn the other.
				trail1.transform.RotateAround(transform.position + transform.up*0.5f,trail1.transform.right,Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}
		}
		if(currentSlice >= 2)
		{
			slice2Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice2Time /sliceTime;
			if(!trail2 && t < 1)
			{
				trail2 = GameObject.Instantiate(trails[1].gameObject).GetComponent<WeaponTrail>();
				trail2.transform.parent = trails[1].transform.parent;
				trail2.transform.position = trails[1].transform.position;
				trail2.transform.rotation = trails[1].transform.rotation;
				trail2.StartTrail();
			}
			else if(trail2 && trail2.emit && t > 1)
			{
				trail2.emit = false;
				multiAttack.SetAttack(CharacterState.player);
			}
			else if(trail2 && trail2.emit)
			{	
				multiAttack.UpdateAttack(t);
				trail2.transform.RotateAround(transform.position + transform.up*0.5f,trail2.transform.right,-Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}	
		}
		if(currentSlice >= 3)
		{
			slice3Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice3Time /sliceTime;
			if(!trail3 && t < 1)
			{
				trail3 = GameObject.Instantiate(trails[2].gameObject).GetComponent<WeaponTrail>();
				trail3.transform.parent = trails[2].transform.parent;
				trail3.transform.position = trails[2].transform.position;
				trail3.transform.rotation = trails[2].transform.rotation;
				trail3.StartTrail();
			}
			else if(trail3 && trail3.emit && t > 1)
			{
				trail3.emit = false;
				multiAttack.SetAttack(CharacterState.player);
			}
			else if(trail3 && trail3.emit)
			{	
				multiAttack.UpdateAttack(t);
				trail3.transform.RotateAround(transform.position + transform.up*0.5f,trail3.transform.right,Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}
		}
		if(currentSlice >= 4)
		{
			slice4Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice4Time /sliceTime;
			if(!trail4 && t < 1)
			{
				trail4 = GameObject.Instantiate(trails[3].gameObject).GetComponent<WeaponTrail>();
				trail4.transform.parent = trails[3].transform.parent;
				trail4.transform.position = trails[3].transform.position;
				trail4.transform.rotation = trails[3].transform.rotation;
				trail4.StartTrail();
			}
			else if(trail4 && trail4.emit && t > 1)
			{
				trail4.emit = false;
				multiAttack.SetAttack(CharacterState.player);
			}
			else if(trail4 && trail4.emit)
			{
				multiAttack.UpdateAttack(t);
				trail4.transform.RotateAround(transform.position + transform.up*0.5f,trail4.transform.right,-Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}
		}
		if(currentSlice >= 5)
		{
			slice5Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice5Time /sliceTime;
			if(!trail5 && t < 1)
			{
				trail5 = GameObject.Instantiate(trails[4].gameObject).GetComponent<WeaponTrail>();
				trail5.transform.parent = trails[4].transform.parent;
				trail5.transform.position = trails[4].transform.position;
				trail5.transform.rotation = trails[4].transform.rotation;
				trail5.StartTrail();
			}
			else if(trail5 && trail5.emit && t > 1)
			{
				trail5.emit = false;
				multiAttack.SetAttack(CharacterState.player);
			}
			else if(trail5 && trail5.emit)
			{
				multiAttack.UpdateAttack(t);
				trail5.transform.RotateAround(transform.position + transform.up*0.5f,trail5.transform.right,Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}
		}
		if(currentSlice >= 6)
		{
			slice6Time += Time.deltaTime * CharacterState.player.speedFactor;
			
			float t = slice6Time /sliceTime;
			if(!trail6 && t < 1)
			{
				trail6 = GameObject.Instantiate(trails[5].gameObject).GetComponent<WeaponTrail>();
				trail6.transform.parent = trails[5].transform.parent;
				trail6.transform.position = trails[5].transform.position;
				trail6.transform.rotation = trails[5].transform.rotation;
				trail6.StartTrail();
			}
			else if(trail6 && trail6.emit && t > 1)
			{
				// The last slice only stops its trail and does not re-arm multiAttack.
				trail6.emit = false;
			}
			else if(trail6 && trail6.emit)
			{
				multiAttack.UpdateAttack(t);
				trail6.transform.RotateAround(transform.position + transform.up*0.5f,trail6.transform.right,-Time.deltaTime*CharacterState.player.speedFactor/sliceTime * 270);
			}
		}
	}
	
	
	public override void UpdateBehaviour()
	{
		base.UpdateBehaviour();
		if(activeState)
		{
			// Edge detection: only a transition from released to pressed queues a new slice.
			if(GameInput.IsPressed(new InputButton[]{InputButton.AttackSoft}))
			{
				if(!wasAttackPressed)
				{
					doNewSlice = true;
					wasAttackPressed = true;
				}
			}
			else
			{
				wasAttackPressed = false;
			}
		
			// A queued slice waits for its window. The second slice may start only after 1 ×
			// sliceTime, the third after 2 × sliceTime, and so on. A press made earlier stays
			// queued until then.
			if(currentTimeInOperation > (currentSlice-1) * sliceTime)
			{
				if(doNewSlice)
				{
					currentSlice++;
					isDoingSlice = true;
					doNewSlice = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Every spawned trail stops emitting and is detached, so it stays in the world and no longer
	/// follows the player after the attack ends.
	/// </summary>
	public override void EndBehaviour()
	{
		if(trail1)
		{
			trail1.emit = false;
			trail1.transform.parent = null;
		}
		if(trail2)
		{
			trail2.emit = false;
			trail2.transform.parent = null;
		}
		if(trail3)
		{
			trail3.emit = false;
			trail3.transform.parent = null;
		}
		if(trail4)
		{
			trail4.emit = false;
			trail4.transform.parent = null;
		}
		if(trail5)
		{
			trail5.emit = false;
			trail5.transform.parent = null;
		}
		if(trail6)
		{
			trail6.emit = false;
			trail6.transform.parent = null;
		}
		base.EndBehaviour();
	}
}
