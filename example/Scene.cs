// The round's scene, built as Unity's loader would build it from a scene file: the objects, their
// components and every serialized field. The tests build their rounds with this same code.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene {
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static T Get<T> (object target, string field) => (T)target.GetType().GetField(field, Fields).GetValue(target);

	static void Set (object target, string field, object value) => target.GetType().GetField(field, Fields).SetValue(target, value);

	/// <summary>Builds the round in that mode and starts its scripts, as Unity does before the first frame.</summary>
	public static SimManager Build (SimManager.GameStyle style) {
		Engine.Clear();
		Application.levelRequested = false;
		Application.loadedLevel = style == SimManager.GameStyle.survival ? 1 : 2;
		GameObject player = Thing("Player", "Player", typeof(Collider), typeof(Animator), typeof(PlayerController), typeof(SquashChecker), typeof(AnimTriggers));
		SimManager sim = Thing("SimManager", "Untagged", typeof(SimManager)).GetComponent<SimManager>();
		sim.curPlayer = player.GetComponent<PlayerController>();
		foreach (FieldInfo f in typeof(SimManager).GetFields(Fields)) {
			if (f.IsDefined(typeof(SerializeField)) && !f.FieldType.IsArray && !f.FieldType.IsEnum) {
				f.SetValue(sim, Part(f.Name, f.FieldType));
			}
		}
		Set(sim, "curGameStyle", style);
		foreach (string panel in new[] { "hudPanel", "statsPanel", "resetPromptPanel", "endPanel", "drinkButton", "targetPanel",
				style == SimManager.GameStyle.survival ? "timeTrialPanel" : "survivalPanel" }) {
			Get<GameObject>(sim, panel).SetActive(false);
		}
		Set(sim, "points_PointGainLabels", Enumerable.Range(0, 3).Select(i => {
			UILabel label = (UILabel)Part("points_PointGainLabel" + i, typeof(UILabel));
			label.gameObject.AddComponent<TweenAlpha>().enabled = false;
			return label;
		}).ToArray());
		Set(sim, "dinosaurInformationArray", new SimManager.DinoInfo[0]);
		Set(sim, "militarySpawnPoints", new[] { Place("militarySpawnPoint0", -20), Place("militarySpawnPoint1", 20) });
		GameObject spawner = Thing("Spawner", "Untagged", typeof(Collider), typeof(ProximityEnemySpawner));
		spawner.transform.position = new Vector3(10, 0, 10);
		Set(sim, "enemySpawnPoints", new[] { spawner.GetComponent<ProximityEnemySpawner>() });

		GameObject civilian = Prefab("Snack", typeof(Rigidbody), typeof(Animator), typeof(EnemyBehaviorController), typeof(EnemyIdleBehavior), typeof(PerimeterDetectionScript));
		Set(civilian.GetComponent<PerimeterDetectionScript>(), "myBehaviorController", civilian.GetComponent<EnemyBehaviorController>());
		Set(sim, "enemyDinosaurList", new[] { Pool(civilian, 6, 3), Pool(Prefab("Soldier", typeof(SoldierScript)), 4, 1), Pool(Tank(2), 2, 1), Pool(Tank(3), 2, 1) });

		Thing("JumpTrigger", "Untagged", typeof(Collider));
		UIFollowTarget follower = Thing("Follower", "Untagged", typeof(UIFollowTarget)).GetComponent<UIFollowTarget>();
		follower.target = player.transform;
		Set(follower, "mGUICamera", Get<Camera>(sim, "uiCam"));
		Engine.StartNew();
		return sim;
	}

	static GameObject Thing (string name, string tag, params Type[] components) {
		GameObject go = new GameObject(name) { tag = tag };
		foreach (Type type in components) {
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>A serialized field's object: panels, labels and sliders under their field's name, the skill buttons with their sprite, tweens idle until played.</summary>
	static object Part (string name, Type type) {
		if (type == typeof(AudioClip)) return new AudioClip { name = name };
		GameObject go = new GameObject(name);
		if (type == typeof(GameObject)) return go;
		if (type == typeof(Transform)) return go.transform;
		if (type == typeof(SkillButton)) go.AddComponent<UISprite>();
		if (name == "gameCam") {
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0, 10, -10);
		}
		Component part = go.AddComponent(type);
		part.enabled = !(part is TweenAlpha);
		return part;
	}

	static Transform Place (string name, float x) {
		Transform t = new GameObject(name).transform;
		t.position = new Vector3(x, 0, 20);
		return t;
	}

	static GameObject Prefab (string tag, params Type[] components) {
		GameObject go = Thing(tag, tag, components);
		go.AddComponent<Collider>();
		go.SetActive(false);
		return go;
	}

	/// <summary>A tank for pool 2 or 3, firing a heavier shell than a soldier.</summary>
	static GameObject Tank (int poolIndex) {
		TankScript tank = Prefab("Tank", typeof(TankScript)).GetComponent<TankScript>();
		Set(tank, "poolIndex", poolIndex);
		Set(tank, "damage", 20);
		Set(tank, "fireRate", 3f);
		return tank.gameObject;
	}

	static SimManager.Dinosaurs Pool (GameObject prefab, int amountToPool, int toSpawn) {
		return new SimManager.Dinosaurs { dinoPrefab = prefab, amountToPool = amountToPool, minToSpawn = toSpawn, maxToSpawn = toSpawn };
	}

	/// <summary>The first active object with that name or tag.</summary>
	public static GameObject Find (string nameOrTag) {
		return Engine.objects.FirstOrDefault(o => o.activeSelf && (o.name == nameOrTag || o.tag == nameOrTag))
			?? throw new ArgumentException("no active object named or tagged " + nameOrTag);
	}

	/// <summary>A typed value: a number, true or false, or else a tag standing for the first active object with it.</summary>
	public static object Value (string word) {
		if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number)) return number;
		if (bool.TryParse(word, out bool flag)) return flag;
		return Find(word);
	}
}
