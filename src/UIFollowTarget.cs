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

	/// <summary>
	/// Start and Update are empty, so nothing moves yet; target and both cameras are only stored as
	/// set in the inspector.
	/// </summary>
	void Start () {
	
	}

	void Update () {

	}
}
