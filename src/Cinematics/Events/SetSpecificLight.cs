/*
 * Writes amount straight into currentIntensity of an assigned Room_Lights, without the
 * Level_Controller.ForceLights call that the curve-driven light events make.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Sequence/Event: Set Specific Light")]
class SetSpecificLight :EventBehaviour  {

	public Room_Lights lights;
	public float amount;
	
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run()
	{
		lights.currentIntensity = amount;
	}
}
}
