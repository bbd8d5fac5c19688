// Stand-in for NGUI, the UI library the game's scripts were written with (outside code no registry
// serves): only the members they call. Widgets hold their values; the host prints them.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";
}

public class UISlider : MonoBehaviour {
	public float sliderValue;
}

public class UISprite : MonoBehaviour {
	public float fillAmount;
}

public static class NGUITools {
	public static void SetActive (GameObject go, bool state) {
		go.SetActive(state);
	}
}

/// <summary>
/// Moves alpha from "from" to "to" over duration seconds while enabled, forward or back, and
/// disables itself at the end.
/// </summary>
public class TweenAlpha : MonoBehaviour {
	public float from, to = 1, duration = 1, alpha;
	private float factor;
	private bool forward = true;

	public void Play (bool forward) {
		this.forward = forward;
		enabled = true;
	}

	/// <summary>Starts the tween again from its beginning.</summary>
	public void Reset () {
		factor = forward ? 0 : 1;
	}

	void Update () {
		factor = Math.Clamp(factor + (forward ? Time.deltaTime : -Time.deltaTime) / duration, 0, 1);
		alpha = from + (to - from) * factor;
		if (factor == (forward ? 1 : 0)) {
			enabled = false;
		}
	}
}
