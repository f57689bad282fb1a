/*
 * Animates the two leg blades between rest and extended from on/off flags that attacks set, and
 * copies the soft-fail upgrade into a static flag for the slash states. Each blade has a timer
 * that moves toward bladeRetractSpeed while on and toward 0 while off, scaled by the player's
 * speedFactor, and that timer drives the blade's rotation and scale.
 */
using UnityEngine;

public class CombatLeg_Controller : CollectiblePart {

	/// <summary>
	/// Copied from continueOnSoftFail on each UpdatePart while the part is not collectible; the
	/// slash states' SetEndState reads it to choose between run and walk.
	/// </summary>
	public static bool continueOnFailSoft;

	public Transform leftBlade;
	float leftTime;
	bool leftOn;

	public Transform rightBlade;
	float rightTime;
	bool rightOn;
	float bladeRetractSpeed = 0.1f;

	public UpgradeFloat speedFactor;
	public UpgradeInt damageBoost;
	public UpgradeBool continueOnSoftFail = new UpgradeBool(false, true);

	protected override IUpgradableValue[] UpgradeValues {
		get {
			return new IUpgradableValue[3]{speedFactor, damageBoost, continueOnSoftFail};
		}
	}
	

	public override void UpdatePart ()
	{
		base.UpdatePart ();

		if(!isCollectible){
			continueOnFailSoft = continueOnSoftFail;
		}

		if(leftOn){
			leftTime+= Time.deltaTime*Level_Controller.player.speedFactor;
		}
		else{
			leftTime-= Time.deltaTime*Level_Controller.player.speedFactor;
		}
		
		// The clamp keeps each timer in 0..0.1, so switching a blade back never has to unwind
		// extra time.
		if(leftTime < 0){
			leftTime = 0;
		}
		
		if(leftTime > bladeRetractSpeed){
			leftTime = bladeRetractSpeed;
		}
		
		if(rightOn){
			rightTime+= Time.deltaTime*Level_Controller.player.speedFactor;
		}
		else{
			rightTime-= Time.deltaTime*Level_Controller.player.speedFactor;
		}
		
		if(rightTime < 0){
			rightTime = 0;
		}
		
		if(rightTime > bladeRetractSpeed){
			rightTime = bladeRetractSpeed;
		}

		// A timer of 0.05 out of 0.1 gives animTime 0.5, which is 90 degrees about x and scale
		// 1.5; fully out is 180 degrees and double scale.
		float animTime = Mathf.Clamp01(rightTime/bladeRetractSpeed);
		rightBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
		rightBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);

		animTime = Mathf.Clamp01(leftTime/bladeRetractSpeed);
		leftBlade.localEulerAngles = new Vector3(180*animTime, 0, 0);
		leftBlade.localScale = new Vector3(1+animTime, 1+animTime, 1+animTime);
	}

	public void SetLeftBladeOn(){
		leftOn = true;
	}
	public void SetLeftBladeOff(){
		leftOn = false;
	}

	public void SetRightBladeOn(){
		rightOn = true;
	}
	public void SetRightBladeOff(){
		rightOn = false;
	}
}
