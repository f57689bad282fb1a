/*
 * Runs the single laser shot. On entry, the aim basis comes from the camera-to-player direction
 * laid flat. The player stands still and steers yaw and pitch until firing. After shotTime, the
 * camera switches to the laser view, and pressing the button fires or shows no-ammo particles.
 * Once a fixed delay after the attempt has passed, the state ends. LateUpdate turns the body and
 * upper body toward the aim each frame.
 */
using UnityEngine;

public class Laser_Shoot_State : CharacterState {

	public ParticleSystem shootParticles;
	public ParticleSystem noAmmoParticles;

	protected bool hasShot;
	protected bool hasSetCamera;

	public float shotTime = 0.6f;
	public float rotationSpeed = 50f;
	public float maxY = 75f;
	public float minY = -75f;
	
	public float timeAfterShoot = 0.75f;

	public float timerAftershoot;
	
	protected Vector3 normalVector;
	protected Vector3 normalRight;
	protected Vector3 shootVector;
	protected float currentX;
	protected float currentY;
	public Transform gunPosition;
	
	public CameraState laserCameraState;


	public float gunInterpolationSpeed = 1;


	public override void SetBehaviour ()
	{
		moveDir = CharacterState.player.transform.position - CameraController._instance.transform.position;
		// The camera-to-player vector is flattened against the player's up vector, then against
		// the ground normal, to give a forward aim direction and its right axis.
		moveDir -= Vector3.Project(moveDir, CharacterState.player.transform.up);
		moveDir.Normalize();


		normalVector = moveDir - Vector3.Project(moveDir, CharacterState.player.currentNormal);
		normalRight = Vector3.Cross(normalVector, CharacterState.player.currentNormal);

		shootVector = normalVector;
		currentX = 0;
		currentY = 0;
		shotTime = GetComponent<Laser_Controller>().shotDuration;
		// The clip is sped up to end at shotTime. A 1.2 s clip with a 0.5 s shot plays at 2.4.
		animationsSpeeds[0] = animations[0].length / shotTime;
		hasShot = false;
		hasSetCamera = false;
		timerAftershoot = 0;
	}

	public override void UpdateBehaviour ()
	{
		if(activeState){

			CharacterState.player.RigidBody.velocity = Vector3.zero;
			if(!hasShot){
				Vector2 firstPerson = GameInput.GetFirstPersonInput();
			
				currentX += firstPerson.x * CharacterState.player.speedFactor * Time.deltaTime * rotationSpeed;
				currentY += firstPerson.y * CharacterState.player.speedFactor * Time.deltaTime * rotationSpeed;

				// Pitch is clamped between minY and maxY, but yaw is unlimited.
				currentY = Mathf.Clamp(currentY,minY,maxY);
				shootVector = normalVector;
				Quaternion q = Quaternion.AngleAxis(currentY, normalRight);
				// Pitch is applied about the right axis first, and yaw about the ground normal
				// second.
				shootVector = q * shootVector;
				
				q = Quaternion.AngleAxis(currentX, CharacterState.player.currentNormal);
				shootVector = q * shootVector;
				
				
				moveDir = shootVector - Vector3.Project(shootVector, CharacterState.player.currentNormal);
				
				
				
				
			}
			if(currentTimeInOperation>shotTime && !hasSetCamera){
				hasSetCamera = true;
				CameraController._instance.SetState(laserCameraState);
			}	
			
			// Firing needs the button, the wind-up to be over and no earlier attempt. An empty
			// charge still counts as the attempt.
			if(GameInput.IsPressed(InputButton.AttackSoft) && currentTimeInOperation>shotTime && !hasShot){
				if(GetComponent<Laser_Controller>().CheckBullets() == false){
					noAmmoParticles.Simulate(0.0005f,true);
					noAmmoParticles.Play();
					hasShot = true;
				}else{
					hasShot = true;
					shootParticles.Simulate(0.0005f,true);
					shootParticles.Play();
					// The shot's up vector is the ground normal minus the aim's component along
					// it.
					GetComponent<Laser_Controller>().LaunchShot(gunPosition.forward,CharacterState.player.currentNormal-Vector3.Project(shootVector,CharacterState.player.currentNormal),gunPosition.position);
					Level_Controller.ShakeCam(0.15f,transform.position);
					GetComponent<Laser_Controller>().UseBullet();
					PlayShotSound();
					CameraState.currentVector = moveDir;
				}
			}
			if(hasShot){
				timerAftershoot += Time.deltaTime * CharacterState.player.speedFactor;
				
				// After an attempt, the state waits timeAfterShoot scaled seconds and then ends.
				if(timerAftershoot>timeAfterShoot){
					SetEndState();
				}
			}
			if(!CheckGround()){
				CharacterState.player.SetFall();
			}

		}
	}

	void LateUpdate(){
		CharacterState.player.position_upperBody.rotation = Quaternion.identity;

		// The shared camera vector eases toward the aim. The body faces its flattened direction,
		// and the upper body faces it fully.
		CameraState.currentVector = Vector3.Slerp(CameraState.currentVector,shootVector,Time.deltaTime*gunInterpolationSpeed);
		CharacterState.player.transform.rotation = Quaternion.LookRotation(CameraState.currentVector-Vector3.Project(CameraState.currentVector, upDir),upDir);


		CharacterState.player.position_upperBody.rotation = Quaternion.LookRotation(CameraState.currentVector,CharacterState.player.currentNormal);
	}

	public override void EndBehaviour ()
	{
		CameraController._instance.ReleaseState();
		CameraState.currentVector = moveDir;
	}

	public override void SetEndState ()
	{
		CharacterState.player.SetWalk();
	}

	public void PlayShotSound(){
        if (EndAudio.enabled && EndAudio.numberClips > 0)
        {
			PlaySound(CharacterState.player.audioSource,EndAudio.clipsToChooseFrom,EndAudio);
        }
	}
	
	public override void PlayEndSound()
	{
	}
}
