/*
 * A third-person camera that follows a player and sets the scene fog every frame. A left click
 * toggles between two modes. The locked mode sits behind the player's facing. The free mode moves
 * the camera with keys and orbits it around the player with the mouse. In both modes the camera
 * ends each frame looking at the player.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour {

	private Camera camera;

	public PlayerControls player;
	bool locked = true;
	public float yOffset, zOffset, xSensitivity, ySensitivity, thirdPersonYOffset, thirdPersonZOffset;

	public float fogDensity, fogStartDistance, fogEndDistance;
	public FogMode fogMode;

	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera> ();
		// The background takes the fog colour, so empty sky blends into distant fog.
		camera.backgroundColor = RenderSettings.fogColor;
		RenderSettings.fog = true;
		CalculateInitialPosition ();
	}

	/// <summary>
	/// This runs after Update, so the player has already moved this frame. The fog fields are
	/// copied into RenderSettings every frame, so inspector edits apply live.
	/// </summary>
	void LateUpdate() {

		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogEndDistance = fogEndDistance;

		if (Input.GetKeyDown (KeyCode.Mouse0)) {
			locked = !locked;
		}

		if (locked) {
			ProcessRotationLocked ();
		} else {
			ProcessRotationUnlocked ();
		}
	}

	private void CalculateInitialPosition()
	{

		// The start offset is along world Z, not along the player's facing.
		transform.position = player.transform.position + new Vector3(0, thirdPersonYOffset, thirdPersonZOffset);
	}

	private void ProcessRotationLocked()
	{

		// The camera stays behind the player along its forward vector, so it swings when the
		// player turns.
		transform.position = player.transform.position + new Vector3(0, thirdPersonYOffset, 0) - player.transform.forward * thirdPersonZOffset;
		transform.LookAt (player.transform);

	}

	private void ProcessRotationUnlocked() {

		if (Input.GetKey (KeyCode.W)) {
			this.gameObject.transform.position += player.speed * Time.deltaTime * player.transform.forward;
		}		
		if (Input.GetKey (KeyCode.Space)) {
			this.gameObject.transform.position += player.transform.up * Time.deltaTime * player.speed;
		} else if (Input.GetKey (KeyCode.LeftControl)) {
			this.gameObject.transform.position -= player.transform.up * Time.deltaTime * player.speed;
		}

		// Mouse deltas become Euler angles in world axes about the player, scaled by sensitivity
		// and frame time.
		transform.position = RotatePointAroundPivot (transform.position, player.transform.position,
			new Vector3 (-Input.GetAxis ("Mouse Y") * ySensitivity * Time.deltaTime, Input.GetAxis ("Mouse X") * xSensitivity * Time.deltaTime, 0));

		transform.LookAt (player.transform);
	}

	/// <summary>
	/// Rotates the offset from the pivot and adds the pivot back. For example, point (0,0,5) with
	/// the pivot at the origin and angles (0,90,0) gives (5,0,0).
	/// </summary>
	private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		return Quaternion.Euler (angles) * (point - pivot) + pivot;
	}
}
