using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player entering this trigger brings a group of civilians out of the pool at this spot; the
/// ones still standing go back when the player leaves.
/// </summary>
public class ProximityEnemySpawner : MonoBehaviour {
	private List<GameObject> spawnedEnemies = new List<GameObject>();
	
	void OnTriggerEnter(Collider colObj){
		if (colObj.tag == "Player"){
			List<GameObject> newEnemies = SimManager.instance.GetDinosaurs();
			foreach (GameObject enemy in newEnemies){
				enemy.transform.position = transform.position;
				enemy.SetActive(true);
			}
			spawnedEnemies.AddRange(newEnemies);
		}
	}
	
	void OnTriggerExit(Collider colObj){
		if (colObj.tag == "Player"){
			SimManager.instance.ReturnDinosaurs(spawnedEnemies.FindAll(enemy => enemy.activeSelf));
			spawnedEnemies.Clear();
		}
	}
}
