/*
 * Passes each collider that enters this trigger to the assigned controller's PerimeterBreach.
 */
using UnityEngine;

public class PerimeterDetectionScript : MonoBehaviour {

	[SerializeField] private EnemyBehaviorController myBehaviorController;

	void OnTriggerEnter(Collider colObj)
	{
		myBehaviorController.PerimeterBreach(colObj);
	}

}
