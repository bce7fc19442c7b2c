/*
 * Keeps a scene glow facing the active camera. It hides the glow when a collider lies between them
 * or the camera is beyond visibilityRange. Each frame the intensity steps toward its target, then
 * LookAt, the raycast check, tinting and optional zoom run in that order. observerDist is updated
 * at the end of Update, so those steps use the previous frame's distance. With AnimControlled,
 * animSwitchOnOff switches the range between the stored value and 0.01.
 */
using System.Collections;
using UnityEngine;

public class wsSceneGlow : MonoBehaviour {
	//General Settings/References
	public Color color = Color.white;
	public float visibilityRange = 200;

	//Auto-Disable Handling
	public bool AnimControlled; 
	[HideInInspector]
	public bool animSwitchOnOff;
	public DisableTypeCollection DisableType;
	public enum DisableTypeCollection{Never, Instant, Fade};
	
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
	private Transform observer;
	private float observerDist;
	private float observerDistClamped;
	private float staticZoomFac;							//Zoom-Factor for the static zooming based on distsance to camera
	private float storedVisRange;
		 
	private bool autoActiveState = true;
	
	private bool lookingForCam;
	
	void Start () {
		flare = gameObject;
		// Always uses a per-renderer material copy, so tinting affects only this glow.
		material = flare.renderer.material;
		material.SetColor("_TintColor",color);
		origScalar = new Vector2(flare.transform.localScale.x, flare.transform.localScale.y);
		// Keeps the configured range so AnimControlled can restore it.
		storedVisRange = visibilityRange;
		Intensity.current = Intensity.wanted = Intensity.initial;
	}
	
	private IEnumerator waitForCam() {
		while (Camera.current == null) {yield return new WaitForEndOfFrame();}
		// Clears the flag so a later loss of the camera can start another wait.
		observer = Camera.current.transform; lookingForCam = false; 
	}
	
	private RaycastHit detector;
	void Update () {
		if (observer != null) {
			if (DisableType != DisableTypeCollection.Never) {
				switch (Intensity.changeType) {
					case IntensityParam.Type.Fade: fadeIntensity();
						break;
					case IntensityParam.Type.Instant: Intensity.current = Intensity.wanted;
						break;
					default: Intensity.changeType = IntensityParam.Type.Instant;
						break;
				}
				// A range of 0.01 makes the distance check fail at almost any distance, which
				// switches the glow off.
				if (AnimControlled) {visibilityRange = animSwitchOnOff ? storedVisRange : 0.01f;}
				Align();
				// Runs after Align so transform.forward points at the camera. The ray is at least
				// 1 unit long, because observerDist is still 0 on the first frame.
				Disabling();
				ApplyIntensity();
				if (Zoom.enable) {zoomCalcuation();}
			}
			// Measured after the steps above, so the next frame's checks use it.
			observerDist = Vector3.Distance(flare.transform.position,observer.position);
			flare.renderer.enabled = Intensity.current > 0;
		} else {if (!lookingForCam) {StartCoroutine(waitForCam()); lookingForCam = true;}}
	}
	
	private void Align() { 
		flare.transform.LookAt(observer.transform.position);
	}

	private void ApplyIntensity () {
		Color c = new Color(color.r * Intensity.current, color.g * Intensity.current, color.b * Intensity.current, 0);
		material.SetColor("_TintColor",c);
	}
	
	private void fadeIntensity () {
		bool thresholdCheck;
		// The target is overrideAd in either state: Disabling sets it for both types, wanted only for Instant.
		if (!autoActiveState) {thresholdCheck = (Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.overrideAd*100)/100);}
		else {thresholdCheck = (Mathf.Round(Intensity.current*100)/100 != Mathf.Round(Intensity.overrideAd*100)/100);}
		
		
		if (thresholdCheck) {
			if (!autoActiveState) {Intensity.current = Mathf.Lerp(Intensity.current, Intensity.overrideAd, Time.deltaTime*Intensity.changeSpeed);}
			else {Intensity.current = Mathf.Lerp(Intensity.current, Intensity.overrideAd, Time.deltaTime*Intensity.changeSpeed);}
			if (Intensity.current < 0.005f) {Intensity.current = 0;}
			if (Intensity.current > 0.995f) {Intensity.current = 1.0f;}
		}
	}

	private void Disabling () {
		// Any hit up to the camera's distance counts as blocked.
		if (Physics.Raycast(transform.position,transform.forward,out detector,Mathf.Max(observerDist,1))) {
			autoActiveState = false;
			switch (DisableType) {
				// Fade sets only the target, and fadeIntensity eases toward it. Instant also
				// writes wanted, which the Instant change type copies straight into current.
				case DisableTypeCollection.Fade: Intensity.overrideAd = 0;
					break;
				case DisableTypeCollection.Instant: Intensity.wanted = Intensity.overrideAd = 0;
					break;
			}
		} 
		else if (observerDist < visibilityRange) {
			autoActiveState = true; 
			switch (DisableType) {
				// In range and unblocked, the target returns to initial, which lowerIntensity may
				// have reduced with distance.
				case DisableTypeCollection.Fade: Intensity.overrideAd = Intensity.initial;
					break;
				case DisableTypeCollection.Instant: Intensity.wanted = Intensity.overrideAd = Intensity.initial;
					break;
			}
		}
		else {
			autoActiveState = false;
			switch (DisableType) {
				case DisableTypeCollection.Fade: Intensity.overrideAd = 0;
					break;
				case DisableTypeCollection.Instant: Intensity.wanted = Intensity.overrideAd = 0;
					break;
			}
		}
	}
	
	private void zoomCalcuation () {
		observerDistClamped = Mathf.Clamp(observerDist, Zoom.minDist, Zoom.maxDist);
		staticZoomFac = getZoomFactor();
		flare.transform.localScale = new Vector3(origScalar.x*staticZoomFac, origScalar.y*staticZoomFac, 1);
		// Sets initial to 1 - dist / maxDist with a floor of 0.3: distance 3 with maxDist 6 gives
		// 0.5.
		if (Zoom.lowerIntensity) {Intensity.initial = Mathf.Clamp(1-(Mathf.Clamp01(observerDistClamped/Zoom.maxDist)),.3f, 1);}
	}

	private float getZoomFactor() {
		// Linear map of clamped distance onto the zoom range; with the defaults, distance 1 gives
		// 0.3 and distance 6 gives 2.0.
		return Zoom.minZoom + (observerDistClamped-Zoom.minDist) * (Zoom.maxZoom-Zoom.minZoom)/(Zoom.maxDist-Zoom.minDist); 
	}
}
