/*
 * A remote laser that keeps the offset it had from its target when it first acquired it. After
 * losing the target, it slides from where it was back to its activation position over returnTime
 * seconds, then snaps there.
 */
using UnityEngine;

public class FollowLaser : RemoteControlledLaser {
	Vector3 activationPos;
	Vector3 relativePos;
	Vector3 deactivationPos;
	public float returnTime = 2f;
	float returnTimer;
	bool returned;

	void Start(){
		activationPos = transform.position;
		deactivationPos = activationPos;
	}

	public override void Activate (GameObject go){
		bool prevHasTarget = HasTarget;
		base.Activate(go);
		// The position and offset are captured only on a fresh acquisition, so a repeated Activate
		// does not reset them.
		if(HasTarget && !prevHasTarget){
			activationPos = transform.position;
			relativePos = transform.position - go.transform.position;
		}
	}

	public override void Deactivate (GameObject go){
		bool prevHasTarget = HasTarget;
		base.Deactivate(go);
		if(!HasTarget){
			if(prevHasTarget){
				deactivationPos = transform.position;
				returnTimer = 0;
				returned = false;
			}
		}
	}


	protected override void DoUpdate () {
		if(HasTarget){
			transform.position = target.position + relativePos;
		}else{
			if(returnTimer > returnTime && !returned){
				returned = true;
				transform.position = activationPos;
			}else{
				transform.position = Vector3.Lerp(deactivationPos,activationPos,(returnTimer/returnTime));
				returnTimer += Time.deltaTime;
			}
		}
		base.DoUpdate();	
	}
}
