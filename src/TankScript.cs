using UnityEngine;

/// <summary>
/// A tank shoots like a soldier, with the heavier shell its prefab sets in damage, and explodes
/// back into the pool it came from.
/// </summary>
public class TankScript : SoldierScript {
	[SerializeField] private int poolIndex = 2;
	
	public void ActivateTank(){
		ActivateSoldier();
	}
	
	public void Explode(){
		SimManager.instance.ReturnTank(gameObject, poolIndex);
	}
}
