using UnityEngine;

public class EnemyIdleBehavior : MonoBehaviour {
	
	/// <summary>
	/// Back to idle: the enemy is no longer scared.
	/// </summary>
	public void ResetState(){
		gameObject.GetComponent<Animator>().SetBool("Scared", false);
	}
}
