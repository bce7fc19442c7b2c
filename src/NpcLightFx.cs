/*
 * Switches a car's brake, reverse, head and blinker light meshes from the engine state in
 * NpcCarSound, the brake and steering input in NpcCarController, and the task and contact state of
 * NpcSimpleController. While the engine runs, each light follows its input every frame. During
 * engine start and stop, coroutines fade the glow materials' tint along the animation curves,
 * paced by how much of the start or stop audio clip has played. startingUp pairs the start and
 * stop fades, alreadyBlinking limits blinking to one coroutine at a time, and hazardStarted lets
 * the hazard coroutine start only once after contact.
 */
using UnityEngine;
using System.Collections;

public class NpcLightFx : MonoBehaviour
{

	/// <summary>
	/// One light group: the mesh is shown or hidden, and its glow material is tinted from glowColor
	/// during fades.
	/// </summary>
	[System.Serializable] public class LightEffect
	{
		public GameObject mesh;
		public Color glowColor;
		public Material glowSharedMaterial;
		/// <summary>
		/// Mirrors mesh.activeSelf after most SetActive calls, so the Off branch can tell whether
		/// anything still needs switching off.
		/// </summary>
		[HideInInspector] public bool isOn;
		public float fadeSpeed = 4.0f;
	}
			
	private NpcCarController ccontrol;
	private NpcCarSound scontrol;
	private NpcSimpleController car;

	public LightEffect Brake;
	public LightEffect Reverse;
	public LightEffect BlinkerLeft;
	public LightEffect BlinkerRight;
	public LightEffect Headlight;

	/// <summary>
	/// Sampled at the 0..1 share of the start clip played; the result scales the RGB of the brake
	/// and headlight glow.
	/// </summary>
	public AnimationCurve IgnationModulation;
	/// <summary>
	/// Sampled at the 0..1 share of the stop clip played, during both the shutdown fade and the
	/// ParkBlink hazard fade.
	/// </summary>
	public AnimationCurve ShutdownModulation;
	
	public Transform Shadow;

	/// <summary>
	/// Seconds the steering has stayed beyond blinkTreshold; it resets to 0 when steering returns,
	/// and that also ends a steering-driven blink loop.
	/// </summary>
	private float timeBeforeBlink = 0;
	/// <summary>
	/// At 60 fps with steering held at 0.5, blinking starts after 61 frames, the first frame where
	/// the total is above 1.0 s.
	/// </summary>
	private float timeBeforeBlinkTeshold = 1.0f;
	private float blinkTreshold = 0.3f;

	private bool alreadyBlinking = false;
	private bool startingUp = false;
	private bool hazardStarted = false;

	/// <summary>
	/// Set for a limited time by NpcSimpleController.blinkOverride; while either flag is true, the
	/// steering counter is skipped entirely.
	/// </summary>
	[HideInInspector] public bool overrideBlinkLeft = false;
	[HideInInspector] public bool overrideBlinkRight = false;

	// Use this for initialization
	void Start ()
	{
		// All three components are read every frame, so they must sit on this same GameObject.
		ccontrol = GetComponent<NpcCarController>();
		scontrol = GetComponent<NpcCarSound>();
		car = GetComponent<NpcSimpleController>();

		// Each light starts in whatever state its mesh was given in the scene.
		Brake.isOn = Brake.mesh.activeSelf == true;
		Reverse.isOn = Reverse.mesh.activeSelf == true;
		Headlight.isOn = Headlight.mesh.activeSelf == true;
		BlinkerLeft.isOn = BlinkerLeft.mesh.activeSelf == true;
		BlinkerRight.isOn = BlinkerRight.mesh.activeSelf == true;
	}

	// Update is called once per frame
	void Update ()
	{
		// After contact the normal light logic stops, unless the contact is ignored; only the
		// hazard branch below runs.
		if (!car.contacted || car.onContact == NpcSimpleController.ContactCollection.Ignore)
		{
		// Engine running: every light follows its input directly.
		if (scontrol.engineState == NpcCarSound.EngineState.Run)
		{
			// Brake light
			if (ccontrol.brake > 0.2f)
			{
				// Brake shows while brake input is above 0.2; the activeSelf check means SetActive
				// is called only when the state changes.
				if (Brake.mesh.activeSelf == false)
				{
					Brake.mesh.SetActive(true);
					Brake.isOn = true;
				}
			}
			else
			{
				if (Brake.mesh.activeSelf == true)
				{
					Brake.mesh.SetActive(false);
					Brake.isOn = false;
				}
			}

			// Reverse light
			if (car.task == NpcSimpleController.TaskCollection.DriveRvs)
			{
				// Reverse follows the DriveRvs task, not the gear, so it lights while the car is
				// still braking before the gear change.
				if (Reverse.mesh.activeSelf == false)
				{
					Reverse.mesh.SetActive(true);
					Reverse.isOn = true;
				}
			}
			else
			{
				if (Reverse.mesh.activeSelf == true)
				{
					Reverse.mesh.SetActive(false);
					Reverse.isOn = false;
				}
			}

			// Forward/Headlight
			if (Headlight.mesh.activeSelf == false)
			{
				// The headlight is forced on whenever the engine runs and is never switched off in
				// this branch.
				Headlight.mesh.SetActive(true);
				Headlight.isOn = true;
			}

			// Blink 
			if (!overrideBlinkLeft && !overrideBlinkRight)
			{
				// Turning means steering beyond ±0.3; frame time builds up only while that holds.
				if (ccontrol.steering > blinkTreshold || ccontrol.steering < -blinkTreshold)
				{
					timeBeforeBlink += Time.deltaTime;
				}
				else
				{
					// Any frame inside the band resets the counter, so brief steering never
					// triggers a blink.
					timeBeforeBlink = 0;
				}

				if (timeBeforeBlink > timeBeforeBlinkTeshold && alreadyBlinking == false)
				{
					// alreadyBlinking keeps a second coroutine from starting while the counter is
					// still above the threshold.
					StartCoroutine(blink());
				}
			}
			else
			{
				// Override blinking starts at once, without the steering delay.
				if (!alreadyBlinking)
					StartCoroutine(blink());
			}
		}
		else if (scontrol.engineState == NpcCarSound.EngineState.Start && startingUp == false)
		{
			// startingUp is set inside startLights, so only one fade starts per Start state.
			StartCoroutine(startLights());
		}
		else if (scontrol.engineState == NpcCarSound.EngineState.Stop && startingUp == true)
		{
			// Runs only after a start fade has run, and lightsOff clears startingUp so it starts
			// only once.
			StartCoroutine(lightsOff());
		}
		else if (scontrol.engineState == NpcCarSound.EngineState.Off || scontrol.engineState == NpcCarSound.EngineState.Undifined)
		{
			// The checks on isOn mean the meshes are switched off once, not on every frame the
			// engine is off.
			if (Brake.isOn == true || Reverse.isOn == true || Headlight.isOn == true || BlinkerLeft.isOn == true || BlinkerRight.isOn == true)
			{
				Brake.mesh.SetActive(false);
				Brake.isOn = Brake.mesh.activeSelf;
				Reverse.mesh.SetActive(false);
				Reverse.isOn = Reverse.mesh.activeSelf;
				Headlight.mesh.SetActive(false);
				Headlight.isOn = Headlight.mesh.activeSelf;
				BlinkerLeft.mesh.SetActive(false);
				BlinkerLeft.isOn = BlinkerLeft.mesh.activeSelf;
				BlinkerRight.mesh.SetActive(false);
				BlinkerRight.isOn = BlinkerRight.mesh.activeSelf;
			}	
		}	
		}
		else
		{
			// hazardStarted is set before the coroutine starts, so later frames after contact do
			// nothing.
			if (!hazardStarted)
			{
				// Hold, Park, MakeStatic and Destory contacts leave all lights as they are.
				if (car.onContact == NpcSimpleController.ContactCollection.HoldBlink || car.onContact == NpcSimpleController.ContactCollection.ParkBlink)
				{
					hazardStarted = true;
					StartCoroutine(hazardLight());
				}
			}
		}
	}
	
	IEnumerator blink()
	{
		alreadyBlinking = true;
		GameObject element = null;
		
		if (!overrideBlinkLeft && !overrideBlinkRight)
		{
			// The side is chosen once; if steering swings straight across while the counter stays
			// above the threshold, the first side keeps blinking.
			bool left = ccontrol.steering < -blinkTreshold;
			bool right = ccontrol.steering > blinkTreshold;
			
			if (left)
			{
				element = BlinkerLeft.mesh;
			}
			else if (right)
			{
				element = BlinkerRight.mesh;
			}
			
			// The condition is checked only after each full 0.8 s cycle (0.4 s on, 0.4 s off), so
			// the blinker always ends dark.
			while (timeBeforeBlink > timeBeforeBlinkTeshold)
			{
				element.SetActive(true);
				yield return new WaitForSeconds(0.4f);
				element.SetActive(false);
				yield return new WaitForSeconds(0.4f);
			}
		}
		else
		{
			// If both flags are set, left wins.
			element = overrideBlinkLeft ? BlinkerLeft.mesh : BlinkerRight.mesh;
			
			// Runs while either flag is set, so clearing one flag while the other stays set keeps
			// the loop going.
			while (overrideBlinkLeft || overrideBlinkRight)
			{
				element.SetActive(true);
				yield return new WaitForSeconds(0.4f);
				element.SetActive(false);
				yield return new WaitForSeconds(0.4f);
			}
		}
		
		// Cleared so Update can start the next blink run.
		alreadyBlinking = false;
	}
	
	IEnumerator startLights()
	{
		// Set first so Update sees it on the next frame and does not start a second fade.
		startingUp = true;
		
		// Only brake and headlight glow during the ignition fade; the other lights are forced off.
		Brake.mesh.SetActive(true);
		Brake.isOn = true;
		Reverse.mesh.SetActive(false);
		Reverse.isOn = false;
		Headlight.mesh.SetActive(true);
		Headlight.isOn = true;
		BlinkerLeft.mesh.SetActive(false);
		BlinkerLeft.isOn = false;
		BlinkerRight.mesh.SetActive(false);
		BlinkerRight.isOn = false;
		
		float t = 0.0f;
		float mod = 0.0f;
		
		while (t < 1.0f)
		{
			// The share of the start clip played; the loop ends once the engine runs, when the clip
			// is over.
			t = scontrol.engineState == NpcCarSound.EngineState.Run ? 1.0f : scontrol.StartEngine.source.time / scontrol.StartEngine.source.clip.length;
			// The curve value multiplies the colour; for example, a curve value of 0 blacks out
			// the glow.
			mod = IgnationModulation.Evaluate(t);
			
			// The RGB is scaled and alpha is fixed at 0.5; glowColor (1, 0.2, 0.2) with mod 0.5
			// gives (0.5, 0.1, 0.1, 0.5).
			Color brakeColorMod = new Color(Brake.glowColor.r * mod, Brake.glowColor.g * mod, Brake.glowColor.b * mod, 0.5f);
			Brake.glowSharedMaterial.SetColor("_TintColor", brakeColorMod);
			
			Color hlColorMod = new Color(Headlight.glowColor.r * mod, Headlight.glowColor.g * mod, Headlight.glowColor.b * mod, 0.5f);
			Headlight.glowSharedMaterial.SetColor("_TintColor", hlColorMod);
				
			// One fade step per frame.
			yield return new WaitForEndOfFrame();
		}
		
		// The full glow colour, including its own alpha, is restored once the engine runs.
		Brake.glowSharedMaterial.SetColor("_TintColor", Brake.glowColor);
		Headlight.glowSharedMaterial.SetColor("_TintColor", Headlight.glowColor);
	}
	
	IEnumerator lightsOff()
	{
		// Cleared first so a later Start state can trigger startLights again.
		startingUp = false;
		
		Brake.mesh.SetActive(true);
		Brake.isOn = true;
		Reverse.mesh.SetActive(false);
		Reverse.isOn = false;
		Headlight.mesh.SetActive(true);
		Headlight.isOn = true;	
		
		// Resetting the counter ends any steering blink loop after its current cycle.
		timeBeforeBlink = 0;
		
		float t = 0.0f;
		float mod = 0.0f;
		
		while (t < 1.0f)
		{
			// t is forced to 1 once the engine reports Off; otherwise it is the share of the stop
			// clip played.
			t = scontrol.engineState == NpcCarSound.EngineState.Off ? 1.0f : scontrol.StopEngine.source.time / scontrol.StopEngine.source.clip.length;
			mod = ShutdownModulation.Evaluate(t);
			
			Color brakeColorMod = new Color(Brake.glowColor.r * mod, Brake.glowColor.g * mod, Brake.glowColor.b * mod, 0.5f);
			Brake.glowSharedMaterial.SetColor("_TintColor", brakeColorMod);
			
			Color hlColorMod = new Color(Headlight.glowColor.r * mod, Headlight.glowColor.g * mod, Headlight.glowColor.b * mod, 0.5f);
			Headlight.glowSharedMaterial.SetColor("_TintColor", hlColorMod);
				
			yield return new WaitForEndOfFrame();
		}
		
		// After the fade the meshes go dark and the colours are restored, so the next ignition
		// fade starts from the real glowColor.
		Brake.mesh.SetActive(false);
		Brake.isOn = false;
		Headlight.mesh.SetActive(false);
		Headlight.isOn = false;
		Brake.glowSharedMaterial.SetColor("_TintColor", Brake.glowColor);
		Headlight.glowSharedMaterial.SetColor("_TintColor", Headlight.glowColor);
	}
	
	IEnumerator hazardLight()
	{
		// Brake and headlight light up, and reverse goes dark, as soon as contact is registered.
		Brake.mesh.SetActive(true);
		Brake.isOn = true;
		Reverse.mesh.SetActive(false);
		Reverse.isOn = false;
		Headlight.mesh.SetActive(true);
		Headlight.isOn = true;
		// Resetting the counter ends any steering blink loop.
		timeBeforeBlink = 0;
		
		// Only ParkBlink fades, paced by the stop clip that NpcSimpleController.park started;
		// HoldBlink goes dark straight away.
		if (car.onContact == NpcSimpleController.ContactCollection.ParkBlink)
		{
			float t = 0.0f;
			float mod = 0.0f;
			
			while (t < 1.0f)
			{
				t = scontrol.engineState == NpcCarSound.EngineState.Off ? 1.0f : scontrol.StopEngine.source.time / scontrol.StopEngine.source.clip.length;
				mod = ShutdownModulation.Evaluate(t);
				
				Color brakeColorMod = new Color(Brake.glowColor.r * mod, Brake.glowColor.g * mod, Brake.glowColor.b * mod, 0.5f);
				Brake.glowSharedMaterial.SetColor("_TintColor", brakeColorMod);
				
				Color hlColorMod = new Color(Headlight.glowColor.r * mod, Headlight.glowColor.g * mod, Headlight.glowColor.b * mod, 0.5f);
				Headlight.glowSharedMaterial.SetColor("_TintColor", hlColorMod);
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Brake and headlight go dark, and full colours are restored, before the hazard flashing
		// begins.
		Brake.mesh.SetActive(false);
		Brake.isOn = false;
		Headlight.mesh.SetActive(false);
		Headlight.isOn = false;
		Brake.glowSharedMaterial.SetColor("_TintColor", Brake.glowColor);
		Headlight.glowSharedMaterial.SetColor("_TintColor", Headlight.glowColor);
		
		// Both blinkers flash together in 0.4 s steps for as long as hazardStarted stays true.
		while (hazardStarted)
		{
			BlinkerLeft.mesh.SetActive(true);
			BlinkerRight.mesh.SetActive(true);
			yield return new WaitForSeconds(0.4f);
			BlinkerLeft.mesh.SetActive(false);
			BlinkerRight.mesh.SetActive(false);
			yield return new WaitForSeconds(0.4f);
		}	
	}
}
