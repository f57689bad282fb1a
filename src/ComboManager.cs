/*
 * Chooses a character's next state from its input and converts combo queries between text and
 * per-frame input flags. CheckStateInput takes each candidate state in turn and decides whether it
 * may cancel the current state, using fixed rules, a flag set or an explicit list. It then asks
 * GameInput whether the input buffer fits that candidate and keeps the best match. InputQuery
 * keeps a string and an InputBeat array in step, and rebuilds one form whenever the other is set.
 * InputBeat holds pressed and paused flags for one frame and caches the button arrays built from
 * them, keyed by a bitmask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ComboManager : MonoBehaviour
{
	static public SortedList<int, CharacterState> stateTable;		//Stores all the states a controller has to do.
	
	//Layout for reading combo files.
	static public InputQuery[,] comboMatrix;      //Query to check if an input leads to an action

	static public InputQuery[,] ReadComboMatrix (string filename)
	{
		return null;
	}
	
	//Save a given matrix to the default file.
	static public void SaveComboMatrix (InputQuery[,] matrix, string filename)
	{
	}

	/// <summary>
	/// Returns previouslySelectedState unless a candidate both may cancel currentState and matches
	/// the buffer. Candidates are tested in array order and a match replaces the selection only
	/// when its StateType number is strictly greater, so on a tie the earlier pick stays. For
	/// example, with WALK current and RUN matching from an empty selection, RUN is chosen; a later
	/// BLOCK match then wins only if (int)BLOCK &gt; (int)RUN.
	/// </summary>
	public static CharacterState CheckStateInput(CharacterState currentState, CharacterState previouslySelectedState, CharacterState[] statesToCheckFor)
	{
		// Without a current state no cancel rule can be evaluated, so the incoming selection is
		// passed straight back.
		if (!currentState)
		{
			return previouslySelectedState;
		}
		
		// Seeding with the previous selection means a new candidate must outrank whatever was
		// already chosen before this call.
		CharacterState selectedState = previouslySelectedState;
		//Check against all the characters possible states, to see if any are querying.
		for (int j = 0; j < statesToCheckFor.Length; j++)
		{
			// Entries are dereferenced immediately, so statesToCheckFor must hold no null entries.
			CharacterState tempState = statesToCheckFor[j];
			//All conditions that cHECK
			bool query = false;

			//Automatic cancels. 
			if (tempState.useDefaultCancels)
			{
				//Check from current state to see if automatically cancelled.
				//Basic Walks/Runs
				if (tempState.stateType == CharacterState.StateType.RUN && currentState.stateType == CharacterState.StateType.WALK)
				{query = true;}
				//Basic Blocks
				if (tempState.stateType == CharacterState.StateType.BLOCK && currentState.stateType == CharacterState.StateType.WALK)
				{query = true;}
				//Basic Attacks
				//Soft Ground
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_START && currentState.stateType == CharacterState.StateType.WALK)
				{query = true;}
				// Ground strings run START, MIDDLE, END; MIDDLE opens only from START and END only
				// from MIDDLE, so a hit cannot be skipped.
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE && currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_START)
				{query = true;}
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_END && currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE)
				{query = true;}
				//Hard Ground
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_START && currentState.stateType == CharacterState.StateType.WALK)
				{query = true;}
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE && currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_START)
				{query = true;}
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_END && currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE)
				{query = true;}
				//Basic Evade
				if (tempState.stateType == CharacterState.StateType.EVADE)
				{
					// Evade may start from FALL_RECOVERY, which the jump list below leaves out.
					if (currentState.stateType == CharacterState.StateType.BLOCK || 
					    currentState.stateType == CharacterState.StateType.WALK ||
					    currentState.stateType == CharacterState.StateType.RUN ||
					    currentState.stateType == CharacterState.StateType.FALL_RECOVERY || 
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_START || 
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE || 
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_END ||
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_START || 
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE || 
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_END)
					{
						query = true;
					}
				}
				//Basic Jump
				if (tempState.stateType == CharacterState.StateType.JUMP)
				{
					if (currentState.stateType == CharacterState.StateType.BLOCK || 
					    currentState.stateType == CharacterState.StateType.WALK ||
					    currentState.stateType == CharacterState.StateType.RUN ||
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_START || 
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_MIDDLE || 
					    currentState.stateType == CharacterState.StateType.SOFT_ATTACK_GROUND_END ||
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_START || 
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_MIDDLE || 
					    currentState.stateType == CharacterState.StateType.HARD_ATTACK_GROUND_END)
					{
						query = true;
					}
				}
				//Running Jump
				if (tempState.stateType == CharacterState.StateType.RUNNING_JUMP
				    && currentState.stateType == CharacterState.StateType.RUN)
				{query = true;}
				//Double Jump
				if (tempState.stateType == CharacterState.StateType.DOUBLE_JUMP)
				{
					// A double jump needs an airborne current state: JUMP, FALL or RUNNING_JUMP.
					if (currentState.stateType == CharacterState.StateType.JUMP || 
					    currentState.stateType == CharacterState.StateType.FALL ||
					    currentState.stateType == CharacterState.StateType.RUNNING_JUMP)
					{
						query = true;
					}
				}
				//Air Attacks
				//Soft
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_AIR_START)
				{
					// Air attacks open from any airborne state, DOUBLE_JUMP included, while their
					// MIDDLE and END steps chain only from the step before.
					if (currentState.stateType == CharacterState.StateType.JUMP || 
					    currentState.stateType == CharacterState.StateType.FALL || 
					    currentState.stateType == CharacterState.StateType.RUNNING_JUMP ||
					    currentState.stateType == CharacterState.StateType.DOUBLE_JUMP)
					{
						query = true;
					}
				}
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_AIR_MIDDLE && currentState.stateType == CharacterState.StateType.SOFT_ATTACK_AIR_START)
				{query = true;}
				if (tempState.stateType == CharacterState.StateType.SOFT_ATTACK_AIR_END && currentState.stateType == CharacterState.StateType.SOFT_ATTACK_AIR_MIDDLE)
				{query = true;}
				//Hard
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_AIR_START)
				{
					if (currentState.stateType == CharacterState.StateType.JUMP || 
					    currentState.stateType == CharacterState.StateType.FALL || 
					    currentState.stateType == CharacterState.StateType.RUNNING_JUMP ||
					    currentState.stateType == CharacterState.StateType.DOUBLE_JUMP)
					{
						query = true;
					}
				}
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_AIR_MIDDLE && currentState.stateType == CharacterState.StateType.HARD_ATTACK_AIR_START)
				{query = true;}
				if (tempState.stateType == CharacterState.StateType.HARD_ATTACK_AIR_END && currentState.stateType == CharacterState.StateType.HARD_ATTACK_AIR_MIDDLE)
				{query = true;}
			}

			//If this state cancels from the state type condition.
			if (tempState && FlagsHelper.IsSet<CharacterState.StateType>(tempState.stateTypesCancelsFrom, currentState.stateType))
			{
				// This check and the explicit list below run whether or not useDefaultCancels is
				// set, so they add cancel routes on top of the fixed rules.
				query = true;
			}
			//If statesCancelsFrom is set, check against the state.
			for (int i = 0; i < tempState.statesCancelsFrom.Length; i++)
			{
				// Matching uses == against the current state object, so another state that only
				// shares its type does not count.
				CharacterState curCancel = tempState.statesCancelsFrom[i];
				//If the state in question is set to be cancelled from the current state, then query = true;
				if (curCancel == currentState)
				{
					query = true;
				}
			}
			//Check the query input against the input buffer to see if it fits.
			if (query && GameInput.CheckBufferAgainsState(tempState))
			{
				// This is where the strict greater-than ordering on StateType numbers picks
				// between matches.
				if (!selectedState || (int)selectedState.stateType < (int)tempState.stateType)
				{
					//Check if this state doesn't have it's main script, and if so select it.
					if (tempState.CheckSet())
					{
						// When CheckSet fails, the alternative is taken without its own type being
						// compared. If no alternative is set, the selection stays unchanged.
						selectedState = tempState;
					}
					//If the alternative have been set, and is usable, then change to it instead. 
					else if (tempState.alternativeState)
					{
						selectedState = tempState.alternativeState;
					}
				}
			}
		}
		// This is either the untouched previous selection or the last candidate that won the
		// comparison.
		return selectedState;
	}
}

/// <summary>
/// A combo query in two forms. In the text form '*' separates frames and '+' separates inputs
/// within a frame, so "direction+attack1*attack1" gives two beats.
/// </summary>
public class InputQuery
{
	//Creates a new InputQuery based on inputing a string value.
	public InputQuery(string input)
	{
		// The string must be stored first because SetBeatsFromString reads toQueryString. A null
		// input fails at Split.
		toQueryString = input;
		SetBeatsFromString();
	}
	//Returns a string representation of the input.
	public string GetString()
	{
		return toQueryString;
	}
	//Sets the entire query with a string.
	public void SetString(string s)
	{
		toQueryString = s;
		SetBeatsFromString();
	}
	//Returns the current beats.
	public InputBeat[] GetInputBeats()
	{
		// The internal array itself is returned. Edits to its beats do not refresh the string
		// until SetInputBeats or SetStringFromBeats runs.
		return toQuery;
	}
	//Sets the beats with an array of beats.
	public void SetInputBeats(InputBeat[] beats)
	{
		// The array is kept as given, and every element must be non-null because
		// SetStringFromBeats reads each one.
		toQuery = beats;
		SetStringFromBeats();
	}
	//Sets the Beats from a string.
	public void SetBeatsFromString()
	{
		//Delimiter between the InputQueries
		string[] stringsPerFrame = toQueryString.Split(new char[] {'*'}, StringSplitOptions.RemoveEmptyEntries);
		// RemoveEmptyEntries drops blank frames, so "jump**evade" yields two beats and an empty
		// string yields none.
		toQuery = new InputBeat[stringsPerFrame.Length];
		//Separate the string into individual inputs.
		for (int i = 0; i < stringsPerFrame.Length; i ++)
		{
			//Create a new InputBeat for processing each frame.
			InputBeat input = new InputBeat();
			//Deconstruct the query into it's individual inputs.
			string[] tempSplitQuery = stringsPerFrame[i].Split(new char[] {'+'}, StringSplitOptions.RemoveEmptyEntries);
			//Check what each input request is.
			foreach (string curInput in tempSplitQuery)
			{
				// Tokens must match exactly, case included. Unknown tokens are skipped and a
				// repeated token just sets the same flag again. No token sets the cameraAction
				// flags.
				switch (curInput)
				{
				//Jump pressed
				case "jump":
					input.jumpPressed = true;
					break;
				//Jump paused
				case "pause_jump":
					input.jumpPaused = true;
					break;
				//Direction paused
				case "pause_direction":
					input.directionPaused = true;
					break;
				//direction pressed
				case "direction":
					input.directionPressed = true;
					break;
				case "pause_evade":
		            input.evadePaused = true;
					break;
				case "evade":
		            input.evadePressed = true;
					break;
				case "pause_attack1":
		            input.attack1Paused = true;
					break;
				case "attack1":
					input.attack1Pressed = true;
					break;
				case "pause_attack2":
		            input.attack2Paused = true;
					break;
				case "attack2":
					input.attack2Pressed = true;
					break;
				case "leftTrigger":
					input.leftTriggerPressed = true;
					break;
				case "pause_leftTrigger":
					input.leftTriggerPaused = true;
					break;
				case "rightTrigger":
					input.rightTriggerPressed = true;
					break;
				case "pause_rightTrigger":
					input.rightTriggerPaused = true;
					break;
				case "run":
					input.specialRunPressed = true;
					break;
				case "pause_run":
					input.specialRunPaused = true;
					break;
				}
			}
			// Each frame gets a fresh beat, so flags never carry over from the previous frame.
			toQuery[i] = input;
		}
	}
	//Sets the String representation from the current inputs.
	public void SetStringFromBeats()
	{
		//Parse the InputBeats into usable text.
		string stringInit = string.Empty;
		
		// Tokens are written in the fixed order of the checks below, not in their original order.
		// Parsing "attack1+jump" and writing it back gives "jump+attack1". A beat with no flags
		// leaves an empty segment, as in "jump**evade". The cameraAction flags are not written.
		for (int i = 0; i < toQuery.Length; i ++)
		{
			// firstInput puts '+' before every token in a beat except its first.
			bool firstInput = true;
			//2 frames == 2 string;
			if (i > 0)
			{
				// '*' goes before every beat except the first, so there is no leading or trailing
				// separator.
				stringInit += "*";
			}
			
			//The following is just a clunky way to save the string.
			//jumpPressed
			if (toQuery[i].jumpPressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "jump";
			}
			//jumpPaused
			if (toQuery[i].jumpPaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_jump";
			}
			//directionPaused
			if (toQuery[i].directionPaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_direction";
			}
			//directionPressed
			if (toQuery[i].directionPressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "direction";
			}
			if (toQuery[i].evadePaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_evade";
			}
			if (toQuery[i].evadePressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "evade";
			}
			if (toQuery[i].attack1Paused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_attack1";
			}
			if (toQuery[i].attack1Pressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "attack1";
			}
			if (toQuery[i].attack2Paused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_attack2";
			}
			if (toQuery[i].attack2Pressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "attack2";
			}
			if (toQuery[i].leftTriggerPressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "leftTrigger";
			}
			if (toQuery[i].leftTriggerPaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_leftTrigger";
			}
			if (toQuery[i].rightTriggerPressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "rightTrigger";
			}
			if (toQuery[i].rightTriggerPaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_rightTrigger";
			}
			if (toQuery[i].specialRunPressed)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "run";
			}
			if (toQuery[i].specialRunPaused)
			{
				if (firstInput) {firstInput = false;}
				else {stringInit += "+";}
				stringInit += "pause_run";
			}
		}
		
		// The string is replaced only after the whole text is built.
		toQueryString = stringInit;
	}

	//The raw input beats for comparison.
	InputBeat[] toQuery;		//The instructions to execute the given action

	//The string that represents the query.
	string toQueryString;
}

/// <summary>
/// Per-frame input request. Each flag pair separates a pressed requirement from a paused one.
/// </summary>
[Serializable]
public class InputBeat
{
	public bool jumpPressed;
	public bool jumpPaused;
	public bool evadePressed;
	public bool evadePaused;
	public bool attack1Pressed;
	public bool attack1Paused;
	public bool attack2Pressed;
	public bool attack2Paused;
	public bool directionPressed;
	public bool directionPaused;
	public bool leftTriggerPressed;
	public bool leftTriggerPaused;
	public bool rightTriggerPressed;
	public bool rightTriggerPaused;
	public bool specialRunPressed;
	public bool specialRunPaused;
	public bool cameraActionPressed;
	public bool cameraActionPaused;

	//Active/Paused dictionaries, so that you aren't creating new array instances every frame.
	Dictionary<short, InputButton[]> activeControls = new Dictionary<short, InputButton[]>();
	/// <summary>
	/// Both caches map a flag bitmask to the button array built for it. With eight bits, each holds
	/// at most 256 entries.
	/// </summary>
	Dictionary<short, InputButton[]> pausedControls = new Dictionary<short, InputButton[]>();

	/// <summary>
	/// Copies all eighteen flags. The copy starts with its own empty caches.
	/// </summary>
	public InputBeat (InputBeat input)
	{
		this.jumpPressed = input.jumpPressed;
		this.jumpPaused = input.jumpPaused;
		this.evadePressed = input.evadePressed;
		this.evadePaused = input.evadePaused;
		this.attack1Pressed = input.attack1Pressed;
		this.attack1Paused = input.attack1Paused;
		this.attack2Pressed = input.attack2Pressed;
		this.attack2Paused = input.attack2Paused;
		this.directionPressed = input.directionPressed;
		this.directionPaused = input.directionPaused;
		this.leftTriggerPressed = input.leftTriggerPressed;
		this.leftTriggerPaused = input.leftTriggerPaused;
		this.rightTriggerPressed = input.rightTriggerPressed;
		this.rightTriggerPaused = input.rightTriggerPaused;
		this.specialRunPressed = input.specialRunPressed;
		this.specialRunPaused = input.specialRunPaused;
		this.cameraActionPressed = input.cameraActionPressed;
		this.cameraActionPaused = input.cameraActionPaused;
	}

	/// <summary>
	/// All flags start false, which yields empty button arrays.
	/// </summary>
	public InputBeat ()
	{

	}

	/// <summary>
	/// Bits are jump 1, evade 2, attack1 4, attack2 8, leftTrigger 16, rightTrigger 32, run 64 and
	/// camera 128. Jump plus attack2 gives 9. The first request for a mask builds and stores the
	/// array, and later requests return that same instance, so callers must not modify it. The
	/// direction flags take no part.
	/// </summary>
	public InputButton[] ActiveControls
	{
		get
		{ 
			short activeHash = 0;
			if (jumpPressed)
			{ activeHash += 1;}
			if (evadePressed)
			{ activeHash += 2;}
			if (attack1Pressed)
			{ activeHash += 4;}
			if (attack2Pressed)
			{ activeHash += 8;}
			if (leftTriggerPressed)
			{ activeHash += 16;}
			if (rightTriggerPressed)
			{ activeHash += 32;}
			if (specialRunPressed)
			{ activeHash += 64;}
			if (cameraActionPressed)
			{ activeHash += 128;}

			// Because the flags are public and can change, the key is recomputed on every read.
			if (!activeControls.ContainsKey (activeHash))
			{
				activeControls.Add(activeHash, CreateActiveControls());
			}
			return activeControls[activeHash];
		}
	}

	/// <summary>
	/// Buttons are added in the same order as the bits, one per set pressed flag.
	/// </summary>
	InputButton[] CreateActiveControls()
	{
		List<InputButton> activeControls = new List<InputButton>();
		if (jumpPressed)
		{ activeControls.Add(InputButton.Jump);}
		if (evadePressed)
		{ activeControls.Add(InputButton.Evade);}
		if (attack1Pressed)
		{ activeControls.Add(InputButton.AttackSoft);}
		if (attack2Pressed)
		{ activeControls.Add(InputButton.AttackHard);}
		if (leftTriggerPressed)
		{ activeControls.Add(InputButton.WeaponLeft);}
		if (rightTriggerPressed)
		{ activeControls.Add(InputButton.WeaponRight);}
		if (specialRunPressed)
		{ activeControls.Add(InputButton.Run);}
		if (cameraActionPressed)
		{ activeControls.Add(InputButton.CameraAction);}
		return activeControls.ToArray();
	}

	/// <summary>
	/// Uses the same bit values as ActiveControls, but over the paused flags and with its own
	/// cache.
	/// </summary>
	public InputButton[] PausedControls
	{
		get
		{ 
			short pausedHash = 0;

			if (jumpPaused)
			{ pausedHash += 1;}
			if (evadePaused)
			{ pausedHash += 2;}
			if (attack1Paused)
			{ pausedHash += 4;}
			if (attack2Paused)
			{ pausedHash += 8;}
			if (leftTriggerPaused)
			{ pausedHash += 16;}
			if (rightTriggerPaused)
			{ pausedHash += 32;}
			if (specialRunPaused)
			{ pausedHash += 64;}
			if (cameraActionPaused)
			{ pausedHash += 128;}
			
			// Building the array only once per mask avoids allocating a new array on repeated
			// reads.
			if (!pausedControls.ContainsKey (pausedHash))
			{
				pausedControls.Add(pausedHash, CreatePausedControls());
			}
			return pausedControls[pausedHash];
		}
	}

	/// <summary>
	/// Mirrors CreateActiveControls for the paused flags, in the same button order.
	/// </summary>
	InputButton[] CreatePausedControls()
	{
		List<InputButton> pausedControls = new List<InputButton>();
		if (jumpPaused)
		{ pausedControls.Add(InputButton.Jump);}
		if (evadePaused)
		{ pausedControls.Add(InputButton.Evade);}
		if (attack1Paused)
		{ pausedControls.Add(InputButton.AttackSoft);}
		if (attack2Paused)
		{ pausedControls.Add(InputButton.AttackHard);}
		if (leftTriggerPaused)
		{ pausedControls.Add(InputButton.WeaponLeft);}
		if (rightTriggerPaused)
		{ pausedControls.Add(InputButton.WeaponRight);}
		if (specialRunPaused)
		{ pausedControls.Add(InputButton.Run);}
		if (cameraActionPaused)
		{ pausedControls.Add(InputButton.CameraAction);}
		return pausedControls.ToArray();
	}
}
