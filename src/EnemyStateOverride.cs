/*
 * Debug overlay for testing enemy states. It collects the scene's enemies and keeps only one
 * active, optionally moving them all to this object's position. Arrow buttons cycle which enemy is
 * shown, and a column of buttons per state type forces the shown enemy into a chosen variant of
 * that state. Start gathers enemies and counts the state types. Update retries the search while
 * none are found, and OnGUI drops destroyed enemies and destroys this overlay once none remain.
 */
using UnityEngine;

public class EnemyStateOverride : MonoBehaviour {

	private Enemy_CharacterController[] enemies = null;
	/// <summary>
	/// Index of the one enemy left active; ChangeEnemy wraps it at both ends.
	/// </summary>
	private int enemyIdx = 0;
	
	private int numStates;
	
	[SerializeField]
	private float height = 50.0f;
	
	[SerializeField]
	private float buttonWidth = 30.0f;
	
	[SerializeField]
	private float enemyLabelWidth = 150.0f;
	
	[SerializeField]
	private bool overridePosition = true;
	
	private Enemy_CharacterController CurrentEnemy{
		get{
			return enemies[enemyIdx];
		}
	}
	
	void Start () {
		enemies = GetSceneEnemies();
		// This count splits the screen width into equal columns, one per state type.
		numStates = System.Enum.GetValues(typeof(EnemyState.StateType)).Length;
		GameInput.AbortMouseLock(); // Unlock
	}

	private void Update(){
		// Keeps searching every frame until at least one enemy exists, for example one that spawns
		// after Start.
		if(enemies.Length == 0)
			enemies = GetSceneEnemies();
	}
	
	/// <returns>An array containing all enemies in the scene.</returns>
	/// <remarks>Only one enemy will be active so there's one instance to visibly manipulate.</remarks>
	private Enemy_CharacterController[] GetSceneEnemies(){
		// Find all Enemies
		Enemy_CharacterController[] enemy = GameObject.FindObjectsOfType<Enemy_CharacterController>();
		if(enemy.Length > 0){
			if(overridePosition)
				enemy[0].transform.position = transform.position;
			
			// Disable all but the first
			for(int i=1; i < enemy.Length; i++){
				enemy[i].gameObject.SetActive(false);
				if(overridePosition)
					enemy[i].transform.position = transform.position;
			}
		}
		return enemy;
	}
	
	private void OnGUI(){
		// A destroyed enemy compares equal to null in Unity, so it is removed here before its name
		// is read below.
		if(enemyIdx >= 0 && enemyIdx < enemies.Length && enemies[enemyIdx] == null){
			RemoveCurrentEnemy();
		}
		
		if(enemies.Length == 0)
			return;
		
		Rect buttonRect = new Rect(50, 50, buttonWidth, height);
		if(GUI.Button(buttonRect, "<")){
			// Change index
			ChangeEnemy(enemyIdx-1);
		}
		
		buttonRect = new Rect(buttonRect.xMax + 10, buttonRect.y, enemyLabelWidth, height);
		
		GUI.Label(buttonRect, enemies[enemyIdx].uniqueEnemyName);
		
		buttonRect = new Rect(buttonRect.xMax + 10, buttonRect.y, buttonWidth, height);
		if(GUI.Button(buttonRect, ">")){
			// Change index
			ChangeEnemy(enemyIdx+1);
		}
		
		int width = Screen.width;
		
		// Integer division. For example, on a 1100-pixel-wide screen with 5 state types each
		// column is (1100-100)/5 = 200 pixels.
		int stateButtonWidth = (int)(width - 100)/numStates;
		
		float y = buttonRect.yMax + 10;
		
		// Walks the integers 0, 1, 2, ... and stops at the first one the enum doesn't define, so
		// only a run of values starting at zero gets columns.
		for(int i=0; System.Enum.IsDefined(typeof(EnemyState.StateType), i); i++){
			// Draw a button for this state
			EnemyState.StateType state = (EnemyState.StateType) System.Enum.ToObject(typeof(EnemyState.StateType), i);
			buttonRect = new Rect(50 + i*stateButtonWidth + 5, y, stateButtonWidth-10, height);
			
			if(CurrentEnemy.HasState(state)){ // Enemy has this state somewhere, put a button for it
				for(int stateIdx=0; stateIdx < CurrentEnemy.GetStateOptions(state); stateIdx++){
					// Variants of the same state stack downward in its column, one button height
					// apart.
					buttonRect = new Rect(buttonRect.x, y + height*stateIdx, stateButtonWidth, height);
					if(GUI.Button(buttonRect, state.ToString() + " " + stateIdx)){
						CurrentEnemy.OverrideState(state, stateIdx);
					}
				}
			}
		}
	}
	
	private void RemoveCurrentEnemy(){
		enemies = pbUtil.Remove(enemies, enemyIdx);
		if(enemies.Length == 0){
			// Once no enemies remain, the overlay removes its own GameObject.
			GameObject.Destroy(gameObject);
		}else{
			// If the removed entry was last, the index wraps to zero. The new current enemy is
			// then activated, since every other enemy was disabled.
			if(enemyIdx >= enemies.Length)
				enemyIdx = 0;
			
			enemies[enemyIdx].gameObject.SetActive(true);
		}
	}
	
	private void ChangeEnemy(int newIdx){
		int oldIdx = enemyIdx;
		// Example: with 3 enemies, stepping left from 0 goes to 2, and stepping right from 2 goes
		// to 0.
		if(newIdx < 0){ // Set to last element
			enemyIdx = enemies.Length-1;
		}else if(newIdx >= enemies.Length){ // Set to first element
			enemyIdx = 0;
		}else{ // Normal index is something between
			enemyIdx = newIdx;
		}
		// Activation is only swapped when the index actually changed, so a lone enemy is never
		// disabled.
		if(oldIdx != enemyIdx){
			enemies[oldIdx].gameObject.SetActive(false);
			enemies[enemyIdx].gameObject.SetActive(true);
		}
	}
}
