/*
 * Dims a sun effect that follows the player's car when the view toward the sun is covered. Awake
 * removes the object at Quality 0, and Start sets up the renderers and waits for the car in
 * findTarget. FixedUpdate raycasts along the camera's heading and sets the hitted and tunnel
 * flags. Update turns them into a state and a target intensity. It then eases the sun material's
 * _Intensity toward that target.
 */
using UnityEngine;
using System.Collections;

public class SunEnvironment : MonoBehaviour {
	public float Height;
	public enum stateCollection { Full, Bridge, Tunnel }
	public stateCollection state;
	public stateCollection lastState;
	private Transform environment;
	private Transform blend; 
	private Transform sun; 
	private Transform dummy; 
	private Material myMat;
	private Camera cam;
	private RaycastHit hit;
	private bool hitted;
	private bool tunnel;
	private bool started;
	/// <summary>
	/// The shader gets iInit times iCurrent, so Full, Bridge and Tunnel give 2.5, 1.25 and 0.625.
	/// </summary>
	private float iInit=2.5f;
	private float iWanted=1f;
	private float iCurrent=1f;

	private void Awake () {
		if (IO.Settings.Quality==0){
			Destroy(gameObject);
			return;
		}
	}

	private void Start () {
		environment=transform;
		blend=environment.FindChild("blend");
		sun=environment.FindChild("sunFx");
		switch (IO.Settings.Quality) {
		case 1:
			// Quality 1 and any unlisted level drop the blend child and keep only the sun.
			Destroy(blend.gameObject);
			sun.renderer.enabled=true;
			break;
		case 2:
			sun.renderer.enabled=blend.renderer.enabled=true;
			break;
		case 3:
			sun.renderer.enabled=blend.renderer.enabled=true;
			break;
		default:
			Destroy(blend.gameObject);
			sun.renderer.enabled=true;
			break;
		}
		// sharedMaterial is the asset used by every renderer that shares it, so intensity changes
		// reach all of them.
		myMat=sun.renderer.sharedMaterial;
		lastState=state=stateCollection.Full;
		StartCoroutine(findTarget());
	}

	private IEnumerator findTarget () {
		while (!GameObject.Find("Player/Car")){
			yield return new WaitForEndOfFrame();
		}
		environment.parent=GameObject.Find("Player/Car").transform;
		environment.localPosition=new Vector3(0,0,0);
		environment.rotation=Quaternion.identity;
		cam=GameObject.Find("Player/cam").camera;
		dummy=new GameObject("dummy").transform;
		started=true;
	}

	private void Update () {
		environment.rotation=Quaternion.identity;
		// Subtracting the car's world y keeps the object at about Height instead of following the
		// car up and down.
		environment.localPosition=new Vector3(0,-environment.parent.transform.position.y+Height,0);


		// A hit on any other collider means Bridge, a hit on the tunnel blocker means Tunnel, and
		// no hit means Full.
		if (hitted && !tunnel && state!=stateCollection.Bridge){
			state=stateCollection.Bridge;
		}
		if (hitted && tunnel && state!=stateCollection.Tunnel){
			state=stateCollection.Tunnel;
		}
		if (!hitted && state!=stateCollection.Full){
			state=stateCollection.Full;
		}
		
		// State-Switch
		if (lastState!=state){
			switch (state) {
			case stateCollection.Full:
				iWanted=1;
				break;
			case stateCollection.Bridge:
				iWanted=.5f;
				break;
			case stateCollection.Tunnel:
				iWanted=.25f;
				break;
			}
			lastState=state;
		}
		// State-Lerp
		if (iWanted!=iCurrent){
			// Intensity moves 0.25 per second; going from Full to Bridge (1 to 0.5) takes about 2
			// seconds.
			float spd=Time.deltaTime*.25f;
			if (iWanted>iCurrent){
				iCurrent+=spd;
				// Snapping within 0.01 stops the value from overshooting the target.
				if (iCurrent>iWanted-.01f){
					iCurrent=iWanted;
				}
			} else if (iWanted<iCurrent){
				iCurrent-=spd;
				if (iCurrent<iWanted+.01f){
					iCurrent=iWanted;
				}
			}
			myMat.SetFloat("_Intensity",iInit*iCurrent);
		}
	}

	private void FixedUpdate () {
		if (started){
			// The ray follows the camera's yaw with a fixed pitch of -2 degrees, which in Unity
			// tilts it slightly upward.
			dummy.rotation=Quaternion.Euler(new Vector3(-2,cam.transform.rotation.eulerAngles.y,0));
			// Only colliders within 200 units count as blocking.
			hitted=(Physics.Raycast(cam.transform.position, dummy.forward, out hit, 200));
			if (hitted) {
				tunnel=hit.collider.name=="sunBlocker_Tunnel";
			} else {
				tunnel=false;
			}
		}
	}
}
