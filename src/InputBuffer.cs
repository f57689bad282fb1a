/*
 * Keeps, for each tracked button, the real time until which its latest press stays valid, so a
 * move can still be matched shortly after its input. Update should run once per frame: it stamps
 * fresh presses through Activate. Active and Simultaneous then read those expiry times, and
 * CheckBeat combines them to test an InputBeat's required and forbidden buttons. Clear zeroes
 * every entry so that no press counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputBuffer
{
	/// <summary>
	/// Seconds of real time that a press stays buffered after Activate.
	/// </summary>
	public float Length = 0.3f;
	/// <summary>
	/// Presses count as together when their expiry times differ by less than this; with 0.2,
	/// presses expiring at 10.0 and 10.15 match.
	/// </summary>
	public float simultaneousTime = 0.2f;
	
	/// <summary>
	/// Keys are InputButton values cast to int. Only buttons added in the constructor can be
	/// queried, since the indexer throws KeyNotFoundException for any other key.
	/// </summary>
	public Dictionary<int, float> buffer = new Dictionary<int, float>();
	
	public InputBuffer ()
	{
		buffer = new Dictionary<int, float>();
		buffer.Add((int)InputButton.AttackSoft, 0.0f);
		buffer.Add((int)InputButton.AttackHard, 0.0f);
		buffer.Add((int)InputButton.WeaponCentre, 0.0f);
		buffer.Add((int)InputButton.Run, 0.0f);
		
		buffer.Add((int)InputButton.Forward, 0.0f);
		buffer.Add((int)InputButton.Backward, 0.0f);
		buffer.Add((int)InputButton.Left, 0.0f);
		buffer.Add((int)InputButton.Right, 0.0f);
		buffer.Add((int)InputButton.Jump, 0.0f);
		buffer.Add((int)InputButton.Evade, 0.0f);
		
		buffer.Add((int)InputButton.WeaponLeft, 0.0f);
		buffer.Add((int)InputButton.WeaponRight, 0.0f);
		
		buffer.Add((int)InputButton.CameraAction, 0.0f);
	}

	public void Clear()
	{
		buffer[(int)InputButton.AttackSoft] = 0.0f;
		buffer[(int)InputButton.AttackHard] = 0.0f;
		buffer[(int)InputButton.WeaponCentre] = 0.0f;
		buffer[(int)InputButton.Run] = 0.0f;

		buffer[(int)InputButton.Forward] = 0.0f;
		buffer[(int)InputButton.Backward] = 0.0f;
		buffer[(int)InputButton.Left] = 0.0f;
		buffer[(int)InputButton.Right] = 0.0f;
		buffer[(int)InputButton.Jump] = 0.0f;
		buffer[(int)InputButton.Evade] = 0.0f;

		buffer[(int)InputButton.WeaponLeft] = 0.0f;
		buffer[(int)InputButton.WeaponRight] = 0.0f;

		buffer[(int)InputButton.CameraAction] = 0.0f;
	}
	
	public bool Active(InputButton control)
	{
		// Uses realtimeSinceStartup, so buffered presses expire even while the time scale is zero.
		return buffer[(int)control] > Time.realtimeSinceStartup;
	}
	
	public bool Simultaneous(InputButton control, float time)
	{
		
		// Comparing expiry times is the same as comparing press times, because every entry adds
		// the same Length.
		return Mathf.Abs(buffer[(int)control] - time) < simultaneousTime && buffer[(int)control] > Time.realtimeSinceStartup;
	}
	public void Activate(InputButton control)
	{
		// A repeated press overwrites the expiry, so it restarts the window rather than stacking.
		buffer[(int)control] = Time.realtimeSinceStartup + Length;
	}
	
	public void Update()
	{
        if (GameInput.WasPressed(InputButton.Jump))
        {
            Activate(InputButton.Jump);
        }
        if (GameInput.WasPressed(InputButton.Evade))
        {
            Activate(InputButton.Evade);
        }
        
        if (GameInput.WasPressed(InputButton.AttackSoft))
        {
            Activate(InputButton.AttackSoft);
        }
        if (GameInput.WasPressed(InputButton.AttackHard))
        {
            Activate(InputButton.AttackHard);
        }

        if (GameInput.WasPressed(InputButton.Forward))
        {
            Activate(InputButton.Forward);
        }
        if (GameInput.WasPressed(InputButton.Backward))
        {
            Activate(InputButton.Backward);
        }
        if (GameInput.WasPressed(InputButton.Left))
        {
            Activate(InputButton.Left);
        }
        if (GameInput.WasPressed(InputButton.Right))
        {
            Activate(InputButton.Right);
        }

        if (GameInput.WasPressed(InputButton.WeaponLeft))
        {
            Activate(InputButton.WeaponLeft);
        }
        if (GameInput.WasPressed(InputButton.WeaponCentre))
        {
            Activate(InputButton.WeaponCentre);
        }
        if (GameInput.WasPressed(InputButton.WeaponRight))
        {
            Activate(InputButton.WeaponRight);
        }

	    if (GameInput.WasPressed(InputButton.Run))
	    {
		    Activate(InputButton.Run);
	    }

        if (GameInput.WasPressed(InputButton.CameraAction))
        {
            Activate(InputButton.CameraAction);
        }

	}
	
	public bool CheckBeat(InputBeat beat)
	{
		
		InputButton[] activeList = beat.ActiveControls;
		InputButton[] pausedList = beat.PausedControls;
		// Holds the first active control's expiry time. Zero means no control was checked, so a
		// beat with an empty active list keeps it at zero.
		float time = 0;
		
		for (int j = 0; j < activeList.Length; j++)
		{
			if (!Active(activeList[j]))
				return false;
			if (time == 0.0f)
			{
				time = buffer[(int)activeList[j]];
			}
			else
			{
				if (!Simultaneous(activeList[j], time))
				{
					return false;
				}
			}
			
		}
		if (time == 0.0f)
		{
			// With no active controls, any direction still inside its window satisfies the
			// directional requirement.
			if (beat.directionPressed && !Active(InputButton.Forward) && !Active(InputButton.Backward) && !Active(InputButton.Left) && !Active(InputButton.Right))
				return false;
		}
		else
		{
			// Otherwise a direction must have been pressed within simultaneousTime of the first
			// active control.
			if (beat.directionPressed && !Simultaneous(InputButton.Forward, time) && !Simultaneous(InputButton.Backward, time) && !Simultaneous(InputButton.Left, time) && !Simultaneous(InputButton.Right, time))
				return false;
		}
		
		for (int i = 0; i < pausedList.Length; i++)
		{
			// Any forbidden control still in its window fails the beat.
			if (Active(pausedList[i]))
				return false;
		}
		
		if (beat.directionPaused)
		{
			if (Active(InputButton.Forward) || Active(InputButton.Backward) || Active(InputButton.Left) || Active(InputButton.Right))
				return false;
		}
		
		return true;
	}
	
}
