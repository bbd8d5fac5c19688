using UnityEngine;

/// <summary>
/// An active soldier shoots the player every fireRate seconds until it is deactivated.
/// </summary>
public class SoldierScript : MonoBehaviour {
	[SerializeField] protected int damage = 5;
	[SerializeField] protected float fireRate = 2;
	
	public void ActivateSoldier(){
		InvokeRepeating("Shoot", fireRate, fireRate);
	}
	
	public void Deactivate(){
		CancelInvoke("Shoot");
	}
	
	void Shoot(){
		SimManager.instance.PlayerHit(damage);
	}
}
