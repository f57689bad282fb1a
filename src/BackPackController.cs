using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scales the backpack open in the listed states and closed in all others, over openTime and
/// closeTime.
/// </summary>
public class BackPackController : MonoBehaviour {

	/// <summary>
	/// The open back pack states. Those are states in wich the seeker needs to open the back pack.
	/// </summary>
	public List<EnemyState> openBackPackStates;
	float openTime=0.1f;
	float closeTime=0.1f;
	private Enemy_CharacterController enemy;
	/// <summary>
	/// The scale of the backpack that top or back obbjects will use to aling themselves with the backpack.
	/// </summary>
	public AnimationCurve backpackScaleCurve;
	public float backPackScale;
	public Transform backpackTransform;

	private bool opening;
	private float timer;
	private EnemyState previousState;
	private float previousAmm=-1;
	private Enemy_CharacterController Enemy
	{
		get
		{
			if(enemy==null)
			{
				enemy=GetComponent<Enemy_CharacterController>();
			}
			return enemy;
		}
	}

	public void Open()
	{
		opening=true;
		// Rescales the timer so the same fraction carries over when the open and close durations
		// differ.
		timer=timer/closeTime*openTime;
	}

	public void Close()
	{
		opening=false;
		timer=timer/openTime*closeTime;
	}

	private void FixedUpdate()
	{
		if(Enemy)
		{
			if(!Enemy.currentState)
			{
				Close();
			}else
			{
				// Open or Close runs only on a state change; calling them each tick would keep
				// rescaling the timer.
				if(Enemy.currentState!=previousState)
				{
					
					if(!openBackPackStates.Contains(Enemy.currentState))
					{
						Close();
					}else
					{
						Open();
					}
					previousState=Enemy.currentState;
				}
				
				if(opening)
				{
					timer+=Time.deltaTime*Enemy.speedFactor;
					timer=Mathf.Clamp(timer,0,openTime);
				}else
				{
					timer-=Time.deltaTime*Enemy.speedFactor;
					timer=Mathf.Clamp(timer,0,closeTime);
				}
			}
		}
	}
	
	private void Update()
	{
		if(Enemy)
		{
			// Fraction open, 0 to 1; the curve maps it to the scale.
			float amm=Mathf.Clamp01((opening?timer/openTime:timer/closeTime));
			if(backpackTransform)
			{
				// Transforms are only written when the fraction changed.
				if(amm!=previousAmm)
				{
					backpackTransform.localScale=Vector3.one*backpackScaleCurve.Evaluate(amm)*backPackScale;
					// Raised by half its height so the backpack grows from its base.
					backpackTransform.localPosition=new Vector3(0,backpackTransform.localScale.y*0.5f,0);
					previousAmm=amm;
				}
			}
		}else if(!LevelLoader.IsCurrentLevelPlayable)
		{
			backpackTransform.localScale=Vector3.one;
			backpackTransform.localPosition=Vector3.zero;
		}
	}
}
