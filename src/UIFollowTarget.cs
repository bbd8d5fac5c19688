using UnityEngine;

/// <summary>
/// Attaching this script to an object will make it follow the specified target.
/// </summary>

[AddComponentMenu("NGUI/Examples/Follow Target")]
public class UIFollowTarget : MonoBehaviour
{
	/// <summary>
	/// Target that will be followed.
	/// </summary>

	public Transform target;

	/// <summary>
	/// Game camera to use. If none, then main camera is implied.
	/// </summary>

	[SerializeField] Camera mGameCamera;

	/// <summary>
	/// UI Camera that will be used for the target to screen space calculations.
	/// </summary>

	[SerializeField] Camera mGUICamera;

	void Start () {
		if (mGameCamera == null) {
			mGameCamera = Camera.main;
		}
	}

	/// <summary>
	/// Places this object where the target appears: its viewport point on the game camera, turned
	/// back into a world point by the GUI camera.
	/// </summary>
	void Update () {
		transform.position = mGUICamera.ViewportToWorldPoint(mGameCamera.WorldToViewportPoint(target.position));
	}
}
