/*
 * Each test builds a survival or time-trial round with Scene.Build, drives it by sending
 * SimManager messages, firing triggers and running Engine frames, then reads labels, sliders, pool
 * counts, animator flags and saved PlayerPrefs. Round is the shared base: it points PlayerPrefs at
 * a fresh file per test, holds the built SimManager, and after the test restores the static
 * timeScale and quit flag. Play has to run before any helper that reads sim. Engine.Run turns
 * seconds into 0.02 s frames, so most checks sit a frame or a few either side of the moment they
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one clock: rounds run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a round built by the example's scene code, with its own PlayerPrefs file.</summary>
public abstract class Round : IDisposable {
	/// <summary>
	/// Null until Play runs; every helper below reads it.
	/// </summary>
	protected SimManager sim;

	protected Round () {
		// xUnit makes a new instance for each test, so each test gets its own file.
		// GetTempFileName creates it empty, and an empty file loads as no keys, the same as a
		// round with nothing saved.
		PlayerPrefs.path = Path.GetTempFileName();
	}

	public void Dispose () {
		File.Delete(PlayerPrefs.path);
		// Time is static, so a test that pauses and never resumes would otherwise leave the next
		// round frozen at timeScale 0.
		Time.timeScale = 1;
		Application.quitRequested = false;
	}

	/// <summary>
	/// Calling it a second time in one test starts a fresh round on the same prefs file, which is
	/// how the saved level is checked.
	/// </summary>
	protected void Play (SimManager.GameStyle style = SimManager.GameStyle.survival) => sim = Scene.Build(style);
	protected T Get<T> (string field) => Scene.Get<T>(sim, field);
	protected string Text (string label) => Get<UILabel>(label).text;
	protected bool On (string panel) => Get<GameObject>(panel).activeSelf;
	protected float Slider (string slider) => Get<UISlider>(slider).sliderValue;
	protected void Send (string message, object value = null) => sim.gameObject.SendMessage(message, value);
	protected void Enter (string name, bool enter = true) => Engine.Trigger(sim.curPlayer.gameObject, Scene.Find(name), enter);
	/// <summary>
	/// Only pooled copies count: Instantiate names them with "(Clone)", while the inactive prefabs
	/// keep their plain names.
	/// </summary>
	protected int Out (string tag) => Engine.objects.Count(o => o.activeSelf && o.tag == tag && o.name.EndsWith("(Clone)"));
	/// <summary>
	/// Index order comes from Scene.Build: 0 civilians, 1 soldiers, 2 and 3 the two tank pools.
	/// </summary>
	protected SimManager.Dinosaurs Pool (int index) => Get<SimManager.Dinosaurs[]>("enemyDinosaurList")[index];
	protected bool Flag (GameObject go, string flag) => go.GetComponent<Animator>().GetBool(flag);
}

public class RoundStartTests : Round {
	[Fact]
	public void SavedLevelAndExperienceSetTheBarsPlayerAndSpawns () {
		PlayerPrefs.SetInt("curLevel", 3);
		PlayerPrefs.SetInt("curExperience", 700);
		Play();
		// Straight after building, pool 0 holds only one civilian. One second later all four pools
		// are full at their amountToPool of 6, 4, 2, 2.
		Assert.Equal(1, Pool(0).amountInPool);
		Engine.Run(1);
		Assert.Equal(new[] { 6, 4, 2, 2 }, Enumerable.Range(0, 4).Select(i => Pool(i).amountInPool));
		// At level 3, max health is 100 × (1 + 2/5) = 140, the same 20% step as bite damage. The
		// experience needed rises by 500 a level: 2,500 at 1, 3,000 at 2, 3,500 at 3.
		Assert.Equal(new[] { "3", "140/140", "700/3,500" }, new[] { "stats_levelLabel", "stats_healthLabel", "experienceLabel" }.Select(Text));
		Assert.Equal(new[] { 1f, 1f }, new[] { "healthSlider", "energySlider" }.Select(Slider));
		// SetSize(3) gives 1 + 2/10 = 1.2 on every axis.
		Assert.Equal(1.2f, sim.curPlayer.transform.localScale.x, 3);
		// SetAttackDamage(3) gives ceil(10 × 1.4) = 14.
		Assert.Equal(14, Scene.Get<int>(sim.curPlayer, "attackDamage"));
		// That makes 5.1 s in all, just past the first five-second soldier spawn.
		Engine.Run(4.1f);
		Assert.Equal(1, Out("Soldier"));
	}

	[Fact]
	public void WithNothingSavedTheRoundStartsAtLevelOne () {
		Play();
		Assert.Equal(new[] { "1", "100/100", "1/2,500" }, new[] { "stats_levelLabel", "stats_healthLabel", "experienceLabel" }.Select(Text));
	}

	[Fact]
	public void TimeTrialCountsDownWithoutDamageOrDrainAndEndsWithItsOwnHighScore () {
		Play(SimManager.GameStyle.timetrial);
		Engine.Run(0.5f);
		// After 25 frames the clock should read 01:59:50. Adding 0.02 in floats can land a
		// hundredth short, so 49 is accepted too.
		Assert.Matches("^01:59:(49|50)$", Text("timeTrialClockLabel"));
		Send("PlayerHit", 30);
		Send("Attack", 0.5f);
		Send("DestroyBigBuilding");
		Engine.Run(1);
		Assert.Equal(new[] { "100/100", "100%" }, new[] { "stats_healthLabel", "stats_energyLabel" }.Select(Text));
		// That makes 120.5 s in all, past the two-minute clock.
		Engine.Run(119);
		Assert.Equal("00:00:00", Text("timeTrialClockLabel"));
		Assert.True(Flag(sim.curPlayer.gameObject, "Dead"));
		Engine.Run(4.1f);
		Assert.True(On("endPanel"));
		// The only points are the 150 for the big building. They go to the time-trial key, and the
		// survival HighScore stays 0.
		Assert.Equal("150", Text("end_highPointsLabel"));
		Assert.Equal(new[] { 150, 0 }, new[] { "TimeTrialHighScore", "HighScore" }.Select(key => PlayerPrefs.GetInt(key)));
	}
}

public class EnemyTests : Round {
	[Fact]
	public void CiviliansComeForThePlayerAndThoseLeftGoBackCounted () {
		Play();
		Engine.Run(1);
		// Neither collider is the player's, so the spawner ignores this trigger.
		Engine.Trigger(Scene.Find("JumpTrigger"), Scene.Find("Spawner"), true);
		Assert.Equal(0, Out("Snack"));
		Enter("Spawner");
		// The pool's min and max are both 3, and the civilians are placed at the spawner's
		// position, x 10.
		Assert.Equal(3, Out("Snack"));
		Assert.Equal(10, Scene.Find("Snack").transform.position.x);
		Enter("Snack");
		Enter("Spawner", false);
		Engine.Run(0.02f);
		// All three civilians still out went back when the player left: pool 0 is full at 6 again,
		// and the junk label counts 3.
		Assert.Equal(0, Out("Snack"));
		Assert.Equal(6, Pool(0).amountInPool);
		Assert.Equal("3", Text("stats_junkDestroyedLabel"));
	}

	[Fact]
	public void ASpawnerGivesWhatThePoolHoldsWhileItFills () {
		Play();
		Enter("Spawner");
		// Before the pool has filled it holds one civilian, so the spawner takes that one and
		// leaves the pool empty.
		Assert.Equal(1, Out("Snack"));
		Assert.Equal(0, Pool(0).amountInPool);
	}

	[Fact]
	public void SoldiersComeEveryFiveSecondsShootAndStopAtDeath () {
		Play();
		Engine.Run(5.1f);
		Assert.Equal(1, Out("Soldier"));
		Engine.Run(2);
		// One shot lands in the 2 s after the soldier appears, since a soldier's fireRate is 2 s
		// and its damage 5.
		Assert.Equal("95/100", Text("stats_healthLabel"));
		Send("PlayerHit", 100);
		Engine.Run(5);
		// Still the same single soldier five seconds after the player's death.
		Assert.Equal(1, Out("Soldier"));
	}

	[Fact]
	public void NoSoldiersWhileThePoolHoldsNoMoreThanABatch () {
		Play();
		// With maxToSpawn 4 and amountToPool 4, a whole batch would empty the pool, so no soldier
		// comes.
		Pool(1).maxToSpawn = 4;
		Engine.Run(5.1f);
		Assert.Equal(0, Out("Soldier"));
	}

	[Theory]
	[InlineData(3, 0, 0)]
	[InlineData(4, 1, 0)]
	[InlineData(8, 1, 1)]
	public void TanksJoinAboveLevelsThreeAndSeven (int level, int fromPool2, int fromPool3) {
		PlayerPrefs.SetInt("curLevel", level);
		Play();
		Engine.Run(5.1f);
		// Level 3 brings no tank, level 4 one from pool 2, level 8 one from each tank pool.
		Assert.Equal(new[] { 2 - fromPool2, 2 - fromPool3 }, new[] { Pool(2).amountInPool, Pool(3).amountInPool });
	}

	[Fact]
	public void SquashingSendsEachEnemyBackToItsPoolForPoints () {
		PlayerPrefs.SetInt("curLevel", 8);
		Play();
		Engine.Run(5.1f);
		Enter("Spawner");
		// Inside the JumpTrigger the player has JumpDown set, so each enemy it enters next is
		// squashed.
		Enter("JumpTrigger");
		Enter("Snack");
		Enter("Soldier");
		Enter("Tank");
		// The first tank was squashed back to its pool, so Find gives the other one, and it
		// explodes back into pool 3.
		Scene.Find("Tank").GetComponent<TankScript>().Explode();
		Engine.Run(0.02f);
		Assert.Equal("100", Text("totalPointsLabel"));
		// Pool 0 holds 4 because three civilians went out and one came back squashed. Both tank
		// pools are full again.
		Assert.Equal(new[] { 4, 4, 2, 2 }, Enumerable.Range(0, 4).Select(i => Pool(i).amountInPool));
		Assert.Equal(new[] { "1", "1", "2", "0" }, new[] { "stats_junkDestroyedLabel", "stats_soldiersDestroyedLabel", "stats_tanksDestroyedLabel", "stats_housesDestroyedLabel" }.Select(Text));
	}

	[Fact]
	public void OnlyThePlayerScaresACivilianThroughItsPerimeter () {
		Play();
		Engine.Run(1);
		Enter("Spawner");
		GameObject civilian = Scene.Find("Snack");
		// Only a collider tagged Player counts as a breach; the JumpTrigger is untagged.
		Engine.Trigger(Scene.Find("JumpTrigger"), civilian, true);
		Assert.False(Flag(civilian, "Scared"));
		Enter("Snack");
		Assert.True(Flag(civilian, "Scared"));
	}
}

public class PlayerTests : Round {
	[Fact]
	public void SkillsFireTheirCooldownDrainEnergyAndRoarScares () {
		Play();
		Engine.Run(1);
		Enter("Spawner");
		Send("Attack", 0.5f);
		Engine.Run(0.3f);
		Assert.True(Get<SkillButton>("biteCooldownSprite").GetComponent<UISprite>().fillAmount > 0);
		// The energy label shows what one bite cost after 0.3 s.
		Assert.Equal("97%", Text("stats_energyLabel"));
		Send("MakeAllEnemiesReact", 2);
		Assert.All(Engine.objects.Where(o => o.activeSelf && o.tag == "Snack"), civilian => Assert.True(Flag(civilian, "Scared")));
		Engine.Run(6);
		Assert.True(Slider("energySlider") > 0.93f);
	}

	[Fact]
	public void RunningDryStopsThePlayerRunning () {
		Play();
		sim.curPlayer.GetComponent<Animator>().SetBool("Run", true);
		// Six one-second runs, spaced 1.9 s apart, drain energy faster than it comes back.
		for (int i = 0; i < 6; i++) {
			Send("Run", 1);
			Engine.Run(1.9f);
		}
		Assert.False(Flag(sim.curPlayer.gameObject, "Run"));
		Assert.False(sim.HasEnergy());
	}

	[Fact]
	public void SkillButtonFillsOverItsCooldownAndAllowsOneUseAfterIt () {
		Play();
		SkillButton button = Get<SkillButton>("drinkCooldownSprite");
		// A button that has not fired yet can be used.
		Assert.True(button.InUseSkill());
		button.Fire(2);
		Engine.Run(1);
		// Halfway through a 2 s cooldown the fill is 0.5, checked to one decimal.
		Assert.Equal(0.5f, button.GetComponent<UISprite>().fillAmount, 1);
		Engine.Run(1.1f);
		Assert.Equal(0, button.GetComponent<UISprite>().fillAmount);
		Assert.True(button.InUseSkill());
		// The first call after the cooldown allows the use; the very next call is refused.
		Assert.False(button.InUseSkill());
	}

	[Fact]
	public void EatingGivesPointsAndHealthDrainsTwelveSecondsLater () {
		Play();
		// Keeps soldiers from spawning, so no shots touch health during the twelve seconds.
		Pool(1).maxToSpawn = 4;
		Engine.Run(1);
		Enter("Spawner");
		// The GameObject is not IConvertible, so Send hands it to EatEnemy as it is.
		Send("EatEnemy", Scene.Find("Snack"));
		Assert.Equal("150", Text("totalPointsLabel"));
		// 6 − 3 out + 1 eaten and returned = 4.
		Assert.Equal(4, Pool(0).amountInPool);
		Engine.Run(11.9f);
		// Eating happened at 1 s, so this is still 0.1 s before the twelve seconds are up.
		Assert.Equal(1, Slider("healthSlider"));
		Engine.Run(0.3f);
		Assert.True(Slider("healthSlider") < 1);
	}

	[Fact]
	public void HitsHurtHealthComesBackAndDeathShowsTheEndPanel () {
		PlayerPrefs.SetInt("HighScore", 100);
		Play();
		Pool(1).maxToSpawn = 4;
		Send("PlayerHit", 30);
		Engine.Run(0.1f);
		Assert.Equal("70/100", Text("stats_healthLabel"));
		// Read after a few frames, because the damage tween only moves while frames run.
		Assert.True(Get<TweenAlpha>("damageSpriteTween").alpha > 0);
		Engine.Run(10.5f);
		Assert.True(Slider("healthSlider") > 0.71f);
		Send("DestroyBigBuilding");
		Send("PlayerHit", 100);
		// The 100-point hit kills the player; the check after it shows that hits on a dead player
		// change nothing.
		float health = Slider("healthSlider");
		Send("PlayerHit", 30);
		Assert.Equal(health, Slider("healthSlider"));
		Assert.True(Flag(sim.curPlayer.gameObject, "Dead"));
		Assert.False(On("gamePanel"));
		Engine.Run(4.1f);
		Assert.True(On("endPanel"));
		// Points 150 beat the saved 100, so the high score becomes 150.
		Assert.Equal(new[] { "150", "150" }, new[] { "end_pointsLabel", "end_highPointsLabel" }.Select(Text));
		Assert.Equal(150, PlayerPrefs.GetInt("HighScore"));
	}

	[Fact]
	public void LevelUpCarriesTheSurplusGrowsThePlayerAndSavesTheLevel () {
		PlayerPrefs.SetInt("curExperience", 2400);
		Play();
		// Health is lowered first, so the full slider after the level-up shows the level-up
		// restored it.
		Send("PlayerHit", 30);
		Send("PointsForChunks");
		Assert.Contains("+10", Get<UILabel[]>("points_PointGainLabels").Select(label => label.text));
		Send("DestroyBigBuilding");
		Engine.Run(0.02f);
		// 2,400 + 10 for chunks + 150 for the building = 2,560. That passes the 2,500 needed at
		// level 1 and carries 60 into level 2's 3,000.
		Assert.Equal(new[] { "2", "60/3,000", "160" }, new[] { "stats_levelLabel", "experienceLabel", "totalPointsLabel" }.Select(Text));
		Assert.Equal(1, Slider("healthSlider"));
		Assert.Equal(1.1f, sim.curPlayer.transform.localScale.x, 3);
		string health = Text("stats_healthLabel");
		Play();
		// The new round reads level 2 back from the saved prefs.
		Assert.Equal(new[] { "2", health }, new[] { "stats_levelLabel", "stats_healthLabel" }.Select(Text));
	}

	[Fact]
	public void StatsPanelFollowsTheRoundEveryFrame () {
		Play();
		Send("PlayerHit", 30);
		// The stats labels are only refreshed in a frame, so the hit shows one frame later.
		Assert.Equal("100/100", Text("stats_healthLabel"));
		Engine.Run(0.02f);
		Assert.Equal("70/100", Text("stats_healthLabel"));
	}

	[Fact]
	public void JumpDownHoldsOnlyInsideTheJumpTrigger () {
		Play();
		Engine.Run(1);
		Enter("Spawner");
		Assert.False(Flag(sim.curPlayer.gameObject, "JumpDown"));
		Enter("JumpTrigger");
		Assert.True(Flag(sim.curPlayer.gameObject, "JumpDown"));
		Enter("JumpTrigger", false);
		Assert.False(Flag(sim.curPlayer.gameObject, "JumpDown"));
	}

	[Fact]
	public void FollowerStaysWhereThePlayerAppears () {
		Play();
		sim.curPlayer.transform.position = new Vector3(3, 0, 4);
		Engine.Run(0.02f);
		// The player's (3, 0, 4) minus gameCam's (0, 10, −10), the offset
		// Camera.WorldToViewportPoint gives here.
		Assert.Equal("(3.0, -10.0, 14.0)", Scene.Find("Follower").transform.position.ToString());
	}
}

public class MenuTests : Round {
	[Fact]
	public void PauseShowsTheStatsPanelAndResumeHidesIt () {
		Play();
		Send("PauseGame");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(new[] { true, true, false }, new[] { "hudPanel", "statsPanel", "gamePanel" }.Select(On));
		Send("ResumeGame");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(new[] { false, false, true }, new[] { "hudPanel", "statsPanel", "gamePanel" }.Select(On));
	}

	[Theory]
	[InlineData(SimManager.GameStyle.survival, "RestartGame", 1)]
	[InlineData(SimManager.GameStyle.timetrial, "RestartGame", 2)]
	[InlineData(SimManager.GameStyle.survival, "QuitGame", 0)]
	public void RestartAndQuitLoadTheirLevel (SimManager.GameStyle style, string button, int level) {
		Play(style);
		Send("PauseGame");
		Send(button);
		// Leaving the pause menu through either button puts timeScale back to 1.
		Assert.Equal(1, Time.timeScale);
		// Restart reloads the current mode's level, 1 or 2. Quit loads level 0, the menu.
		Assert.Equal(level, Application.loadedLevel);
		Assert.True(Application.levelRequested);
	}

	[Fact]
	public void ResetDataStartsOverAtLevelOneAndResetGameRevives () {
		PlayerPrefs.SetInt("curLevel", 3);
		Play();
		Get<GameObject>("resetPromptPanel").SetActive(true);
		Send("CancelReset");
		Assert.False(On("resetPromptPanel"));
		Send("ResetData");
		Engine.Run(0.02f);
		Assert.Equal(new[] { "1", "0/2,500" }, new[] { "stats_levelLabel", "experienceLabel" }.Select(Text));
		// The −1 default comes back, so the saved level key is gone.
		Assert.Equal(-1, PlayerPrefs.GetInt("curLevel", -1));
		Assert.True(Flag(sim.curPlayer.gameObject, "Dead"));
		sim.curPlayer.transform.position = new Vector3(5, 0, 5);
		Send("ResetGame");
		Assert.False(Flag(sim.curPlayer.gameObject, "Dead"));
		Assert.Equal(0, sim.curPlayer.transform.position.x);
		Assert.Equal("100/100", Text("stats_healthLabel"));
	}

	[Fact]
	public void SmallButtonsFlashShowAndLink () {
		Play(SimManager.GameStyle.timetrial);
		Engine.Run(1);
		Send("ResetClock");
		Assert.Equal("02:00:00", Text("timeTrialClockLabel"));
		Send("ShowDrinkButton", true);
		Assert.True(On("drinkButton"));
		Send("FlashScreen");
		Engine.Run(0.5f);
		// Halfway through the flash tween, checked to one decimal.
		Assert.Equal(0.5f, Get<TweenAlpha>("flashSpriteTween").alpha, 1);
		Engine.Run(1.6f);
		Assert.Equal(0, Get<TweenAlpha>("flashSpriteTween").alpha);
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// OpenURL prints "open " lines, so Console output is captured to count the three links and
		// then restored.
		Console.SetOut(output);
		Send("VisitFacebook");
		Send("VisitTwitter");
		Send("MoreGames");
		Console.SetOut(console);
		Assert.Equal(3, output.ToString().Split('\n').Count(line => line.StartsWith("open ")));
		Engine.PressKey(KeyCode.Escape);
		// One frame lets an Update see the Escape key press.
		Engine.Run(0.02f);
		Assert.True(Application.quitRequested);
	}
}

public class FormatTests : Round {
	/// <summary>
	/// Calls a private SimManager method with one argument and returns its string.
	/// </summary>
	string Call (string method, object value) => (string)typeof(SimManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sim, new[] { value });

	[Theory]
	[InlineData(999, "999")]
	[InlineData(1000, "1,000")]
	[InlineData(999999, "999,999")]
	[InlineData(1000000, "1,000,000")]
	public void CommasGoEveryThreeDigits (int amount, string shown) {
		Play();
		Assert.Equal(shown, Call("GetCommaString", amount));
	}

	[Fact]
	public void ClockShowsMinutesSecondsAndHundredths () {
		Play();
		// 75.5 s is 1 minute, 15 seconds and 50 hundredths.
		Assert.Equal("01:15:50", Call("GetTimeString", 75.5f));
	}
}
