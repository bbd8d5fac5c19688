/*
 * Trigger contacts with Snack or Soldier objects are squished through SimManager; Tanks explode.
 */
using UnityEngine;

public class SquashChecker : MonoBehaviour {
	
	void OnTriggerEnter(Collider colObj){
		if (colObj.tag == "Snack" || colObj.tag == "Soldier"){
			SimManager.instance.SquishSoldier(colObj.gameObject);
		} else if (colObj.tag == "Tank"){
			colObj.GetComponent<TankScript>().Explode();
		}
	}
}
