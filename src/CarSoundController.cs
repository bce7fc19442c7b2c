/*
 * Drives a car's engine, brake, skid, wind, crash and scrape audio from the drivetrain, wheel and
 * input state on the same object. Start copies each CarAudio's clip, volume and pitch onto its
 * AudioSource, then mutes and stops every source in allSources. startingDelay plays the engine
 * start clip alone and unmutes the rest shortly before that clip ends. After that, Update sets the
 * brake volume, FixedUpdate recomputes the engine, blend, brake split, skid and wind levels each
 * physics step, and the collision callbacks trigger crash and scrape sounds.
 */
using UnityEngine;
using System.Collections;

public class CarSoundController : MonoBehaviour
{
	/// <summary>
	/// Pairs a source with the clip and the base volume and pitch that Start copies onto it; the
	/// per-step formulas later use volume and pitch as scale factors or caps.
	/// </summary>
	[System.Serializable]
	public class CarAudio
	{
		public AudioSource source;
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
	}

	/// <summary>
	/// Optional extra engine layer: type picks which formula in FixedUpdate drives it, and None
	/// makes Start destroy its source.
	/// </summary>
	[System.Serializable]
	public class EngineBlending
	{
		public enum Type
		{
			None,
			OnlyInReverse,
			Transmission,
			TurboInjection
		};
		public Type type = Type.None;
		public AudioSource source;
		public AudioClip clip;
		public float volume = 0.5f;
		public float pitch = 0.5f;
	}

	[System.Serializable]
	public class BlinkAudio
	{
		public AudioSource On;
		public AudioSource Off;
		public AudioSource Loop;
	}

	[HideInInspector]
	public CarController carController;
	private Drivetrain drivetrain;
	private Axles axles;
	private CarBehavior carBehavior;
	public CarAudio Throttle;
	public bool loudThrottle;
	public float loudThrottleMinVolume = 0.5f;
	public bool usingMinPitch;
	public float ThrottleMinPitch = 1.0f;
	public CarAudio Idle;
	public bool loudIdle;
	public float loudIdleMinVolume = 0.5f;
	public bool usingIdleMinPitch;
	public float IdleMinPitch = 1.0f;
	public EngineBlending EngineBlend;
	public CarAudio StartEngine;
	public CarAudio Brake;
	public CarAudio BrakeSplitFx;
	public CarAudio Skid;
	public CarAudio CrashFast;
	public CarAudio CrashSlow;
	public CarAudio Scrape;
	public CarAudio Wind;
	/// <summary>
	/// Fraction of the start clip's length by which the running sounds overlap its end; 0.2 on a 3
	/// s clip starts them after 2.4 s.
	/// </summary>
	public float BlendFactor = 0.2f;
	public BlinkAudio blinker;
	public bool blinkerAudioIsUsable = true;
	public AudioSource[] allSources;
	/// <summary>
	/// Crash loudness of the last non-wheel collision, 0..1, used by both crash volumes in
	/// OnCollisionEnter.
	/// </summary>
	private float volumeFactor;
	/// <summary>
	/// Set by Update once speed reaches 4.5 and cleared when the brake split sound fades, so the
	/// effect only fires again after the car has reached that speed once more.
	/// </summary>
	private bool brakeSplitCharged;

	void Start ()
	{
		carController = GetComponent<CarController>();
		drivetrain = GetComponent<Drivetrain>();
		axles = GetComponent<Axles>();
		carBehavior = GetComponent<CarBehavior>();
		loudThrottleMinVolume = Mathf.Clamp01(loudThrottleMinVolume);
		BrakeSplitFx.source.volume = 0;
		Throttle.source.clip = Throttle.clip;
		Throttle.source.volume = Throttle.volume;
		Throttle.source.pitch = Throttle.pitch;
		Idle.source.clip = Idle.clip;
		Idle.source.volume = Idle.volume;
		Idle.source.pitch = Idle.pitch;
		if(EngineBlend.type != EngineBlending.Type.None)
		{
			EngineBlend.source.clip = EngineBlend.clip;
			EngineBlend.source.volume = EngineBlend.volume;
			EngineBlend.source.pitch = EngineBlend.pitch;
		}
		else if(EngineBlend.source != null)
		{
			// With no blend type the blend source is removed, from allSources too, so neither
			// FixedUpdate's switch nor startingDelay's loop touches it.
			allSources = System.Array.FindAll(allSources, src => src != EngineBlend.source);
			Destroy(EngineBlend.source);
		}
		StartEngine.source.clip = StartEngine.clip;
		StartEngine.source.volume = StartEngine.volume;
		StartEngine.source.pitch = StartEngine.pitch;
		Brake.source.clip = Brake.clip;
		Brake.source.volume = Brake.volume;
		Brake.source.pitch = Brake.pitch;
		BrakeSplitFx.source.clip = BrakeSplitFx.clip;
		BrakeSplitFx.source.volume = BrakeSplitFx.volume;
		BrakeSplitFx.source.pitch = BrakeSplitFx.pitch;
		Skid.source.clip = Skid.clip;
		Skid.source.volume = Skid.volume;
		Skid.source.pitch = Skid.pitch;
		CrashFast.source.clip = CrashFast.clip;
		CrashFast.source.volume = CrashFast.volume;
		CrashFast.source.pitch = CrashFast.pitch;
		CrashSlow.source.clip = CrashSlow.clip;
		CrashSlow.source.volume = CrashSlow.volume;
		CrashSlow.source.pitch = CrashSlow.pitch;
		Scrape.source.clip = Scrape.clip;
		Scrape.source.volume = Scrape.volume;
		Scrape.source.pitch = Scrape.pitch;
		if(Wind.source != null) {
			Wind.source.clip = Wind.clip;
			Wind.source.volume = Wind.volume;
			Wind.source.pitch = Wind.pitch;
		}

		// Every listed source starts muted and stopped, so only the start clip is heard until
		// startingDelay unmutes them.
		foreach(AudioSource src in allSources)
		{
			src.mute = true;
			src.Stop();
		}
		StartCoroutine(startingDelay());
	}
	
	IEnumerator startingDelay()
	{
		if(!StartEngine.source.isPlaying)
		{
			StartEngine.source.mute = false;
			StartEngine.source.Play();
		}

		// Waits the clip length minus the BlendFactor share, so the running sounds begin while the
		// start clip is still playing.
		yield return new WaitForSeconds(StartEngine.source.clip.length - StartEngine.source.clip.length*BlendFactor);
		// Each source is unmuted, but only the engine, brake, skid and blend loops are started
		// here; crash, scrape and brake split sources are played later by FixedUpdate or the
		// collision callbacks.
		foreach(AudioSource src in allSources)
		{
			src.mute = false;
			Throttle.source.Play();
			Idle.source.Play();
			Brake.source.Play();
			Skid.source.Play();
			if(EngineBlend.type != EngineBlending.Type.None)
			{
				EngineBlend.source.Play();
			}
		}
		// Polls once per frame and removes the start source only after its clip has finished.
		while(StartEngine.source.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(StartEngine.source);
	}

	void Update()
	{
		// Brake volume is brake input times average wheel speed: brake 1 at an average of 5 gives
		// 0.5, then scaled by Brake.volume; the absolute value keeps reversing wheels audible.
		Brake.source.volume = Mathf.Clamp01(carController.brake * Mathf.Abs(AverageWheelVelo()) * 0.1f) * Brake.volume;
		
		if(drivetrain.velo >= 4.5f) {brakeSplitCharged = true;}
	}
	
	/// <summary>
	/// Signed mean of wheelTireVelo over all wheels, so wheels turning opposite ways can cancel
	/// out.
	/// </summary>
	float AverageWheelVelo()
	{
		float averageWheelVelo = 0;
		foreach(Wheel wheel in axles.allWheels)
		{
		averageWheelVelo += wheel.wheelTireVelo;
		}
		return averageWheelVelo / axles.allWheels.Length;
	}
	
	void FixedUpdate ()
	{
		// Get input variables from drive train script
		float velo = drivetrain.velo;
		float throttle = drivetrain.throttle;
		float rpmPercentage = drivetrain.rpm / drivetrain.maxRPM;
		
		// Throttle and idle balance
		if(loudIdle)
		{
			// Idle fades as throttle rises and grows with rpm: throttle 0.2, Idle.volume 1 and
			// half rpm give 0.8 × 1 × 0.5 = 0.4; with loudIdle that is raised to
			// loudIdleMinVolume, 0.5 by default.
			Idle.source.volume = Mathf.Clamp(Mathf.Clamp01( (1-throttle) * Idle.volume * rpmPercentage), loudIdleMinVolume, 1);
		}
		else
		{
			Idle.source.volume = Mathf.Clamp01( (1-throttle) * Idle.volume * rpmPercentage );
		}
		
		if(!usingIdleMinPitch)
		{
			Idle.source.pitch = 0.5f + Idle.pitch * rpmPercentage;
		}
		else
		{
			Idle.source.pitch = Mathf.Clamp(IdleMinPitch + (Idle.pitch - IdleMinPitch) * rpmPercentage, IdleMinPitch, 5);
		}
		
		// Volume
		if(loudThrottle)
		{
			// An extra 20% that depends only on rpm keeps the engine audible off throttle:
			// throttle 1, volume 1 and half rpm give 0.5 + 0.1 = 0.6.
			Throttle.source.volume = Mathf.Clamp((throttle * Throttle.volume * rpmPercentage) + (Throttle.volume * 0.2f * rpmPercentage), loudThrottleMinVolume, 1);
		}
		else
		{
			Throttle.source.volume = Mathf.Clamp01((throttle * Throttle.volume * rpmPercentage) + (Throttle.volume * 0.2f * rpmPercentage));
		}
		
		
		// Pitch
		if(!usingMinPitch)
		{
			Throttle.source.pitch = 0.5f + (Throttle.pitch * rpmPercentage);
		}
		else
		{
			// Pitch runs from ThrottleMinPitch at zero rpm to Throttle.pitch at max: min 1, pitch
			// 2 and half rpm give 1.5, kept within 1..4.
			Throttle.source.pitch = Mathf.Clamp(ThrottleMinPitch + (Throttle.pitch - ThrottleMinPitch) * rpmPercentage , ThrottleMinPitch, 4);
		}
		
		
		switch(EngineBlend.type)
		{
			case EngineBlending.Type.OnlyInReverse:
				// This layer only sounds in gear 0, using the throttle volume formula; in any
				// other gear its volume and pitch are set to 0.
				EngineBlend.source.volume = drivetrain.gear == 0 ? Mathf.Clamp01( (throttle * EngineBlend.volume * rpmPercentage) + (EngineBlend.volume * 0.2f * rpmPercentage) ) : 0;
				EngineBlend.source.pitch = drivetrain.gear == 0 ? 0.5f + EngineBlend.pitch * rpmPercentage : 0;
				break;
			case EngineBlending.Type.Transmission:
				EngineBlend.source.volume = Mathf.Clamp01( (throttle * EngineBlend.volume * rpmPercentage) + (EngineBlend.volume * 0.2f * rpmPercentage) );
				EngineBlend.source.pitch = 0.5f + EngineBlend.pitch * rpmPercentage;
				break;
			case EngineBlending.Type.TurboInjection:
				float wantedVolume = 0;
				// The target is full EngineBlend.volume when accelerating hard above gear 2, 0.2
				// in lower gears and silence otherwise; the Lerp eases toward it, moving 4% of the
				// way per step at a 0.02 s step.
				if(carController.accelKey && carBehavior.overrideThrottle > 0.85f)
				{
					wantedVolume = drivetrain.gear > 2 ? EngineBlend.volume : 0.2f;
				}
				EngineBlend.source.volume = Mathf.Lerp(EngineBlend.source.volume, wantedVolume, Time.fixedDeltaTime*2);
				EngineBlend.source.pitch = (drivetrain.torque / drivetrain.maxTorque * 0.5f + rpmPercentage) * EngineBlend.pitch;
				break;
		}
		
		// Brake splits
		if(BrakeSplitFx.source != null)
		{
			// Needs speed above 0.45, a charge from Update and the brake key held.
			if(velo > 0.45f && brakeSplitCharged && carController.brakeKey)
			{
				if(!BrakeSplitFx.source.isPlaying) {BrakeSplitFx.source.Play();}
				// Louder at low speed: at speed 4, volume is 0.5 − 0.25 = 0.25 and pitch is 0.5 +
				// 0.8 = 1.3, which lies within 1.25..2.5.
				BrakeSplitFx.source.volume = Mathf.Clamp(0.5f - (velo/16), -1, 0.5f);
				BrakeSplitFx.source.pitch = Mathf.Clamp(0.5f+(velo/5), 1.25f, 2.5f);
			}
			else if(BrakeSplitFx.source.volume > 0)
			{
				// Once the conditions drop, the sound fades by half a unit per second and the
				// charge is cleared.
				BrakeSplitFx.source.volume -= Time.deltaTime * 0.5f;
				brakeSplitCharged = false;
			}
		}
		
		// Skid
		if(drivetrain.gear > 0)
		{
			float wheelSlipVelo = 0;
			foreach(Wheel wheel in axles.allWheels)
			{
				wheelSlipVelo += wheel.slipVelo;
			}
			wheelSlipVelo /= axles.allWheels.Length;
			// An average slip of 50 gives 50 × 0.00775 ≈ 0.39, capped at Skid.volume; results at
			// or below 0.01 are forced to silence.
			Skid.source.volume = Mathf.Clamp(wheelSlipVelo * 0.00775f, 0, Skid.volume);
			Skid.source.pitch = Skid.pitch;
			if(Skid.source.volume <= 0.01f)
			{
				Skid.source.volume = 0;
			}
		}
		
		
		// Wind
		if(Wind.source != null)
		{
			// Speed 50 at Wind.volume 1 gives 0.5.
			Wind.source.volume = Mathf.Clamp01(Mathf.Abs(velo) * Wind.volume * 0.01f);
		}
	}
	
	void OnCollisionEnter (Collision collInfo) 
    {
    	if(collInfo.contacts.Length > 0)
    	{
    		// Contacts on colliders in the Wheel layer make no crash or scrape sound.
    		if(collInfo.contacts[0].thisCollider.gameObject.layer != LayerMask.NameToLayer("Wheel"))
    		{
    			// Loudness is full at a relative speed of 10; the impact angle adds up to 1 on top
    			// of 0.3, so a head-on hit at 12 gives 1 × 1 = 1, while a glancing one at that
    			// speed gives 0.3.
    			volumeFactor = Mathf.Clamp01( collInfo.relativeVelocity.magnitude * 0.1f );
				volumeFactor *= Mathf.Clamp01(0.3f + Mathf.Abs( Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal) ));
		
				// Only hits above 0.9 use the fast crash sound; the slow crash plays on any hit
				// that finds it idle.
				if(volumeFactor > 0.9f && !CrashFast.source.isPlaying)
				{
					CrashFast.source.volume = Mathf.Clamp01(volumeFactor * CrashFast.volume);
					CrashFast.source.Play();
				}
		
				if(!CrashSlow.source.isPlaying)
				{
					CrashSlow.source.volume = Mathf.Clamp01(volumeFactor  * CrashSlow.volume);
					CrashSlow.source.Play();
				}
			
				if(!Scrape.source.isPlaying)
				{
					Scrape.source.volume = SetScrapeVolume(collInfo, 1);
					Scrape.source.loop = false;
					Scrape.source.Play();
				}
    		}
    	}
	}
	
	// when the player stops colliding
	void OnCollisionExit ()
	{
		Scrape.source.volume = 0;
		Scrape.source.loop = false;
	}
	
	// when the player collides for longer than one frame
	void OnCollisionStay (Collision collInfo)
	{
		// Dividing speed by 10 makes a lasting scrape quieter than the first hit at the same
		// speed.
		Scrape.source.volume = SetScrapeVolume(collInfo, 10);
		Scrape.source.loop = true;
		if(!Scrape.source.isPlaying)
		{
			Scrape.source.Play();
		}
	}
	
	/// <summary>
	/// Loudness rises with relative speed divided by factor and with how parallel the motion is to
	/// the surface: motion along it gives hitNormalDot 1, straight into it gives 0. With no
	/// contacts the result is 0.
	/// </summary>
	float SetScrapeVolume(Collision collInfo, float factor)
	{
		float collSpeedFactor = collInfo.relativeVelocity.magnitude / factor;
	
		float hitNormalDot = 0;
		if(collInfo.contacts.Length > 0)
		{
			hitNormalDot = (1 - Mathf.Abs( Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized) ));
		}
		
		return Mathf.Clamp01(collSpeedFactor * hitNormalDot * Scrape.volume);
	}
}
