/*
 * Holds the enemy prefabs for one danger level and pool type. Pick returns one uniformly at
 * random; enumerating yields every entry exactly once in random order by drawing and removing
 * indices from a list.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class EnemyPool : MonoBehaviour, IEnumerable<Enemy_CharacterController> {

	public int dangerLevel;
	public PoolType poolType;
	public enum PoolType {
		GROUND, AIR, SPECIAL
	}

	public Enemy_CharacterController[] enemies;

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

	public Enemy_CharacterController Pick() {
		return enemies[Random.Range(0, enemies.Length)];
	}

	public IEnumerator<Enemy_CharacterController> GetEnumerator() {
		var left = new List<int>();
		for (int i = 0; i < enemies.Length; i++) {
			left.Add(i);
		}
		while (left.Count > 0) {
			var picked = left[Random.Range(0, left.Count)];
			left.Remove(picked);
			yield return enemies[picked];
		}
	}
}
