/*
 * Sets the animator's JumpDown flag while this object overlaps an object named JumpTrigger, and
 * clears it on leaving.
 */
using UnityEngine;

public class AnimTriggers : MonoBehaviour {
	private Animator animator;
	
	void Start () {
		animator = gameObject.GetComponent<Animator>();
	}

	void OnTriggerEnter(Collider col){
		if (col.gameObject.name == "JumpTrigger"){
			animator.SetBool("JumpDown", true);
		}
	}
	
	void OnTriggerExit(Collider col){
		if (col.gameObject.name == "JumpTrigger"){
			animator.SetBool("JumpDown", false);
		}
	}
}
