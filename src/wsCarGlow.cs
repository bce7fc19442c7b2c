/*
 * Keeps a glow quad turned to the active camera and tints it by an intensity value. Awake creates
 * a sibling refPoint, yawed 180° from the glow's starting orientation. Each frame Align copies the
 * camera rotation onto the glow, and Disabling compares the Y angles of the two. Once the
 * difference reaches deviationAnge, the glow is hidden at once, faded out, or scaled in proportion
 * to the angle. Optional zooming scales the quad by its distance to the camera.
 */
using System.Collections;
using UnityEngine;

public class wsCarGlow : MonoBehaviour {

	//General Settings/References
	public Color color = Color.white;
	public HandlingType handleAs;
	public enum HandlingType{Shared, Instance}

	//Intenstiy control
	public IntensityParam Intensity;
	[System.Serializable]
	public class IntensityParam {
		public enum Type{Instant, Fade};
		public Type changeType;
		public float current;
		public float wanted;
		public float overrideAd;
		public float initial = 1;
		public float changeSpeed = 2f;
	}

	//Auto-Disable Handling
	public AutoDisablingParam AutoDisabling;
	[System.Serializable]
	public class AutoDisablingParam {
		public enum Type{Never, Instant, Fade, Delta};
		public Type DisableType;
		public float deviationAnge = 60;
		public float lookAtRange = 200;
		[HideInInspector]
		public bool autoActiveState = true;
	}
	
	//Distance based zooming
	public Zooming Zoom;
	[System.Serializable]
	public class Zooming {
		public bool enable;
		public bool lowerIntensity;
		public float minZoom = 0.3f;
		public float maxZoom = 2.0f;
		public float minDist = 1f;
		public float maxDist = 6f;
	}
	
	private GameObject flare;
	private Material material;
	private Vector2 origScalar;
	public Transform observer;
	public Transform refPoint;
	private float observerDist;
	private float observerDistClamped;
	private float staticZoomFac;							//Zoom-Factor for the static zooming based on distsance to camera
	private bool lookingForCam;
	
	void Awake() {
		// Adds a random numeric suffix to the name of the reference object.
		string s = (Random.Range(0,10000)+Random.Range(0,10000)).ToString();
		GameObject g = new GameObject("refPoint"+s); refPoint = g.transform;
		// Parenting to the glow first places refPoint at the glow with a 180° yaw. Moving it to
		// the glow's parent afterwards keeps that world pose, but stops it following the rotation
		// that Align applies to the glow.
		refPoint.transform.parent = transform;
		refPoint.localPosition = Vector3.zero;
		refPoint.localRotation = Quaternion.Euler(new Vector3(0,180,0));
		refPoint.localScale = Vector3.one;
		refPoint.transform.parent = transform.parent;
		StartCoroutine(waitForCam());
	}
	
	void Start () {
		flare = gameObject;
		// Instance gives this renderer its own material copy; Shared tints the shared material of
		// every renderer that uses it.
		material = (handleAs == HandlingType.Instance) ? flare.renderer.material : flare.renderer.sharedMaterial;
		material.SetColor("_TintColor",color);
		origScalar = new Vector2(flare.transform.localScale.x, flare.transform.localScale.y);
		// With auto-disabling, the glow starts dark and Disabling and the fade set the level.
		// Without it, the initial value is applied once here, because Update then skips the
		// intensity steps.
		if (AutoDisabling.DisableType != AutoDisablingParam.Type.Never) {Intensity.current = Intensity.wanted = 0;}
		else {Intensity.current = Intensity.wanted = Intensity.initial; ApplyIntensity();}
	}
	
	private IEnumerator waitForCam() {
		// Camera.current can be null outside rendering, so this waits frame by frame until it is
		// set.
		while (Camera.current == null) {yield return new WaitForEndOfFrame();}
		observer = Camera.current.transform;
	}
	
	private RaycastHit detector;
	void Update () {
		if (observer != null) {
			if (AutoDisabling.DisableType != AutoDisablingParam.Type.Never) {
				switch (Intensity.changeType) {
					case IntensityParam.Type.Fade: fadeIntensity();
						break;
					case IntensityParam.Type.Instant: Intensity.current = Intensity.wanted;
						break;
					default: Intensity.changeType = IntensityParam.Type.Instant;
						break;
				}
				Disabling();
				ApplyIntensity();
				if (Zoom.enable) {zoomCalcuation();}
			}
			Align();
			// Turns the renderer off at zero intensity, whatever the DisableType.
			flare.renderer.enabled = (Intensity.current > 0);
		} else {if (!lookingForCam) {StartCoroutine(waitForCam()); lookingForCam = true;}}
	}
	
	private void Align() {
		Quaternion rotation = Quaternion.Euler(observer.eulerAngles.x, observer.eulerAngles.y, observer.eulerAngles.z);
		flare.transform.rotation = rotation;
	}

	private void ApplyIntensity () {
		// Color is scaled by intensity with alpha 0; for example, white at 0.5 becomes mid grey.
		Color c = new Color(color.r * Intensity.current, color.g * Intensity.current, color.b * Intensity.current, 0);
		material.SetColor("_TintColor",c);
	}
	
	private void fadeIntensity () {
		bool thresholdCheck;
		// Compares values rounded to two decimals: 0.994 against 1.0 is 0.99 against 1, so fading
		// goes on. The target is wanted while autoActiveState is false and overrideAd while it is
		// true.
		if (!AutoDisabling.autoActiveState) {thresholdCheck = (Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.wanted*100)/100);}
		else {thresholdCheck = (Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.overrideAd*100)/100);}
		
		
		if (thresholdCheck) {
			// At 60 fps with changeSpeed 2, each frame covers 1/30 of the remaining gap. Values
			// near the ends snap to exactly 0 or 1.
			if (!AutoDisabling.autoActiveState) {Intensity.current = Mathf.Lerp(Intensity.current, Intensity.wanted, Time.deltaTime*Intensity.changeSpeed);}
			else {Intensity.current = Mathf.Lerp(Intensity.current,  Intensity.overrideAd, Time.deltaTime*Intensity.changeSpeed);}
			if (Intensity.current < 0.005f) {Intensity.current = 0;}
			if (Intensity.current > 0.995f) {Intensity.current = 1.0f;}
		}
	}

	private void Disabling () {
		// DeltaAngle gives the shortest signed difference, and it is made absolute. With
		// deviationAnge 60, an angle of 15 gives a Delta intensity of 0.75, and 60 or more gives
		// 0.
		float angle = Mathf.DeltaAngle (refPoint.rotation.eulerAngles.y, flare.transform.rotation.eulerAngles.y);
		if (Mathf.Sign(angle) == -1) {angle *= -1;}
		
		if (angle < AutoDisabling.deviationAnge) {
			AutoDisabling.autoActiveState = false;
			if (AutoDisabling.DisableType == AutoDisablingParam.Type.Delta) {Intensity.current = Mathf.Clamp01(1 - angle/AutoDisabling.deviationAnge);}
		} else {
			AutoDisabling.autoActiveState = true;
			switch (AutoDisabling.DisableType) {
				case AutoDisablingParam.Type.Delta: Intensity.current = Mathf.Clamp01(1 - angle/AutoDisabling.deviationAnge);
					break;
				case AutoDisablingParam.Type.Fade: Intensity.overrideAd = 0;
					break;
				case AutoDisablingParam.Type.Instant: Intensity.current = Intensity.overrideAd = 0;
					break;
			}
		}
	}
	
	private void zoomCalcuation () {
		observerDist = Vector3.Distance(flare.transform.position, observer.position);
		observerDistClamped = Mathf.Clamp(observerDist, Zoom.minDist, Zoom.maxDist);
		staticZoomFac = getZoomFactor();
		flare.transform.localScale = new Vector3(origScalar.x*staticZoomFac, origScalar.y*staticZoomFac, 1);
		// Sets initial to 1 - dist / maxDist with a floor of 0.3: distance 3 with maxDist 6 gives
		// 0.5, and distance 6 gives 0.3.
		if (Zoom.lowerIntensity) {Intensity.initial = Mathf.Clamp(1-(Mathf.Clamp01(observerDistClamped/Zoom.maxDist)), .3f, 1);}
	}

	private float getZoomFactor() {
		// Maps [minDist, maxDist] linearly onto [minZoom, maxZoom]. With the defaults, distance
		// 3.5 gives 0.3 + 2.5 * 1.7 / 5 = 1.15. minDist and maxDist must differ.
		return Zoom.minZoom + (observerDistClamped-Zoom.minDist) * (Zoom.maxZoom-Zoom.minZoom)/(Zoom.maxDist-Zoom.minDist); 
	}
}
