/*
 * Poses the player's body parts from scene markers for a fixed time. SetParts creates one empty
 * pivot per body segment under this component and reparents the player's collectible parts onto
 * those pivots with fixed offsets. Each frame, the Execution coroutine places every driven pivot
 * on its _First marker, or on its _Second marker once that marker has moved from where it stood at
 * the start. When the time runs out, or on skip, ResetParts puts every part back on its anchor on
 * the player, and the event completes with success.
 */
using System.Collections;
using UnityEngine;
using Sequences;

namespace Cinematics.Events
{
	[AddComponentMenu("Heart&Slash/Takes/Quest Event: Levewl 1 Intro Animation")]
	public class Level1Intro : FixedTimeEventBehaviour
	{
		/// <summary>
		/// Pivots created fresh by SetParts. The player's parts are parented to them, so writing a
		/// pivot's position and rotation carries its parts along. They stay null until SetParts
		/// runs.
		/// </summary>
		Transform playerHead, playerBody, playerHip;
		Transform player_R_UpperArm, player_R_Arm, player_R_Hand;
		Transform player_L_UpperArm, player_L_Arm, player_L_Hand;
		Transform player_R_UpperLeg, player_R_Leg, player_R_Foot;
		Transform player_L_UpperLeg, player_L_Leg, player_L_Foot;
		/// <summary>
		/// Inspector-set markers, two per driven segment. A segment follows its _First marker until
		/// its _Second marker is seen away from its starting position, and from then on it follows
		/// _Second. Hand and foot parts are parented to the arm and leg pivots in SetParts, so they
		/// follow those markers.
		/// </summary>
		public Transform cinematicHead_First, cinematicHead_Second , cinematicBody_First, cinematicBody_Second, cinematicHip_First, cinematicHip_Second;
		public Transform cinematicRUA_First, cinematicRUA_Second, cinematicRA_First, cinematicRA_Second;
		public Transform cinematicLUA_First, cinematicLUA_Second, cinematicLA_First, cinematicLA_Second;
		public Transform cinematicRUL_First, cinematicRUL_Second ,cinematicRL_First, cinematicRL_Second;
		public Transform cinematicLUL_First, cinematicLUL_Second, cinematicLL_First, cinematicLL_Second;
		/// <summary>
		/// Reported true, so a skipping SequenceFork runs this event and then skips it at once,
		/// which still leaves the player's parts reset on their anchors.
		/// </summary>
		public override bool RunIfSkipping
		{
			get { return true; }
		}
		
		/// <summary>
		/// Returns at once; the coroutine reports completion itself after Duration seconds, or
		/// DoSkip does.
		/// </summary>
		protected override void Execute()
		{
			StartCoroutine(Execution());
		}
		
		IEnumerator Execution()
		{
			// Starting world positions of every _Second marker, read once before the loop. They
			// are the baseline each frame compares against to tell whether that marker has started
			// moving.
			Vector3 headSecondPosition = cinematicHead_Second.transform.position;
			Vector3 bodySecondPosition = cinematicBody_Second.transform.position;
			Vector3 hipSecondPosition = cinematicHip_Second.transform.position;
			Vector3 LUASecondPosition = cinematicLUA_Second.transform.position;
			Vector3 LASecondPosition = cinematicLA_Second.transform.position;
			Vector3 RUASecondPosition = cinematicRUA_Second.transform.position;
			Vector3 RASecondPosition = cinematicRA_Second.transform.position;
			Vector3 LULSecondPosition = cinematicLUL_Second.transform.position;
			Vector3 LLSecondPosition = cinematicLL_Second.transform.position;
			Vector3 RULSecondPosition = cinematicRUL_Second.transform.position;
			Vector3 RLSecondPosition = cinematicRL_Second.transform.position;

			// Must run before the loop, since the loop writes to the pivots it creates. It reads
			// Level_Controller.player's parts, so the player must exist when the event starts.
			SetParts();
			float timer = 0;
			// Inclusive bound on scaled time. With Duration 2 at a steady 60 frames per second,
			// the body runs about 121 times; with Duration 0 it still runs once, because timer
			// starts at 0.
			while (timer <= Duration)
			{
				// Marker switch, repeated for each segment below. While the _Second marker still
				// sits at its cached start, the pivot copies the _First marker. From the frame the
				// marker is found elsewhere, for example moved by an animation, the pivot copies
				// _Second instead, and it goes back to _First if _Second returns to that start.
				if (headSecondPosition == cinematicHead_Second.transform.position) {
					playerHead.position = cinematicHead_First.position;
					playerHead.rotation = cinematicHead_First.rotation; }
				else {
					playerHead.position = cinematicHead_Second.position;
					playerHead.rotation = cinematicHead_Second.rotation; }

				if (bodySecondPosition == cinematicBody_Second.transform.position) {
					playerBody.position = cinematicBody_First.position;
					playerBody.rotation = cinematicBody_First.rotation;	}
				else {
					playerBody.position = cinematicBody_Second.position;
					playerBody.rotation = cinematicBody_Second.rotation; }

				if (hipSecondPosition == cinematicHip_Second.transform.position) {
					playerHip.position = cinematicHip_First.position;
					playerHip.rotation = cinematicHip_First.rotation; }
				else {
					playerHip.position = cinematicHip_Second.position;
					playerHip.rotation = cinematicHip_Second.rotation; }

				if (LUASecondPosition == cinematicLUA_Second.transform.position) {
					player_L_UpperArm.position = cinematicLUA_First.position;
					player_L_UpperArm.rotation = cinematicLUA_First.rotation; }
				else {
					player_L_UpperArm.position = cinematicLUA_Second.position;
					player_L_UpperArm.rotation = cinematicLUA_Second.rotation; }

				if (LASecondPosition == cinematicLA_Second.transform.position) {
					player_L_Arm.position = cinematicLA_First.position;
					player_L_Arm.rotation = cinematicLA_First.rotation; }
				else {
					player_L_Arm.position = cinematicLA_Second.position;
					player_L_Arm.rotation = cinematicLA_Second.rotation; }

				if (RUASecondPosition == cinematicRUA_Second.transform.position) {
					player_R_UpperArm.position = cinematicRUA_First.position;
					player_R_UpperArm.rotation = cinematicRUA_First.rotation; }
				else {
					player_R_UpperArm.position = cinematicRUA_Second.position;
					player_R_UpperArm.rotation = cinematicRUA_Second.rotation; }

				if (RASecondPosition == cinematicRA_Second.transform.position) {
					player_R_Arm.position = cinematicRA_First.position;
					player_R_Arm.rotation = cinematicRA_First.rotation; }
				else {
					player_R_Arm.position = cinematicRA_Second.position;
					player_R_Arm.rotation = cinematicRA_Second.rotation; }

				if (LULSecondPosition == cinematicLUL_Second.transform.position) {
					player_L_UpperLeg.position = cinematicLUL_First.position;
					player_L_UpperLeg.rotation = cinematicLUL_First.rotation; }
				else {
					player_L_UpperLeg.position = cinematicLUL_Second.position;
					player_L_UpperLeg.rotation = cinematicLUL_Second.rotation; }
				
				if (LLSecondPosition == cinematicLL_Second.transform.position) {
					player_L_Leg.position = cinematicLL_First.position;
					player_L_Leg.rotation = cinematicLL_First.rotation; }
				else {
					player_L_Leg.position = cinematicLL_Second.position;
					player_L_Leg.rotation = cinematicLL_Second.rotation; }

				if (RULSecondPosition == cinematicRUL_Second.transform.position) {
					player_R_UpperLeg.position = cinematicRUL_First.position;
					player_R_UpperLeg.rotation = cinematicRUL_First.rotation; }
				else {
					player_R_UpperLeg.position = cinematicRUL_Second.position;
					player_R_UpperLeg.rotation = cinematicRUL_Second.rotation; }

				if (RLSecondPosition == cinematicRL_Second.transform.position) {
					player_R_Leg.position = cinematicRL_First.position;
					player_R_Leg.rotation = cinematicRL_First.rotation; }
				else {
					player_R_Leg.position = cinematicRL_Second.position;
					player_R_Leg.rotation = cinematicRL_Second.rotation; }


				// Advance by scaled frame time, then wait one frame, so the pivots are rewritten
				// once per frame.
				timer += Time.deltaTime;
				yield return null;
			}
			// Parts return to the player's anchors before Complete, so whatever the sequence runs
			// next sees the player rebuilt.
			ResetParts();
			this.Complete(TerminationState.Success);
		}
		
		/// <summary>
		/// Skip path: ends the pose early and leaves the player as it would be after a normal
		/// finish.
		/// </summary>
		protected override void DoSkip()
		{
			// Stops Execution first, so it cannot go on to call ResetParts and Complete a second
			// time.
			StopAllCoroutines();
			ResetParts();
			this.Complete(TerminationState.Success);
		}
		
		/// <summary>
		/// Undoes SetParts: each collectible part is parented back to the matching position_ anchor
		/// on the player, with zero local position and rotation.
		/// </summary>
		public void ResetParts()
		{
			// Unity's object truth test, so this returns when the player is null or destroyed,
			// leaving the parts wherever they are.
			if(!Level_Controller.player) {return;}
			// The parts live on a CollectiblePart component of the player's part_character object;
			// SetParts and ResetParts each look it up fresh.
			CollectiblePart part = Level_Controller.player.part_character.GetComponent<CollectiblePart>();

			// Reparenting first and then zeroing local position and angles snaps the part exactly
			// onto its anchor, whatever world pose the intro left it in.
			part.part_head.parent = Level_Controller.player.position_head;
			part.part_head.localPosition = Vector3.zero;
			part.part_head.localEulerAngles = new Vector3(0,0,0);

			part.part_upperBody.parent = Level_Controller.player.position_upperBody;
			part.part_upperBody.localPosition = Vector3.zero;
			part.part_upperBody.localEulerAngles = new Vector3(0,0,0);

			part.part_lowerBody.parent = Level_Controller.player.position_lowerBody;
			part.part_lowerBody.localPosition = Vector3.zero;
			part.part_lowerBody.localEulerAngles = new Vector3(0,0,0);

			// Arm anchors pair one to one here, unlike in SetParts, where the hand shares the arm
			// pivot.
			part.part_rightForeArm.parent = Level_Controller.player.position_rightForeArm;
			part.part_rightForeArm.localPosition = Vector3.zero;
			part.part_rightForeArm.localEulerAngles = new Vector3(0,0,0);

			part.part_rightArm.parent = Level_Controller.player.position_rightArm;
			part.part_rightArm.localPosition = Vector3.zero;
			part.part_rightArm.localEulerAngles = new Vector3(0,0,0);

			part.part_rightHand.parent = Level_Controller.player.position_rightHand;
			part.part_rightHand.localPosition = Vector3.zero;
			part.part_rightHand.localEulerAngles = new Vector3(0,0,0);

			part.part_leftForeArm.parent = Level_Controller.player.position_leftForeArm;
			part.part_leftForeArm.localPosition = Vector3.zero;
			part.part_leftForeArm.localEulerAngles = new Vector3(0,0,0);

			part.part_leftArm.parent = Level_Controller.player.position_leftArm;
			part.part_leftArm.localPosition = Vector3.zero;
			part.part_leftArm.localEulerAngles = new Vector3(0,0,0);

			part.part_leftHand.parent = Level_Controller.player.position_leftHand;
			part.part_leftHand.localPosition = Vector3.zero;
			part.part_leftHand.localEulerAngles = new Vector3(0,0,0);

			part.part_rightForeLeg.parent = Level_Controller.player.position_rightForeLeg;
			part.part_rightForeLeg.localPosition = new Vector3(0,0,0);
			part.part_rightForeLeg.localEulerAngles = new Vector3(0,0,0);

			part.part_rightLeg.parent = Level_Controller.player.position_rightLeg;
			part.part_rightLeg.localPosition = new Vector3(0,0,0);
			part.part_rightLeg.localEulerAngles = new Vector3(0,0,0);

			part.part_rightFoot.parent = Level_Controller.player.position_rightFoot;
			part.part_rightFoot.localPosition = new Vector3(0,0,0);
			part.part_rightFoot.localEulerAngles = new Vector3(0,0,0);

			part.part_leftForeLeg.parent = Level_Controller.player.position_leftForeLeg;
			part.part_leftForeLeg.localPosition = new Vector3(0,0,0);
			part.part_leftForeLeg.localEulerAngles = new Vector3(0,0,0);

			part.part_leftLeg.parent = Level_Controller.player.position_leftLeg;
			part.part_leftLeg.localPosition = new Vector3(0,0,0);
			part.part_leftLeg.localEulerAngles = new Vector3(0,0,0);

			part.part_leftFoot.parent = Level_Controller.player.position_leftFoot;
			part.part_leftFoot.localPosition = new Vector3(0,0,0);
			part.part_leftFoot.localEulerAngles = new Vector3(0,0,0);
		}
		
		/// <summary>
		/// Builds the pose rig: one new empty object per segment under this component, then each
		/// collectible part reparented to a pivot with a fixed local offset. Each call creates a
		/// further set of objects.
		/// </summary>
		public void SetParts()
		{
			// Parented to this component's transform, keeping its world position, so it sits in
			// this event's hierarchy; Execution gives it its pose on its first frame.
			playerHead = new GameObject("PlayerHead").transform;
			playerHead.parent = this.transform;
			playerBody = new GameObject("PlayerBody").transform;
			playerBody.parent = this.transform;
			playerHip = new GameObject("PlayerHip").transform;
			playerHip.parent = this.transform;
			
			player_R_UpperArm = new GameObject("PlayerRightUpperArm").transform;
			player_R_UpperArm.parent = this.transform;
			player_R_Arm = new GameObject("PlayerRightArm").transform;
			player_R_Arm.parent = this.transform;
			player_R_Hand = new GameObject("PlayerRightHand").transform;
			player_R_Hand.parent = this.transform;
			
			player_L_UpperArm = new GameObject("PlayerLeftUpperArm").transform;
			player_L_UpperArm.parent = this.transform;
			player_L_Arm = new GameObject("PlayerLeftArm").transform;
			player_L_Arm.parent = this.transform;
			player_L_Hand = new GameObject("PlayerLeftHand").transform;
			player_L_Hand.parent = this.transform;
			
			player_R_UpperLeg = new GameObject("PlayerRightUpperLeg").transform;
			player_R_UpperLeg.parent = this.transform;
			player_R_Leg = new GameObject("PlayerRightLeg").transform;
			player_R_Leg.parent = this.transform;
			player_R_Foot = new GameObject("PlayerRightFoot").transform;
			player_R_Foot.parent = this.transform;
			
			player_L_UpperLeg = new GameObject("PlayerLeftUpperLeg").transform;
			player_L_UpperLeg.parent = this.transform;
			player_L_Leg = new GameObject("PlayerLeftLeg").transform;
			player_L_Leg.parent = this.transform;
			player_L_Foot = new GameObject("PlayerLeftFoot").transform;
			player_L_Foot.parent = this.transform;
			
			// Needs Level_Controller.player to exist; this is the same lookup ResetParts uses.
			CollectiblePart part = Level_Controller.player.part_character.GetComponent<CollectiblePart>();
			// Setting the parent before the local values makes the fixed offset and 90-degree X
			// turn relative to the pivot, so every later pivot move carries the part rigidly. The
			// same pattern repeats for each part.
			part.part_head.parent = playerHead;
			part.part_head.localPosition = new Vector3(-0.001945496F,-7.334984E-08F,-0.2044525F);
			part.part_head.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_upperBody.parent = playerBody;
			part.part_upperBody.localPosition = new Vector3(0.00778962F,-0.03888703F,-0.04970551F);
			part.part_upperBody.localEulerAngles= new Vector3(90F,0,0);
			
			part.part_lowerBody.parent = playerHip;
			part.part_lowerBody.localPosition = new Vector3(0,-0.08448793F,-0.105156F);
			part.part_lowerBody.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_rightForeArm.parent = player_R_UpperArm;
			part.part_rightForeArm.localPosition = new Vector3(-0.1195221F,0,0.06958008F);
			part.part_rightForeArm.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_rightArm.parent = player_R_Arm;
			part.part_rightArm.localPosition = new Vector3(-0.2528763F,1.073977E-07F,-0.03170004F);
			part.part_rightArm.localEulerAngles = new Vector3(90F,0,0);
			
			// The right hand is parented to the arm pivot, not the hand pivot, so it moves with
			// the arm markers; the left hand and both feet follow the same pattern.
			part.part_rightHand.parent = player_R_Arm;
			part.part_rightHand.localPosition = new Vector3(-0.04184723F,0.02904513F,-0.02706145F);
			part.part_rightHand.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftForeArm.parent = player_L_UpperArm;
			part.part_leftForeArm.localPosition = new Vector3(0.109787F,-0.0800018F,0.04866791F);
			part.part_leftForeArm.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftArm.parent = player_L_Arm;
			part.part_leftArm.localPosition = new Vector3(0.2392425F,-1.06277E-07F,-0.029091F);
			part.part_leftArm.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftHand.parent = player_L_Arm;
			part.part_leftHand.localPosition = new Vector3(0.03021239F,-8.371671E-09F,-0.0224991F);
			part.part_leftHand.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_rightForeLeg.parent = player_R_UpperLeg;
			part.part_rightForeLeg.localPosition = new Vector3(0.01081858F,-0.06472785F,0.09951779F);
			part.part_rightForeLeg.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_rightLeg.parent = player_R_Leg;
			part.part_rightLeg.localPosition = new Vector3(0,0.003562914F,0.1139221F);
			part.part_rightLeg.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_rightFoot.parent = player_R_Leg;
			part.part_rightFoot.localPosition = new Vector3(0,-0.0188446F,-0.08181764F);
			part.part_rightFoot.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftForeLeg.parent = player_L_UpperLeg;
			part.part_leftForeLeg.localPosition = new Vector3(-0.02257532F,-0.06118023F,0.0997543F);
			part.part_leftForeLeg.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftLeg.parent = player_L_Leg;
			part.part_leftLeg.localPosition = new Vector3(0,-1.340414E-08F,0.112442F);
			part.part_leftLeg.localEulerAngles = new Vector3(90F,0,0);
			
			part.part_leftFoot.parent = player_L_Leg;
			part.part_leftFoot.localPosition = new Vector3(-0.1222305F,-0.02622979F,-0.07812501F);
			part.part_leftFoot.localEulerAngles = new Vector3(90F,0,0);
		}
	}
}
