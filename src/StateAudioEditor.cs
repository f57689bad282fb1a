/*
 * An edit-mode component that loads start, looping and end sound settings for one part in one
 * state and copies them onto the linked CharacterState or EnemyState. It reads a text file under
 * Application.dataPath/PartSounds named from the part and state strings. Each of the three
 * settings takes eight consecutive lines. OnValidate reloads on every inspector change, and
 * DoUpdate refreshes the part and state names and resizes each clip array to its numberClips
 * count.
 */
using UnityEngine; 
using System.Collections.Generic;
using System.IO;
using System;
using QuavoVio.Extensions;



[ExecuteInEditMode()]
public class StateAudioEditor : MonoBehaviour {

	[System.Serializable]
	public class StateAudioSetting {

		public bool enabled;
		public int numberClips;
		public AudioClip[] clipsToChooseFrom;
		public bool loop;
		public float volume = 1;
		public float pitchShift;
		public float volumeShift;
		public float delayRatio;

		/// <summary>
		/// A pitchShift of 0.1 gives a pitch between 0.9 and 1.1.
		/// </summary>
		public float RandomPitch{ get{return 1+ UnityEngine.Random.Range(-pitchShift,pitchShift); } }

		/// <summary>
		/// A volume of 0.8 with volumeShift 0.25 gives between 0.6 and 1.0.
		/// </summary>
		public float RandomVolume{ get{return volume* (1+ UnityEngine.Random.Range(-this.volumeShift,this.volumeShift)); } }

		/// <summary>
		/// Ratios of 0.01 or less count as no delay.
		/// </summary>
		public bool PlaysDelayed{get{return this.delayRatio > .01f;}}

		public override bool Equals(object obj){
			if(obj is StateAudioSetting){
				return Equals((StateAudioSetting)obj);
			}else{
				return false;
			}
		}

		/// <summary>
		/// Both settings need non-null clip arrays. Clips are compared slot by slot, and floats are
		/// treated as equal within 0.0001.
		/// </summary>
		public bool Equals(StateAudioSetting other){
			if(
				this.enabled == other.enabled &&
				this.numberClips == other.numberClips &&
				this.clipsToChooseFrom.Length == other.clipsToChooseFrom.Length &&
				this.loop == other.loop &&
				Mathf.Abs(this.volume - other.volume) < .0001f &&
				Mathf.Abs(this.pitchShift-other.pitchShift) <.0001f &&
				Mathf.Abs(this.volumeShift - other.volumeShift) < .0001f &&
				Mathf.Abs(this.delayRatio - other.delayRatio) < .0001f
				){
				for(int ii = 0; ii < this.clipsToChooseFrom.Length; ii ++){
					if(this.clipsToChooseFrom[ii] != other.clipsToChooseFrom[ii]){
						return false;
					}
				}
				return true;
			}else{
				return false;
			}
		}

		public override int GetHashCode(){
			var tuple = new Extensions.HashCode.Tuple<bool,AudioClip[],bool,float,float,float,float>(
				this.enabled,
				this.clipsToChooseFrom,
				this.loop,
				this.volume,
				this.pitchShift,
				this.volumeShift,
				this.delayRatio
				);

			return tuple.GetHashCode();
		}
	}
	public CharacterState charState;
	public EnemyState enemyState;

	public bool isEnemy;

	public string state = "sampleState";
	public string part = "samplePart";

	public StateAudioSetting StartAudio;
	public StateAudioSetting LoopingAudio;
	public StateAudioSetting EndAudio;

	/// <summary>
	/// Any inspector edit reloads from the file when it exists, so file contents overwrite settings
	/// edited by hand.
	/// </summary>
	void OnValidate(){
		Load ();
	}


	/// <summary>
	/// The state name comes from the linked state's uniqueName and the part name from this
	/// GameObject's name, and together they choose the file Load reads.
	/// </summary>
	public void DoUpdate(){
		if (!isEnemy && charState) {
			this.state = this.charState.uniqueName;
		}
		if(isEnemy && enemyState){
			this.state = this.enemyState.uniqueName;
		}

		this.part = this.gameObject.name;

		if (this.StartAudio != null){

			// Resizing keeps the leading clips. With numberClips 3 and 5 clips, the first 3 stay;
			// with numberClips 4 and 2 clips, the last two slots are left null.
			if (this.StartAudio.clipsToChooseFrom != null && this.StartAudio.numberClips != this.StartAudio.clipsToChooseFrom.Length) {
				AudioClip[] newClips = new AudioClip[this.StartAudio.numberClips];
				for (int ii=0; ii<this.StartAudio.numberClips; ii++) {
					if (ii < this.StartAudio.clipsToChooseFrom.Length) {
						newClips[ii] = this.StartAudio.clipsToChooseFrom[ii];
					}
				}
				
				this.StartAudio.clipsToChooseFrom = newClips;
			}
		}
		
		if (this.LoopingAudio != null) {
			if (this.LoopingAudio.numberClips != this.LoopingAudio.clipsToChooseFrom.Length) {
				
				AudioClip[] newClips = new AudioClip[this.LoopingAudio.numberClips];
				for (int ii=0; ii<this.LoopingAudio.numberClips; ii++) {
					if (ii < LoopingAudio.clipsToChooseFrom.Length) {
						newClips [ii] = this.LoopingAudio.clipsToChooseFrom [ii];
					}
				}
				
				this.LoopingAudio.clipsToChooseFrom = newClips;
				
			}
		}
		
		if (this.EndAudio != null) {
			if (this.EndAudio.numberClips != this.EndAudio.clipsToChooseFrom.Length) {
				
				AudioClip[] newClips = new AudioClip[this.EndAudio.numberClips];
				for (int ii=0; ii<this.EndAudio.numberClips; ii++) {
					if (ii < this.EndAudio.clipsToChooseFrom.Length) {
						newClips [ii] = this.EndAudio.clipsToChooseFrom [ii];
					}
				}
				
				this.EndAudio.clipsToChooseFrom = newClips;
				
			}
		}
		
		

	}


	public void Load(){
		// Part "Arm" and state "Idle" read PartSounds/Arm_Idle.stt. If the file is absent, nothing
		// changes.
		if (File.Exists(Application.dataPath+"/PartSounds/"+part+"_"+state+".stt")) {
			string data = string.Empty;
			using (StreamReader sr = new StreamReader(Application.dataPath + "/PartSounds/" + part + "_" + state + ".stt")) {
				data = sr.ReadToEnd();
			}
			// Empty lines are kept because each value is found by its line position.
			string[] splitData = data.Split(new string[]{"\n" , "\r\n"} , StringSplitOptions.None);

			string[] remainder;
			
			// The settings are read in order, start, looping and end, each taking the next eight
			// lines.
			DeserializeSetting(splitData, ref this.StartAudio, out remainder);


			DeserializeSetting(remainder, ref this.LoopingAudio, out remainder);


			DeserializeSetting(remainder, ref this.EndAudio, out remainder);

			SetStateVars();
			
		}
	}

	private void DeserializeSetting(string[] source, ref StateAudioSetting setting, out string[] remainder){
		var enabled = false;
		var availableClips = new List<AudioClip>();
		var loop = false;
		var vol = 1.0f;
		var pitchShift = 0.0f;
		var volShift = 0.0f;
		var ratio = 0.0f;
		
		// Read audio data from source
		enabled = bool.Parse( source[0] );
		
		// Found files
		var audioFiles = source[1].Split( new [] { ' ' } , StringSplitOptions.RemoveEmptyEntries );
		// Starting at 1 skips the list's leading token. Names that fail to load are dropped.
		for (int i = 1; i < audioFiles.Length; ++i) {
			
			var clip = Resources.Load<AudioClip>( "Sounds/AudioFiles/" + audioFiles[i] );
			if (clip != null) {
				availableClips.Add( clip );
			}
		}

		loop = bool.Parse( source[2] );

		if (!string.IsNullOrEmpty(source[3])) {
            var split = source[3].Split( new [] { ' ' } , StringSplitOptions.None );
			// Only a line with exactly three tokens is applied; otherwise all three values stay 0.
			if (split.Length == 3) {
				pitchShift = float.Parse( split[0] );
				volShift = float.Parse( split[1] );
				ratio = float.Parse( split[2] );
			}
		}
		
		vol = float.Parse( source[7] );
		
		// Create the created setting
		setting.enabled = enabled;
		setting.clipsToChooseFrom = availableClips.ToArray();
		// numberClips counts only the clips that loaded, so it matches the new array length.
		setting.numberClips = availableClips.Count;
		setting.loop = loop;
		setting.volume = vol;
		setting.pitchShift = pitchShift;
		setting.volumeShift = volShift;
		setting.delayRatio =  ratio;
		
		// Return remainder of source
        remainder = source.SliceToEnd( 8 );
	}

	/// <summary>
	/// The state objects receive these same setting instances, since StateAudioSetting is a class,
	/// so later edits here also change the state's settings. The enemy branch requires enemyState
	/// to be set.
	/// </summary>
	public void SetStateVars(){
		if (!this.isEnemy) {
			if (charState == null) {
				Debug.Log ("NO CHARSTATE SET IN " + this.gameObject.name);
			} else {
				
				StateAudioSetting startOld = this.charState.StartAudio;
				StateAudioSetting loopOld = this.charState.LoopingAudio;
				StateAudioSetting endOld = this.charState.EndAudio;
				
				this.charState.StartAudio = StartAudio;
				this.charState.LoopingAudio = LoopingAudio;
				this.charState.EndAudio = EndAudio;


			}
		} else {
			StateAudioSetting startold = enemyState.StartAudio;
			StateAudioSetting loopold = this.enemyState.LoopingAudio;
			StateAudioSetting endold = enemyState.EndAudio;
			
			this.enemyState.StartAudio = StartAudio;
			this.enemyState.LoopingAudio = LoopingAudio;
			this.enemyState.EndAudio = EndAudio;

		}
	}
	
	
	
}
