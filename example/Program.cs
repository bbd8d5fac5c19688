// The start: does Unity's part for the game's scripts and no more. It builds the round's scene, then
// reads one command a line from standard input (see the README) and prints the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
	public static void Main (string[] args) {
		// With no argument the round is survival. An unknown mode name makes Enum.Parse throw
		// here, outside the try, which ends the program.
		SimManager sim = Scene.Build(args.Length > 0 ? Enum.Parse<SimManager.GameStyle>(args[0]) : SimManager.GameStyle.survival);
		// Reads until ReadLine gives null, at the end of input.
		for (string line; (line = Console.ReadLine()) != null; ) {
			try {
				Do(sim, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			} catch (Exception e) {
				// SendMessage calls through reflection, which wraps the game's exception in a
				// TargetInvocationException, so the inner exception's message is shown.
				Console.WriteLine("cannot do '" + line + "': " + (e.InnerException ?? e).Message);
			}
			// LoadLevel and Quit only set flags, so they are acted on here, after each command has
			// finished.
			if (Application.quitRequested) {
				Console.WriteLine("the game quit");
				return;
			}
			if (Application.levelRequested) {
				if (Application.loadedLevel == 0) {
					Console.WriteLine("level 0 is the menu, which is not part of this project: ending");
					return;
				}
				// Build clears the engine and resets levelRequested, so one load request is
				// handled only once.
				sim = Scene.Build(Application.loadedLevel == 2 ? SimManager.GameStyle.timetrial : SimManager.GameStyle.survival);
				Console.WriteLine("level " + Application.loadedLevel + " loaded");
			}
		}
	}

	static void Do (SimManager sim, string[] words) {
		switch (words.FirstOrDefault()) {
		// The seconds become 0.02 s frames: "wait 1" runs 50 frames.
		case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
		case "key":
			Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
			// GetKeyDown sees a press only during the next frame, so exactly one frame is run.
			Engine.Run(Engine.step);
			break;
		// "send PlayerHit 30" passes 30 as a float, which SendMessage converts to the parameter's
		// type.
		case "send": sim.gameObject.SendMessage(words[1], words.Length > 2 ? Scene.Value(words[2]) : null); break;
		case "enter":
		case "exit": Engine.Trigger(sim.curPlayer.gameObject, Scene.Find(words[1]), words[0] == "enter"); break;
		case "show": Show(sim); break;
		// A blank line has no first word and lands here too; the catch prints the message.
		default: throw new FormatException("the commands are wait, key, send, enter, exit and show");
		}
	}

	/// <summary>Every label, slider and skill sprite, the panels that are on, what is out of the pools, the player and the follower.</summary>
	static void Show (SimManager sim) {
		foreach (GameObject go in Engine.objects) {
			if (go.GetComponent<UILabel>() != null) Console.WriteLine(go.name + ": " + go.GetComponent<UILabel>().text);
			if (go.GetComponent<UISlider>() != null) Console.WriteLine(go.name + ": " + go.GetComponent<UISlider>().sliderValue.ToString("0.000"));
			if (go.GetComponent<SkillButton>() != null) Console.WriteLine(go.name + " fill: " + go.GetComponent<UISprite>().fillAmount.ToString("0.00"));
		}
		// Each GameObject field of SimManager that is not public is treated as a panel and listed
		// while it is active.
		Console.WriteLine("panels on: " + string.Join(", ", typeof(SimManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
			.Where(f => f.FieldType == typeof(GameObject) && ((GameObject)f.GetValue(sim)).activeSelf).Select(f => f.Name)));
		// Pooled copies are the ones whose names end in "(Clone)", grouped by tag with their
		// counts.
		Console.WriteLine("out of the pools: " + string.Join(", ", Engine.objects.Where(o => o.activeSelf && o.name.EndsWith("(Clone)"))
			.GroupBy(o => o.tag).Select(g => g.Count() + " " + g.Key)));
		Animator animator = sim.curPlayer.GetComponent<Animator>();
		Console.WriteLine("player: " + string.Join(", ", new[] { "Dead", "Run", "JumpDown" }.Select(flag => flag + " " + animator.GetBool(flag)))
			+ ", scale " + sim.curPlayer.transform.localScale.x.ToString("0.0") + ", at " + sim.curPlayer.transform.position);
		Console.WriteLine("follower at " + Scene.Find("Follower").transform.position);
		Console.WriteLine("timeScale " + Time.timeScale + ", level " + Application.loadedLevel);
	}
}
