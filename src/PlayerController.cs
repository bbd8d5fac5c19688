using UnityEngine;

/// <summary>
/// The player's dinosaur: bite damage and size grow with its level, and its animator shows death
/// and exhaustion.
/// </summary>
public class PlayerController : MonoBehaviour {
	private int baseDamage = 10;
	private int attackDamage;
	
	/// <summary>
	/// Bite damage grows 20% per level above 1, the step SimManager.Start uses for max health.
	/// </summary>
	public void SetAttackDamage(int level){
		attackDamage = Mathf.CeilToInt(baseDamage*(1+((float)(level-1)/5)));
	}
	
	/// <summary>
	/// The player grows 10% per level above 1.
	/// </summary>
	public void SetSize(int level){
		float size = 1+((float)(level-1)/10);
		transform.localScale = new Vector3(size, size, size);
	}
	
	public void PlayerKilled(){
		gameObject.GetComponent<Animator>().SetBool("Dead", true);
	}
	
	public void ResetState(){
		gameObject.GetComponent<Animator>().SetBool("Dead", false);
	}
	
	/// <summary>
	/// An exhausted dinosaur stops running.
	/// </summary>
	public void OutOfEnergy(){
		gameObject.GetComponent<Animator>().SetBool("Run", false);
	}
}
