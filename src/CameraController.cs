/*
 * Positions the scene camera each frame in LateUpdate according to ViewMode. Far mode is a damped
 * chase view behind camTarget. Top mode looks down from above topViewTarget. Near mode copies a
 * front or rear mount chosen by reverse. Static mode holds on two scene markers until staticTimer
 * sets releaseStatic, then switches to the default view. CarBehavior writes kmh and reverse every
 * frame. avoidClip can shorten the Far distance when the area behind the car is blocked. The
 * applyFov coroutine blends the field of view, and fovIsLerping stops Far mode from overwriting it
 * during a blend.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
	
	/// <summary>
	/// Far-mode follow target. While it is null, LateUpdate looks up a scene object named
	/// "camTarget" every frame until one exists.
	/// </summary>
	public Transform camTarget;
	/// <summary>
	/// Near-mode mounts: LateUpdate uses the rear one while reverse is true and the front one
	/// otherwise.
	/// </summary>
	public Transform camNearFrontTraget;
	public Transform camNearRearTraget;
	public Transform topViewTarget;

	/// <summary>
	/// Read once in Start. When true, Far mode turns the camera to face backwards whenever reverse
	/// changes.
	/// </summary>
	private bool automaticReverse = false;

	public ViewModes ViewMode;

	[HideInInspector] public enum EngineDir {
		Fwd = 0,
		Rvs = 1
	}

	public enum ViewModes {
		Far = 0,
		Near = 1,
		Top = 2,
		Static = 3
	}

	[System.Serializable]
	public class DefaultValue {
		/// <summary>
		/// Base Far-mode distance, height, pitch and FOV, which avoidClip offsets, plus Top-mode
		/// height above topViewTarget and its FOV.
		/// </summary>
		public float Distance = 10.0f;
		public float Height = 4.0f;
		public float Pitch = -2.0f;
		public float Fov = 35.0f;
		public float TopViewHeight = 8.0f;
		public float TopViewFov = 50.0f;
	}
	public DefaultValue DefaultValues = new DefaultValue();

	[System.Serializable]
	public class BonnetValue {
		public float Fov = 35.0f;
	}
	public BonnetValue BonnetValues = new BonnetValue();

	private Transform selectTarget;

	[System.Serializable]
	public class NearValue  {
		/// <summary>
		/// Offsets that avoidClip scales by nearFac and adds to the defaults. range is the length
		/// of the backward ray, and detector receives its hit.
		/// </summary>
		public bool enable = false;
		public RaycastHit detector;
		public float range = 1.0f;
		public float Distance = 0.1f;
		public float Height = 0.1f;
		public float Pitch = -0.1f;
		public float Fov = 10.0f;
	}
	public NearValue NearValues = new NearValue();

	private float addYaw = 0.0f;
	public Color CarparkColor = new Color(0 ,0.0f, 0, 1);
	public Color ChannelColor = new Color(0.588f, 0.588f, 0.588f, 1);

	/// <summary>
	/// 0 means nothing blocks the ray and 1 means an obstruction right at the ray origin. Once the
	/// ray is clear again it eases down by 0.1 per frame.
	/// </summary>
	private float nearFac = 0.0f;

	[System.Serializable]
	public class StaticValue {
		public bool testMode = false;
		public float Fov = 35.0f;
	}
	public StaticValue StaticValues = new StaticValue();

	private Transform staticCamPos;
	private Transform staticTarPos;
	/// <summary>
	/// Set by staticTimer. Once true, Static mode hands over to the default view.
	/// </summary>
	private bool releaseStatic = false;

	public float fovApplySpeed = 0.8f;
	/// <summary>
	/// True while applyFov runs, so Far mode does not snap the FOV back to fov in the middle of a
	/// blend.
	/// </summary>
	private bool fovIsLerping = false;

	public float distance;
	public float height;
	public float yawAngle;	
	public float pitchAngle;
	
	// smaller value = more slack
	private float rotationDamping = 4.5f;
	// smaller value = more slack
	private float heightDamping = 2.0f;
	
	public float fov;
	
	[HideInInspector] public float x = 0.0f;
	[HideInInspector] public float y = 0.0f;
	
	private float currentYawRotationAngle;
	private float wantedYawRotationAngle;

	private float currentHeight;
	private float wantedHeight;
	
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public Transform myStaticTransform;
	
	private Quaternion rotation;
	
	[HideInInspector] public float kmh = 0.0f;
	[HideInInspector] public bool reverse = false;
	/// <summary>
	/// The last reverse state that automaticReverse acted on. This makes the yaw flip happen once
	/// per change and leaves manual yawAngle edits alone in between.
	/// </summary>
	private bool setYaw = false;
	public EngineDir engineDir;

	/// <summary>
	/// Helper created in Start that avoidClip uses as the ray origin and orientation.
	/// </summary>
	private Transform myRayTransform;

	void  Start () {
		myTransform = transform;
		myStaticTransform = transform;
		myRayTransform = new GameObject ("camRayPoint").transform;
		camera.nearClipPlane = 1;
		camera.farClipPlane = 450;

		camera.backgroundColor = IO.State.LoadTheme == (int)Theme.Track ? CarparkColor : ChannelColor;

		automaticReverse = IO.Settings.AutoReverse == 1 ? true : false;
		// Seeding setYaw with the current reverse value keeps the first LateUpdate from flipping
		// the yaw.
		setYaw = reverse;

		distance = DefaultValues.Distance;
		height = DefaultValues.Height;
		yawAngle = 0.0f;
		pitchAngle = DefaultValues.Pitch;
		fov = DefaultValues.Fov;

		if (GameObject.Find("_staticCamPos")) {
			staticCamPos = GameObject.Find("_staticCamPos").transform;
		}

		if (GameObject.Find("_staticTarPos")) {
			staticTarPos = GameObject.Find("_staticTarPos").transform;
		}

		// In test mode the timer never starts, so Static view stays on the markers for as long as
		// both markers exist.
		if (!StaticValues.testMode) {
			StartCoroutine (staticTimer ());
		}

	}

	public void overrideFov (float fov) {
		StartCoroutine (applyFov (fov));
	}

	/// <summary>
	/// lerp grows by deltaTime*fovApplySpeed, so with 0.8 the blend takes about 1.25 seconds.
	/// Mathf.Lerp clamps its t, so the last step lands exactly on newFov even when lerp passes 1.
	/// </summary>
	IEnumerator applyFov (float newFov) {
		fovIsLerping = true;
		float lerp = 0f;
		float oldFov = camera.fieldOfView;
		
		while (lerp < 1f) {
			lerp += Time.deltaTime * fovApplySpeed;
			camera.fieldOfView = Mathf.Lerp(oldFov, newFov, lerp);
			
			yield return new WaitForEndOfFrame();
		}
		fovIsLerping = false;
	}

	IEnumerator staticTimer () {
		yield return new WaitForSeconds(4f);
		releaseStatic = true;
	}
	
	/// <summary>
	/// Runs after every Update, so the car's position and the kmh and reverse values from
	/// CarBehavior are current for this frame.
	/// </summary>
	private void LateUpdate () {
		if (camTarget != null) {

			switch (ViewMode) {
				case ViewModes.Far: 
					if (automaticReverse && reverse != setYaw) {
						if (reverse) {
							yawAngle = 180;
						} else {
							yawAngle = 0;
						}
						setYaw = reverse;
					}

					// Keeps yawAngle in [-180, 180). For example, 200 becomes -160, which is the
					// same direction.
					if (yawAngle >= 180.0f) {
						yawAngle = yawAngle - 360.0f;
					}

					wantedYawRotationAngle = camTarget.eulerAngles.y + yawAngle + addYaw;
					currentYawRotationAngle = myTransform.eulerAngles.y;
					// The camera eases toward height above the target. The look point below sits
					// at height + pitchAngle, so the defaults 4 + (-2) aim 2 units above the
					// target.
					wantedHeight = camTarget.position.y + height;
					currentHeight = myTransform.position.y;
					// Damp the rotation around the y-axis
					currentYawRotationAngle = Mathf.LerpAngle (currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);
					// Damp the height
					currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
					//Convert the angle into a rotation
					Quaternion rotation = Quaternion.Euler (0, currentYawRotationAngle, 0);
					// Set the position of the camera on the x-z plane to:
					myTransform.position = camTarget.position;
					// Places the camera behind the target along the damped yaw. For example,
					// distance 10 puts it 10 units back on the x-z plane before the height is set.
					myTransform.position -= rotation * Vector3.forward * distance;
						
					// Set the height of the camera
					myTransform.position = new Vector3 (myTransform.position.x, currentHeight, myTransform.position.z);

					// Always look at the target		
					myTransform.LookAt (new Vector3 (camTarget.position.x, camTarget.position.y + height + pitchAngle, camTarget.position.z));

					// Writes the FOV only when no blend is running. fov itself changes with
					// avoidClip.
					if (camera.fieldOfView != fov && !fovIsLerping) {
						camera.fieldOfView = fov;
					}
					break;
				
				case ViewModes.Top:
					if (camera.fieldOfView != DefaultValues.TopViewFov) {
						camera.fieldOfView = DefaultValues.TopViewFov;
					}
					// Follows topViewTarget exactly in x and z, eases toward TopViewHeight above
					// it at rate deltaTime*3, and points almost straight down at 88° using the
					// target's heading.
					myTransform.position = new Vector3(topViewTarget.position.x, Mathf.Lerp(myTransform.position.y, topViewTarget.position.y + DefaultValues.TopViewHeight, Time.deltaTime * 3), topViewTarget.position.z);
					myTransform.rotation = Quaternion.Euler(88f, topViewTarget.rotation.eulerAngles.y, 0);
					break;
				
				case ViewModes.Near:
					selectTarget = reverse ? camNearRearTraget : camNearFrontTraget;
				
					myTransform.position = selectTarget.position;
					// Position is copied exactly and rotation is eased. The factor is kmh*0.05, so
					// at 20 km/h or more the camera matches the mount at once. At low speed the
					// floor deltaTime*12 (0.2 at 60 fps) applies.
					myTransform.rotation = Quaternion.Lerp(myTransform.rotation, selectTarget.rotation, Mathf.Max(kmh * 0.05f, Time.deltaTime * 12));

					if (camera.fieldOfView != BonnetValues.Fov) {
						camera.fieldOfView = BonnetValues.Fov;
					}
					break;

				case ViewModes.Static:
					// If either marker is missing, this switches to the default view on the first
					// frame.
					if (!releaseStatic && staticCamPos != null && staticTarPos != null) {
						myTransform.position = staticCamPos.position;
						myTransform.LookAt(staticTarPos.position);
					} else {
						// Blends back to the default FOV and picks IO.Settings.DefaultCam: 0 gives
						// Far, 1 gives Near, and any other value gives Top.
						overrideFov(DefaultValues.Fov);
						int cam = IO.Settings.DefaultCam;
						ViewMode = cam == 0 ? ViewModes.Far : cam == 1 ? ViewModes.Near : ViewModes.Top;
					}
					break;
			}

		} else {
			// look for the car!!! (on new level maybe?)
			if(GameObject.Find("camTarget")) { 
				camTarget = GameObject.Find("camTarget").transform;
			}
		}

		// Runs after this frame's placement, so the adjusted distance, height, pitch and fov take
		// effect on the next frame.
		if (NearValues.enable && ViewMode == ViewModes.Far) {
			avoidClip();
		}
	}

	private void avoidClip () {
		myRayTransform.position = camTarget.position + Vector3.up * 1.0f;
		// The ray starts 1 unit above the target and points backwards along the camera's yaw, from
		// the car toward the Far camera.
		myRayTransform.rotation = Quaternion.AngleAxis (myTransform.rotation.eulerAngles.y, Vector3.up);
		
		if (Physics.Raycast (myRayTransform.position, myRayTransform.TransformDirection(Vector3.back), out NearValues.detector, NearValues.range)) {
			// Worked example with range 1 and a hit at 0.25: nearFac is 0.75, so distance = 10 -
			// 0.1*0.75 = 9.925 and fov = 35 + 10*0.75 = 42.5 with the defaults.
			nearFac = 1.0f - Mathf.Min(NearValues.detector.distance, NearValues.range) / NearValues.range;
		} else if (nearFac > 0.0f) {
			nearFac -= 0.1f;
		}

		nearFac = Mathf.Clamp01(nearFac);

		// With nearFac at 0 these lines restore the default values exactly.
		distance = DefaultValues.Distance - NearValues.Distance * nearFac;
		height = DefaultValues.Height + NearValues.Height * nearFac;
		pitchAngle = DefaultValues.Pitch + NearValues.Pitch * nearFac;
		fov = DefaultValues.Fov + NearValues.Fov * nearFac;
	}
}
