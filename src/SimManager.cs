/*
 * Runs one play session: it loads the saved level and experience, sizes the player, fills enemy
 * pools over time, and spawns soldiers, plus tanks at higher levels, every five seconds. Enemies
 * leave their pools through GetDinosaurs or SpawnSoldiers and come back through the Return
 * methods, which raise the destroyed counters. Experience from squishing, eating and other calls
 * raises levels, and each level lifts the experience goal and max health and is saved to
 * PlayerPrefs. Health and energy bars move per physics step under four flags that delayed Invoke
 * calls switch on and off. Death or a spent time-trial clock ends the run and records a per-mode
 * high score.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SimManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so other scripts can reach it only after this component's Start has run.
	/// </summary>
	public static SimManager instance;
	
	[System.Serializable]
	public class DinoInfo{
		public string dinoName;
		public string dinoPicName;
		public float aggressionAmount = 1;
		public float healthAmount = 1;
		public float attackAmount = 1;
		public float speedAmount = 1;
	}
	
	[SerializeField]
	GameObject gamePanel;
	
	[SerializeField] UISlider experienceSlider;
	[SerializeField] UILabel experienceLabel;
	[SerializeField] UISlider healthSlider;
	[SerializeField] UISlider energySlider;
	
	private int curLevel;
	
	/// <summary>
	/// Used as the starting value when no experience is saved.
	/// </summary>
	private int curExperience = 1;
	/// <summary>
	/// 2500 at level 1, raised by 20% of that base per level in Start and GainLevel.
	/// </summary>
	private int experienceToNextLevel = 2500;
	
	//how fast the health bar rises and falls
	private float loseDelay = 10;
	/// <summary>
	/// Per-physics-step amounts: health drains by loseSpeed and refills by gainSpeed; energy drains
	/// 50 times faster, 0.002 per step, and refills by gainSpeed.
	/// </summary>
	private float loseSpeed = 0.00004f;
	private float gainSpeed = 0.0015f;
	
	/// <summary>
	/// Fraction of maxHealth shown on the health slider, from 0 to 1.
	/// </summary>
	private float healthAmount = 1;
	private int curHealth;
	private int maxHealth = 100;
	
	/// <summary>
	/// Energy fraction from 0 to 1; HasEnergy needs it above 0.01.
	/// </summary>
	private float energyAmount = 1;
	
	/// <summary>
	/// Only one of each lose/gain pair acts per step in FixedUpdate, the lose flag first; the
	/// Invoke callbacks below switch them.
	/// </summary>
	private bool loseHealth;
	private bool loseEnergy;
	private bool gainHealth;
	private bool gainEnergy;
	
	[SerializeField] private SkillButton biteCooldownSprite;
	[SerializeField] private SkillButton roarCooldownSprite;
	[SerializeField] private SkillButton runCooldownSprite;
	
	[SerializeField] private SkillButton drinkCooldownSprite;
	[SerializeField] private GameObject drinkButton;
	
	[SerializeField] private GameObject targetPanel;
	[SerializeField] private UISprite targetPicSprite;
	[SerializeField] private UILabel targetNameLabel;
	[SerializeField] private UISlider targetHealthSlider;
	
	[SerializeField] private TweenAlpha flashSpriteTween;
	[SerializeField] private TweenAlpha damageSpriteTween;
	
	[SerializeField] GameObject hudPanel;
	[SerializeField] GameObject statsPanel;
	
	[SerializeField] UILabel stats_levelLabel;
	[SerializeField] UILabel stats_healthLabel;
	[SerializeField] UILabel stats_energyLabel;
	[SerializeField] UILabel stats_pointsLabel;
	
	[SerializeField] UILabel stats_housesDestroyedLabel;
	[SerializeField] UILabel stats_junkDestroyedLabel;
	[SerializeField] UILabel stats_tanksDestroyedLabel;
	[SerializeField] UILabel stats_soldiersDestroyedLabel;
	
	[SerializeField] GameObject resetPromptPanel;
	
	[SerializeField] Camera gameCam;
	[SerializeField] Camera uiCam;
	
	/// <summary>
	/// GainExperience picks one of these popup labels at random for each gain.
	/// </summary>
	[SerializeField] private UILabel[] points_PointGainLabels;
	
	[SerializeField] private UILabel totalPointsLabel;
	
	/// <summary>
	/// Grows with every experience gain and, unlike curExperience, is never reduced by a level-up.
	/// </summary>
	private int totalPoints;
	
	[SerializeField] private GameObject endPanel;
	
	[SerializeField] private UILabel end_housesDestroyedLabel;
	[SerializeField] private UILabel end_junkDestroyedLabel;
	[SerializeField] private UILabel end_tanksDestroyedLabel;
	[SerializeField] private UILabel end_soldiersDestroyedLabel;
	[SerializeField] private UILabel end_pointsLabel;
	[SerializeField] private UILabel end_highPointsLabel;
	
	#region Dinosaurs
	/// <summary>
	/// One pool. amountInPool is kept equal to pooledDinos.Count by changing both together.
	/// ReturnCivilian uses index 0, ReturnSoldier index 1, and SpawnSoldiers takes tanks from
	/// indices 2 and 3.
	/// </summary>
	[System.Serializable]
	public class Dinosaurs{
		public GameObject dinoPrefab;
		public int amountInPool;
		public int minToSpawn = 1;
		public int maxToSpawn = 1;
		public int amountToPool = 5;
		public List<GameObject> pooledDinos = new List<GameObject>();
	}
	
	private int infoDinoIndex;
	
	[SerializeField] private DinoInfo[] dinosaurInformationArray;
	
	[SerializeField] private Transform playerSpawnPoint;
	public PlayerController curPlayer;
	
	[SerializeField] private Transform dinoPoolHolder;
	
	[SerializeField] private Dinosaurs[] enemyDinosaurList;

	/// <summary>
	/// Only objects taken through GetDinosaurs are added here, and ReturnCivilian removes them;
	/// ResetDinosaurs and MakeAllEnemiesReact walk this list.
	/// </summary>
	private List<GameObject> allEnemiesList = new List<GameObject>();

	[SerializeField] private ProximityEnemySpawner[] enemySpawnPoints;
	
	[SerializeField] private Transform[] militarySpawnPoints;
	
	[SerializeField] private AudioClip collectedFossilSound;
	[SerializeField] private AudioClip levelUPSound;
	[SerializeField] private AudioClip uiClickSound;
	[SerializeField] private AudioClip squishSound;
	
	private int buildingsDestroyed;
	private int tanksDestroyed;
	private int civiliansDestroyed;
	private int soldiersDestroyed;
	
	#endregion
	
	#region Time Trial
	
	[System.Serializable]
	public enum GameStyle { survival, timetrial} 
	
	[SerializeField] private GameObject survivalPanel;
	[SerializeField] private GameObject timeTrialPanel;
	
	[SerializeField] private UILabel timeTrialClockLabel;
	
	private float curRaceTime = 120.0f; //2 minutes
	
	/// <summary>
	/// Survival enables damage and energy drain; timetrial starts the countdown clock in Start.
	/// </summary>
	[SerializeField] private GameStyle curGameStyle;
	
	#endregion
	
	
	void Start () {
		instance = this;
		// With nothing stored, progress starts at level 1 and the field's starting experience.
		curLevel = PlayerPrefs.GetInt("curLevel", 1);
		curExperience = PlayerPrefs.GetInt("curExperience", curExperience);
		
		// Max health grows 20% per level above 1, e.g. level 6 gives 100*(1+5/5) = 200, as in
		// GainLevel.
		maxHealth = Mathf.CeilToInt(100*(1+((float)(curLevel-1)/5)));
		 
		curHealth = maxHealth;
		// Same 20% step: level 1 needs 2500, level 2 needs 3000, level 6 needs 5000.
		experienceToNextLevel = Mathf.CeilToInt(2500*(1+((float)(curLevel-1)/5)));
		
		//Sets starting slider values based on player started level
		healthSlider.sliderValue = healthAmount;
		energySlider.sliderValue = energyAmount;
		
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		
		// Pools fill gradually, one object per 0.01 s, so early requests can find them short.
		StartCoroutine("SpawnEnemyPool");
		
		UpdateExperienceDisplay();
		UpdateStatsPanel();
		
		// First wave after 5 s; SpawnSoldiers then reschedules itself.
		Invoke("SpawnSoldiers", 5);
		
		if (curGameStyle == GameStyle.timetrial){
			BeginClock();
		}
	}
	
	void Update () {
		// Escape quits; the stats panel is also refreshed every frame.
		if (Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
		UpdateStatsPanel();
	}
	
	/// <summary>
	/// Creates amountToPool instances of each prefab at the origin under dinoPoolHolder, waiting
	/// 0.01 s between each. Example: pools of 5, 10, 2 and 2 take about 0.19 s to fill.
	/// </summary>
	IEnumerator SpawnEnemyPool () {
		for (int i = 0; i < enemyDinosaurList.Length; i++){
			int numToSpawn = enemyDinosaurList[i].amountToPool;
			for (int j = 0; j < numToSpawn; j++){
				GameObject newEnemy = (GameObject)Instantiate(enemyDinosaurList[i].dinoPrefab, Vector3.zero, Quaternion.identity);
				newEnemy.transform.parent = dinoPoolHolder;
				enemyDinosaurList[i].pooledDinos.Add(newEnemy);
				enemyDinosaurList[i].amountInPool++;
				yield return new WaitForSeconds (0.01f);
			}
		}
	}
	
	/// <summary>
	/// Takes between minToSpawn and maxToSpawn objects from the front of pool 0, inclusive, and
	/// detaches them from the pool holder. A pool that is still filling or already out gives what
	/// it holds.
	/// </summary>
	public List<GameObject> GetDinosaurs (){
		List<GameObject> tempDinoList = new List<GameObject>();
		int curIndex = UnityEngine.Random.Range(0, enemyDinosaurList.Length);
		
		//used to try dinosaurs...
		curIndex = 0;
		
		// Random.Range with ints excludes its upper bound, hence the +1: min 1 and max 3 give 1, 2
		// or 3.
		int amountToGet = UnityEngine.Random.Range(enemyDinosaurList[curIndex].minToSpawn, enemyDinosaurList[curIndex].maxToSpawn+1); 
		for (int i = 0; i < amountToGet && enemyDinosaurList[curIndex].pooledDinos.Count > 0; i++){
			GameObject tempDino = enemyDinosaurList[curIndex].pooledDinos[0];
			// Objects leave the pool with a solid collider, pinned in height and turning only
			// about the vertical axis.
			tempDino.collider.isTrigger = false;
			tempDino.rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			enemyDinosaurList[curIndex].pooledDinos.RemoveAt(0);
			enemyDinosaurList[curIndex].amountInPool--;
			tempDino.transform.parent = null;
			tempDinoList.Add(tempDino);
			// Tracked so roars and resets reach it until ReturnCivilian removes it.
			allEnemiesList.Add(tempDino);
		}
		return tempDinoList;
	}
	
	/// <summary>
	/// Every object goes through ReturnCivilian, so all land in pool 0 and each raises the civilian
	/// count.
	/// </summary>
	public void ReturnDinosaurs (List<GameObject> dinoList){
		foreach (GameObject dino in dinoList){
			ReturnCivilian(dino);
		}
	}
	
	/// <summary>
	/// Tweens are cancelled before parking so none keeps moving the pooled object; it is parked
	/// disabled at the origin under dinoPoolHolder with its collider enabled.
	/// </summary>
	public void ReturnCivilian(GameObject go){
		int index = 0;
		LeanTween.cancel(go);
		go.collider.enabled = true;
		go.SetActive(false);
		go.transform.parent = dinoPoolHolder;
		go.transform.position = Vector3.zero;
		enemyDinosaurList[index].pooledDinos.Add(go);
		enemyDinosaurList[index].amountInPool++;
		allEnemiesList.Remove(go);
	    
		civiliansDestroyed++;
	}
	
	/// <summary>
	/// Same parking as ReturnCivilian but into pool 1, after SoldierScript.Deactivate;
	/// allEnemiesList is not touched, and SpawnSoldiers never adds to it.
	/// </summary>
	public void ReturnSoldier(GameObject go){
		int index = 1;
		LeanTween.cancel(go);
	    go.GetComponent<SoldierScript>().Deactivate();
		go.collider.enabled = true;
		go.SetActive(false);
		go.transform.parent = dinoPoolHolder;
		go.transform.position = Vector3.zero;
		enemyDinosaurList[index].pooledDinos.Add(go);
		enemyDinosaurList[index].amountInPool++;
		soldiersDestroyed++;
	}
			
	/// <summary>
	/// Index chooses the pool to return to. Indices 2 and 3, the tank pools, count as a tank; every
	/// other index is counted as a building.
	/// </summary>
	public void ReturnTank(GameObject go, int index){
		LeanTween.cancel(go);
	    go.GetComponent<TankScript>().Deactivate();
		go.collider.enabled = true;
		go.SetActive(false);
		go.transform.parent = dinoPoolHolder;
		go.transform.position = Vector3.zero;
		enemyDinosaurList[index].pooledDinos.Add(go);
		enemyDinosaurList[index].amountInPool++;
		
		if (index == 2 || index == 3){
			tanksDestroyed++;	
		} else {
			buildingsDestroyed++;
		}
	}
	
	/// <summary>
	/// Each call places a batch from pool 1, from pool 2 above level 3 and from pool 3 above level
	/// 7, each object at a random military spawn point.
	/// </summary>
	void SpawnSoldiers(){
		int curIndex = 1;
		
		// A batch is taken only when the pool holds more than maxToSpawn, so pooledDinos[0] exists
		// for every pick. Example: maxToSpawn 3 with 3 pooled skips this round; 4 pooled allows up
		// to 3.
		if(enemyDinosaurList[curIndex].amountInPool > enemyDinosaurList[curIndex].maxToSpawn){
			int amountToGet = UnityEngine.Random.Range(enemyDinosaurList[curIndex].minToSpawn, enemyDinosaurList[curIndex].maxToSpawn+1); 
			for (int i = 0; i < amountToGet; i++){
				GameObject tempSoldier = enemyDinosaurList[curIndex].pooledDinos[0];
				tempSoldier.transform.position = militarySpawnPoints[UnityEngine.Random.Range(0, militarySpawnPoints.Length)].position;
				tempSoldier.SetActive(true);
				tempSoldier.GetComponent<SoldierScript>().ActivateSoldier();
				enemyDinosaurList[curIndex].pooledDinos.RemoveAt(0);
				enemyDinosaurList[curIndex].amountInPool--;
				tempSoldier.transform.parent = null;
			}
		}
		
		if (curLevel > 3){
			curIndex = 2;
			
			if(enemyDinosaurList[curIndex].amountInPool > enemyDinosaurList[curIndex].maxToSpawn){
				int amountToGet = UnityEngine.Random.Range(enemyDinosaurList[curIndex].minToSpawn, enemyDinosaurList[curIndex].maxToSpawn+1); 
				for (int i = 0; i < amountToGet; i++){
					GameObject tempTank = enemyDinosaurList[curIndex].pooledDinos[0];
					tempTank.transform.position = militarySpawnPoints[UnityEngine.Random.Range(0, militarySpawnPoints.Length)].position;
					tempTank.SetActive(true);
					tempTank.GetComponent<TankScript>().ActivateTank();
					enemyDinosaurList[curIndex].pooledDinos.RemoveAt(0);
					enemyDinosaurList[curIndex].amountInPool--;
					tempTank.transform.parent = null;
				}
			}
		}
		
		if (curLevel > 7){
			curIndex = 3;
			
			if(enemyDinosaurList[curIndex].amountInPool > enemyDinosaurList[curIndex].maxToSpawn){
				int amountToGet = UnityEngine.Random.Range(enemyDinosaurList[curIndex].minToSpawn, enemyDinosaurList[curIndex].maxToSpawn+1); 
				for (int i = 0; i < amountToGet; i++){
					GameObject tempTank = enemyDinosaurList[curIndex].pooledDinos[0];
					tempTank.transform.position = militarySpawnPoints[UnityEngine.Random.Range(0, militarySpawnPoints.Length)].position;
					tempTank.SetActive(true);
					tempTank.GetComponent<TankScript>().ActivateTank();
					enemyDinosaurList[curIndex].pooledDinos.RemoveAt(0);
					enemyDinosaurList[curIndex].amountInPool--;
					tempTank.transform.parent = null;
				}
			}
		}
		// Repeats every 5 s until PlayerKilled cancels it.
		Invoke("SpawnSoldiers", 5);
	}
			
	public void SquishSoldier(GameObject go){
		// Played first at the real position, since the return below moves the object to the
		// origin.
		AudioSource.PlayClipAtPoint(squishSound, go.transform.position);
		
		// A Snack goes back to pool 0 and anything else to pool 1; both earn 50.
		if (go.tag == "Snack"){
			ReturnCivilian(go);
		} else {
			ReturnSoldier(go);			
		}	
		GainExperience(50, go.transform.position);
	}
	
	private void ResetDinosaurs(){
		for (int i = 0; i < allEnemiesList.Count; i++){
			allEnemiesList[i].GetComponent<EnemyIdleBehavior>().ResetState();
		}
	}
	
	public void MakeAllEnemiesReact(float coolTime){
		foreach (GameObject go in allEnemiesList){
			go.GetComponent<EnemyBehaviorController>().React();
		}
		roarCooldownSprite.Fire(coolTime);
		LoseEnergy();
		// Each tracked enemy must carry an EnemyBehaviorController; energy then drains for 0.5 s.
		Invoke("StopLosingEnergy", 0.5f);
	}
	
	public void Run(float coolTime){
		runCooldownSprite.Fire(coolTime);
		// LoseEnergy cancels any pending stop first, so only the stop scheduled next ends the
		// drain: 2 s for running, 0.5 s for a roar, 0.25 s for a bite.
		LoseEnergy();
		Invoke("StopLosingEnergy", 2);
	}
	
	public void Attack(float coolTime){
		biteCooldownSprite.Fire(coolTime);
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.25f);
	}
	
	/// <summary>
	/// The eaten object returns to pool 0 for 150 points; 2 s later StopGainingHealth restarts the
	/// 10 s countdown to health drain.
	/// </summary>
	public void EatEnemy(GameObject enemyObject){
		ReturnCivilian(enemyObject);
		GainExperience(150, enemyObject.transform.position);
		Invoke("StopGainingHealth", 2);
	}
	
	/// <summary>
	/// Only while alive: each hit restarts a 10 s wait before regeneration, so health refills only
	/// after 10 s without a hit.
	/// </summary>
	public void PlayerHit(int dmgAmount){
		if (curHealth > 0){
			DamagePlayer(dmgAmount);
			gainHealth = false;
			CancelInvoke("GainHealth");
			Invoke("GainHealth", 10);
		}
	}
	
	private void DamagePlayer(int dmgAmount){
		// Damage applies only in survival. Example: maxHealth 120, curHealth 60 and a hit of 30
		// leave 30 and a slider at 0.25.
		if (curHealth > 0 && curGameStyle == GameStyle.survival){
			curHealth = curHealth - dmgAmount;
			
			FlashHurt();
			
			// Once curHealth reaches zero or less the run ends, and the check above blocks any
			// later hit.
			if (curHealth <= 0){
				PlayerKilled();
			}
			healthAmount = ((float)curHealth/maxHealth);
			healthSlider.sliderValue = healthAmount;
		}
	}
	
	private void PlayerKilled(){
		curPlayer.PlayerKilled();
		// The end panel waits 4 s; soldier spawning stops now.
		Invoke("ShowEndPanel", 4);
		NGUITools.SetActive(gamePanel, false);
		CancelInvoke("SpawnSoldiers");
	}
	
	private void ShowEndPanel(){
		NGUITools.SetActive(endPanel, true);
		end_junkDestroyedLabel.text = civiliansDestroyed.ToString();
		end_housesDestroyedLabel.text = buildingsDestroyed.ToString();
		end_soldiersDestroyedLabel.text = soldiersDestroyed.ToString();
		end_tanksDestroyedLabel.text = tanksDestroyed.ToString();
		end_pointsLabel.text = GetCommaString(totalPoints);
		
		if (curGameStyle == GameStyle.survival){
			// GetInt returns 0 for a missing key, so a first positive score becomes the record;
			// survival and time trial keep separate records.
			if (totalPoints > PlayerPrefs.GetInt("HighScore")){
				PlayerPrefs.SetInt("HighScore", totalPoints);
			}
			end_highPointsLabel.text = GetCommaString(PlayerPrefs.GetInt("HighScore"));
		} else {
			if (totalPoints > PlayerPrefs.GetInt("TimeTrialHighScore")){
				PlayerPrefs.SetInt("TimeTrialHighScore", totalPoints);
			}
			end_highPointsLabel.text = GetCommaString(PlayerPrefs.GetInt("TimeTrialHighScore"));
		}
	}
	
	/// <summary>
	/// Puts the player back at the spawn point with full health and energy and resets every tracked
	/// enemy; curLevel and points are kept.
	/// </summary>
	private void ResetGame(){
		curPlayer.transform.position = playerSpawnPoint.position;
		curPlayer.ResetState();
		curHealth = maxHealth;
		healthAmount = 1;
		energyAmount = 1;
		healthSlider.sliderValue = healthAmount;
		energySlider.sliderValue = energyAmount;
		UpdateStatsPanel();
		ResetDinosaurs();
	}
	
	/// <summary>
	/// At most one level is gained per call, and GainLevel carries the overflow. Example: 2400 of
	/// 2500 plus 150 gives 2550, a level-up, then 50 of 3000.
	/// </summary>
	public void GainExperience(int expGain, Vector3 pointPos){
		curExperience += expGain;
		if (curExperience >= experienceToNextLevel){
			GainLevel();
		}
		PlayerPrefs.SetInt("curExperience", curExperience);
		UpdateExperienceDisplay();
		
		//Update points and flash up
		UILabel tempLabel = points_PointGainLabels[UnityEngine.Random.Range(0, points_PointGainLabels.Length)];
		
		// The popup label is placed at a random offset on screen, not at pointPos.
		tempLabel.transform.localPosition = new Vector3(UnityEngine.Random.Range(-150, 150), UnityEngine.Random.Range(50, 150), 0f);
		
		tempLabel.text = "+" + expGain.ToString();
		// Play then Reset restarts the fade from its start even if this label is still showing an
		// earlier gain.
		tempLabel.GetComponent<TweenAlpha>().Play(true);
		tempLabel.GetComponent<TweenAlpha>().Reset();
		totalPoints += expGain;
		
		totalPointsLabel.text = GetCommaString(totalPoints);
		stats_pointsLabel.text = GetCommaString(totalPoints);
	}
	
	private void DestroyBigBuilding(){
		// pointPos is this manager's position, which GainExperience does not use.
		GainExperience(150, transform.position);
	}
	
	private void PointsForChunks(){
		GainExperience(10, transform.position);
	}
	
	private void GainLevel(){
		curLevel++;
			
		// The old goal is subtracted before it is raised, keeping the overflow.
		curExperience -= experienceToNextLevel;
		
		AudioSource.PlayClipAtPoint(levelUPSound, Vector3.zero);
			
		//increase difficulty
		experienceToNextLevel = Mathf.CeilToInt(2500*(1+((float)(curLevel-1)/5)));
		// Health grows 20% per level, as in Start.
		maxHealth = Mathf.CeilToInt(100*(1+((float)(curLevel-1)/5)));
		// Health is refilled in full on each level, and MaxOutStats fills both bars.
		curHealth = maxHealth;
		
		curPlayer.SetSize(curLevel);
		MaxOutStats();
		
		UpdateExperienceDisplay();
		
		// Start reads back only curLevel and recomputes the goal from it.
		PlayerPrefs.SetInt("experienceToNextLevel", experienceToNextLevel);
		PlayerPrefs.SetInt("curLevel", curLevel);
	}
	
	private void PlayerOutOfEnergy(){
		curPlayer.OutOfEnergy();
	}
	
	public bool HasEnergy(){
		// Energy under 0.01 counts as empty: 0.005 left after a drain returns false.
		if (energyAmount > 0.01f){
			return true;
		} else {
			
			return false;
		}
	}
	
	private void UpdateExperienceDisplay(){
		// Example: 1500 of 3000 gives a slider of 0.5 and the label 1,500/3,000.
		experienceSlider.sliderValue = ((float)curExperience/experienceToNextLevel);
		experienceLabel.text = GetCommaString(curExperience) + "/" + GetCommaString(experienceToNextLevel);
	}
	
	private void UpdateStatsPanel(){
		stats_levelLabel.text = curLevel.ToString();
		stats_healthLabel.text = GetCommaString(curHealth) + "/" + GetCommaString(maxHealth);
		// Truncated, so 0.996 shows 99% and a slightly negative amount shows 0%.
		stats_energyLabel.text = ((int)(energyAmount * 100)).ToString() + "%";
		stats_junkDestroyedLabel.text = civiliansDestroyed.ToString();
		stats_housesDestroyedLabel.text = buildingsDestroyed.ToString();
		stats_soldiersDestroyedLabel.text = soldiersDestroyed.ToString();
		stats_tanksDestroyedLabel.text = tanksDestroyed.ToString();
	}
	
	void FixedUpdate () {
		//Increase/Decrease based on if bool is true for health bar
		if (loseHealth){
			 // The drain lowers healthAmount and the slider only; curHealth keeps its value.
			 if (healthAmount > 0){
				healthAmount -= loseSpeed;
			 }
			healthSlider.sliderValue = healthAmount;
		} else if (gainHealth){
				if (healthAmount < 1){
				// curHealth follows the bar, rounded up: 0.5015 of 120 gives 61.
				healthAmount += gainSpeed;
				curHealth = Mathf.CeilToInt(maxHealth*healthAmount);
			} else {
				healthAmount = 1;
				curHealth = maxHealth;
				gainHealth = false;
			}
			healthSlider.sliderValue = healthAmount;
		}
		
		//Increase/Decrease based on if bool is true for energy bar
		if (loseEnergy){
			 // Energy can dip just below zero, as 0.001 minus 0.002; the next step then stops the
			 // drain and tells the player it is out.
			 if (energyAmount > 0){
				energyAmount -= loseSpeed * 50;
			 } else {
			 	loseEnergy = false;
				PlayerOutOfEnergy();
			 }
			energySlider.sliderValue = energyAmount;
		} else if (gainEnergy){
				// Without a clamp, energy can end just above 1.
				if (energyAmount < 1){
				energyAmount += gainSpeed;
			} else {
				gainEnergy = false;
			}
			energySlider.sliderValue = energyAmount;
		}
	}
	
	/// <summary>
	/// Fills both bars; the caller sets curHealth.
	/// </summary>
	private void MaxOutStats(){
		healthAmount = 1;
		energyAmount = 1;
		healthSlider.sliderValue = energyAmount;
		energySlider.sliderValue = energyAmount;
	}
	
	/// <summary>
	/// Cancels a pending drain so it does not cut regeneration short.
	/// </summary>
	private void GainHealth(){
		CancelInvoke("StartLosingHealth");
		gainHealth = true;
		loseHealth = false;
	}
	
	/// <summary>
	/// In time trial energy never drains. Pending stop and refill calls are cancelled so the
	/// caller's own stop time decides when draining ends.
	/// </summary>
	private void LoseEnergy(){
		if (curGameStyle == GameStyle.survival){
			CancelInvoke("StopLosingEnergy");
			CancelInvoke("StartGainingEnergy");
			gainEnergy = false;
			loseEnergy = true;
		}
	}
	
	private void StopGainingHealth(){
		gainHealth = false;
		CancelInvoke("StartLosingHealth");
		// Drain starts after loseDelay, 10 s; the cancel keeps a single countdown pending.
		Invoke("StartLosingHealth", loseDelay);
	}
	
	private void StopLosingEnergy(){
		loseEnergy = false;
		// Refill begins 5 s after draining stops, unless another action cancels it first.
		Invoke("StartGainingEnergy", loseDelay/2);
	}
	
	private void StartLosingHealth(){
		loseHealth = true;
	}
	
	private void StartGainingEnergy(){
		gainEnergy = true;
	}
	
	/// <summary>
	/// Inserts a comma every three digits from the right. Example: 1234567 has 7 digits, giving
	/// 1,234,567.
	/// </summary>
	private string GetCommaString(int intAmount){
		string tempString = intAmount.ToString();
		//Add commas to the numbers;
		string commaString = String.Empty;
		if (tempString.Length < 4){
			commaString = tempString;
		} else if(tempString.Length < 7){
			commaString = tempString.Substring(0, tempString.Length-3) + "," + tempString.Substring(tempString.Length-3, 3);
		} else if (tempString.Length < 10){
			commaString = tempString.Substring(0,tempString.Length-6) + "," + tempString.Substring(tempString.Length-6, 3) + "," + tempString.Substring(tempString.Length-3, 3);
		} else if (tempString.Length < 13){
			commaString = tempString.Substring(0,tempString.Length-9) + "," + tempString.Substring(tempString.Length-9, 3) + "," + tempString.Substring(tempString.Length-6, 3) + "," + tempString.Substring(tempString.Length-3, 3);
		} else if (tempString.Length < 16){
			commaString = tempString.Substring(0,tempString.Length-12) + "," + tempString.Substring(tempString.Length-12, 3) + "," + tempString.Substring(tempString.Length-9, 3) + "," + tempString.Substring(tempString.Length-6, 3) + "," + tempString.Substring(tempString.Length-3, 3);
		}
		return commaString;
	}
	
	/// <summary>
	/// Formats as minutes:seconds:hundredths, each at least two digits. Example: 75.5 gives 1
	/// minute, 15 seconds and 50 hundredths, so 01:15:50.
	/// </summary>
	private string GetTimeString(float tempTime){
		double seconds = Mathf.FloorToInt(tempTime); 
            double decimalSeconds = tempTime - seconds;
            
            int intSeconds = (int)seconds;
            
            int minutes = intSeconds / 60;
            int leftoverSeconds = intSeconds % 60;
            
            // Hundredths are truncated, not rounded.
            int decimals = (int)(decimalSeconds * 100);
            
            string minuteString = String.Empty;
            
            if (minutes < 10){
            	minuteString = "0" + minutes.ToString();	
            } else {
            	minuteString = minutes.ToString();
            }
            
            string secondString = String.Empty;
            
            if (leftoverSeconds < 10){
            	secondString = "0" + leftoverSeconds.ToString();
            } else {
            	secondString = leftoverSeconds.ToString();
            }
            
            string decimalString = String.Empty;
            
            if (decimals < 10){
            	decimalString = "0" + decimals.ToString();
            } else {
            	decimalString = decimals.ToString();
            }
            
            string timeString = minuteString + ":" + secondString + ":" + decimalString;
            
            return timeString;
            
	}
	
	private void FlashScreen(){
		// Fades the flash in, then out again after 1 s.
		flashSpriteTween.Play(true);
		Invoke("UnflashScreen", 1);
	}
	
	private void UnflashScreen(){
		flashSpriteTween.Play(false);
	}
	
	private void FlashHurt(){
		// Reset after Play restarts the hurt fade from its start; it fades out after 0.2 s.
		damageSpriteTween.Play(true);
		damageSpriteTween.Reset();
		Invoke("UnflashHurt", 0.2f);
	}
	
	private void UnflashHurt(){
		damageSpriteTween.Play(false);
	}
	
	public void ShowDrinkButton(bool doShow){
		NGUITools.SetActive(drinkButton, doShow);
	}
	
	private void ShowStatsPanel(){
		DeactivateAllPanels();
		NGUITools.SetActive(statsPanel, true);
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		
		stats_junkDestroyedLabel.text = civiliansDestroyed.ToString();
		stats_housesDestroyedLabel.text = buildingsDestroyed.ToString();
		stats_soldiersDestroyedLabel.text = soldiersDestroyed.ToString();
		stats_tanksDestroyedLabel.text = tanksDestroyed.ToString();
	}
	
	private void DeactivateAllPanels(){
		NGUITools.SetActive(statsPanel, false);
		NGUITools.SetActive(resetPromptPanel, false);
	}
	
	/// <summary>
	/// timeScale 0 halts FixedUpdate and scaled-time Invoke calls, freezing the bars, spawns and
	/// clock until ResumeGame.
	/// </summary>
	private void PauseGame(){
		Time.timeScale = 0;
		DeactivateAllPanels();
		ShowStatsPanel();
		NGUITools.SetActive(hudPanel, true);
		NGUITools.SetActive(gamePanel, false);
		
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	private void ResumeGame(){
		Time.timeScale = 1;
		DeactivateAllPanels();
		NGUITools.SetActive(hudPanel, false);
		NGUITools.SetActive(gamePanel, true);
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	private void RestartGame(){
		// timeScale is restored first, since it carries over to the loaded scene; scene 1 is
		// survival, scene 2 time trial.
		Time.timeScale = 1;
		if (curGameStyle == GameStyle.survival){
			Application.LoadLevel(1);
		} else {
			Application.LoadLevel(2);
		}
	
	}
	
	private void QuitGame(){
		Time.timeScale = 1;
		Application.LoadLevel(0);
	}
	
	private void ResetData(){
		NGUITools.SetActive(resetPromptPanel, false);
		// Clears every saved key, high scores included, then resets progress to level 1 and ends
		// the current run.
		PlayerPrefs.DeleteAll();
		curLevel = 1;
		maxHealth = 100;
		curExperience = 0;
		experienceToNextLevel = 2500;
		UpdateExperienceDisplay();
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		
		PlayerKilled();
	}
	
	private void CancelReset(){
		NGUITools.SetActive(resetPromptPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	private void ResetClock(){
		curRaceTime = 120.0f;
		UpdateGameClockLabel();
	}
	
	private void BeginClock(){
		CancelInvoke("IterateClockAmount");
		// Cancelling first keeps a single repeating tick; each tick takes 0.01 s from the 120 s
		// budget.
		InvokeRepeating("IterateClockAmount", 0.01f, 0.01f);
	}
	
	private void StopClock(){
		CancelInvoke("IterateClockAmount");
	}
	
	private void IterateClockAmount(){
		curRaceTime -= 0.01f;
		
		// At zero the run ends, ticks stop and the clock is clamped so it shows 00:00:00.
		if (curRaceTime <= 0){
			PlayerKilled();
			StopClock();
			curRaceTime = 0;
		}
		
		UpdateGameClockLabel();
	}
	
	private void UpdateGameClockLabel(){
		timeTrialClockLabel.text = GetTimeString(curRaceTime);
	}
	
	/// <summary>
	/// These three open external pages through Application.OpenURL and change no game state.
	/// </summary>
	private void VisitFacebook(){
		Application.OpenURL("http://www.facebook.com/examplestudio");
	}
	
	private void VisitTwitter(){
		Application.OpenURL("http://www.twitter.com/examplestudio");
	}
	
	private void MoreGames(){
		Application.OpenURL("market://search?q=Example Studio");
	}
}
