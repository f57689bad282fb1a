/*
 * Runs the held continuous-beam form of the laser shot, using the aiming from the base state. Once
 * shotTime has passed, the beam is activated with the selected damage type and the charge is
 * spent. Releasing the button returns to walking, and the recharge length is set from how long the
 * state lasted.
 */
using UnityEngine;

public class Laser_LaserState : Laser_Shoot_State {


	public RemoteControlledLaser laser;
	private Laser_Controller controller;

	public override void UpdateBehaviour()
	{
		if(activeState){
			CharacterState.player.RigidBody.velocity = Vector3.zero;
			
			
			Vector2 firstPerson = GameInput.GetFirstPersonInput();
			
			currentX += firstPerson.x * CharacterState.player.speedFactor * Time.deltaTime * rotationSpeed;
			currentY += firstPerson.y * CharacterState.player.speedFactor * Time.deltaTime * rotationSpeed;

			currentY = Mathf.Clamp(currentY,minY,maxY);
			shootVector = normalVector;
			Quaternion q = Quaternion.AngleAxis(currentY, normalRight);
			shootVector = q * shootVector;
			
			q = Quaternion.AngleAxis(currentX, CharacterState.player.currentNormal);
			shootVector = q * shootVector;
			
			
			moveDir = shootVector - Vector3.Project(shootVector, CharacterState.player.currentNormal);

			if(currentTimeInOperation>shotTime && !hasSetCamera){
				hasSetCamera = true;
				CameraController._instance.SetState(laserCameraState);
				if(controller.selectedShot == controller.plasmaShot){
					laser.laserType = CombatSystem.Damage_Type.PLASMA;
				}else{
					laser.laserType = CombatSystem.Damage_Type.ELECTRICITY;
				}
				laser.laserDamage = controller.shotDamage;
				laser.Activate();
				GetComponent<Laser_Controller>().UseBullet();
				// A huge recharge time keeps the charge from returning while the beam stays on.
				controller.rechargeTime.Configure(10000000f);
			}	

			if(!GameInput.IsPressed(InputButton.AttackSoft)){
				CharacterState.player.SetWalk();
			}
		}
	}

	public override void EndBehaviour ()
	{
		laser.Deactivate();
		// Recharge takes twice the time spent in this state. A 1.5 s beam needs 3 s.
		controller.rechargeTime.Configure(currentTimeInOperation*2);
		controller.energyTimer = 0;
		base.EndBehaviour ();
	}

	public override bool CheckSet ()
	{
		// The controller is only fetched here, so CheckSet must run before UpdateBehaviour or
		// EndBehaviour.
		if(!controller)
			controller = GetComponent<Laser_Controller>();
		return controller.CheckBullets();
	}

}
