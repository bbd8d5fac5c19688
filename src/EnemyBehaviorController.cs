using UnityEngine;

public class EnemyBehaviorController : MonoBehaviour {
	
	/// <summary>
	/// Only the player breaching the perimeter scares this enemy.
	/// </summary>
	public void PerimeterBreach(Collider colObj){
		if (colObj.tag == "Player"){
			React();
		}
	}
	
	public void React(){
		gameObject.GetComponent<Animator>().SetBool("Scared", true);
	}
}
