using UnityEngine;

public class SkillButton : MonoBehaviour {

	private float coolTimeMax = 0.5f;
	private float coolTime;
	private bool isCooling;
	private UISprite filledSprite;

	// Use this for initialization
	void Start () {
		filledSprite = gameObject.GetComponent<UISprite>();
		coolTime = 0;

	}
	
	public bool InUseSkill()
	{
		// Only a countdown that is over allows use, and using it restarts the countdown at
		// coolTimeMax.
		if (coolTime <= 0)
		{
			coolTime = coolTimeMax;
			return true;
		}
		return false;
	}

	public void Fire(float newCoolTime)
	{
		coolTimeMax = newCoolTime;
		coolTime = coolTimeMax;
		isCooling = true;
	}

	// Update is called once per frame
	void Update () {

		if(isCooling)
		{
			if(coolTime > 0)
			{	
				coolTime -= Time.deltaTime;
				// Fill grows from 0 to 1 as the countdown runs; with coolTimeMax 2 and coolTime
				// 0.5 left, ratio is 0.75.
				float ratio = 1 - (coolTime / coolTimeMax); 
				filledSprite.fillAmount = ratio;
			}
			else
			{
				isCooling = false;
				filledSprite.fillAmount = 0;
			}
		}
	
	}
}
