// Stand-in for LeanTween, the tween library the game's scripts were written with: nothing in this
// project starts a tween, so cancel has nothing to stop.
using UnityEngine;

public static class LeanTween {
	public static void cancel (GameObject go) {}
}
