/*
 * Loads one of two sets of eight far lightmap textures when the scene wakes, then shows or hides
 * four level sections depending on the height of the player's car. Start hides all sections.
 * Update first starts a coroutine that waits for the car's shadow object. Once that object is
 * found, Update compares its y position each frame against -0.3, -4.5 and -8 to pick the upper,
 * tunnel or lower parts. The sysLRAM preference, written by TeaserController on first start,
 * chooses which texture folder is used.
 */
using UnityEngine;
using System.Collections;

public class CarparkWorldLod : MonoBehaviour
{
	public GameObject Upper;
	public GameObject TunnelUpper;
	public GameObject TunnelLower;
	public GameObject Lower;

	private Transform actor;
	private bool actorConnected;
	private bool lookingForActor;
	private float aHeight;

	void Awake()
	{
		// There are eight slots, one per lightmap index, and each is filled from the resource with
		// the matching number.
		LightmapData[] lData = new LightmapData[8];
		for(int i = 0; i < 8; i++) {
			lData[i] = new LightmapData();
		}
		// A value of 1 selects the LRAM folder. A value of 0, or a missing key, keeps the default
		// folder.
		if(PlayerPrefs.GetInt("sysLRAM") == 0) {
			lData[0].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-0");
			lData[1].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-1");
			lData[2].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-2");
			lData[3].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-3");
			lData[4].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-4");
			lData[5].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-5");
			lData[6].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-6");
			lData[7].lightmapFar = (Texture2D)Resources.Load("CPLM/LightmapFar-7");
		} else {
			lData[0].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-0");
			lData[1].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-1");
			lData[2].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-2");
			lData[3].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-3");
			lData[4].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-4");
			lData[5].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-5");
			lData[6].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-6");
			lData[7].lightmapFar = (Texture2D)Resources.Load("CPLM/LRAM/LightmapFar-7");
		}

		LightmapSettings.lightmaps = lData;
	}

	/// <summary>
	/// All four sections start hidden, so nothing shows until the car is found and Update picks a
	/// band.
	/// </summary>
	void Start()
	{
		setActiveRecursiv(Upper, false);
		setActiveRecursiv(TunnelUpper, false);
		setActiveRecursiv(TunnelLower, false);
		setActiveRecursiv(Lower, false);
	}

	/// <summary>
	/// Polls once per frame until the shadow object exists, then caches its transform. The
	/// lookingForActor flag stops Update from starting a second copy of this coroutine.
	/// </summary>
	private IEnumerator getActor()
	{
		lookingForActor = true;
		while(!GameObject.Find("Player/Car/shadow")) {
			yield return new WaitForEndOfFrame();
		}
		actor = GameObject.Find("Player/Car/shadow").transform;
		actorConnected = true;
	}

	void Update()
	{
		if(actorConnected) {
			// For example, y = -2 falls in the middle band, so both tunnels and Upper show and
			// Lower is hidden. At y = -6, only TunnelLower and Lower show.
			aHeight = actor.transform.position.y;

			// Heights of exactly -0.3, -4.5, or -8 and below change nothing and keep the last state.
			if (aHeight > -.3f) {
				// Each band calls setActiveRecursiv only when a section is in the wrong state, so
				// the recursive walk doesn't run every frame.
				if(!Upper.activeSelf || !TunnelUpper.activeSelf) {
					setActiveRecursiv(Upper, true);
					setActiveRecursiv(TunnelUpper, true);
				}

				if(TunnelLower.activeSelf || Lower.activeSelf) {
					setActiveRecursiv(TunnelLower, false);
					setActiveRecursiv(Lower, false);
				}
			}

			if (aHeight < -0.3f && aHeight > -4.5f) {
				if(!TunnelUpper.activeSelf || !TunnelLower.activeSelf || !Upper.activeSelf) {
					setActiveRecursiv(TunnelUpper, true);
					setActiveRecursiv(TunnelLower, true);
					setActiveRecursiv(Upper, true);
				}

				if(Lower.activeSelf) {
					setActiveRecursiv(Lower, false);
				}
			}

			if (aHeight < -4.5f && aHeight > -8) {
				if(!TunnelLower.activeSelf || !Lower.activeSelf) {
					setActiveRecursiv(TunnelLower, true);
					setActiveRecursiv(Lower, true);
				}

				if(Upper.activeSelf || TunnelUpper.activeSelf) {
					setActiveRecursiv(Upper, false);
					setActiveRecursiv(TunnelUpper, false);
				}
			}
		} else if(!lookingForActor) {
			lookingForActor = true;
			StartCoroutine(getActor());
		}
	}

	/// <summary>
	/// Sets the state on the object, then on every descendant depth first, so each child's own
	/// active flag matches the parent's.
	/// </summary>
	private void setActiveRecursiv(GameObject go, bool state)
	{
		go.SetActive(state);
		foreach(Transform t in go.transform) {
			setActiveRecursiv(t.gameObject, state);
		}
	}
}
