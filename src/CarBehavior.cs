/*
 * Runs the car-side effects each frame. It applies gear-profile drive assistance to the
 * drivetrain's shift points and to overrideThrottle. It also drives skid smoke, a stuck-fail
 * timer, brake and reverse lights with their glows, a blinker coroutine, and ground-shadow
 * placement. Update feeds speed to LevelController's speedometer and feeds kmh and reverse to
 * CameraController, whose view mode in turn decides whether glows are raised. Start must resolve
 * the scene objects "_logic" and "cam" and the sibling components first. Collisions cost lives,
 * with a short immunity window after each counted hit.
 */
using UnityEngine;
using System.Collections;

public class CarBehavior : MonoBehaviour {

	[HideInInspector] public bool BlinkerSounds = true;
	private bool glowVisible = true;
	
	private AudioSource audioFail;
	
	private Transform body;
	
	[System.Serializable]
	public class DriveAssistance {
		/// <summary>
		/// Each profile holds per-gear shift points and throttle curves. Start points gears at one
		/// profile, and Update indexes it by drivetrain.gear, so each profile needs one entry per
		/// gear ratio.
		/// </summary>
		public UseMode useMode;
		[System.Serializable]
		public class GearProfile {
			public string name;
			public float shiftDownRpm;
			public float shiftUpRpm;
			/// <summary>
			/// Maps rpm as a fraction of shiftUpRpm to the overrideThrottle factor. The default
			/// curve is flat at 0.5.
			/// </summary>
			public AnimationCurve accelCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));
		}
		public GearProfile[] gearProfileA;
		public GearProfile[] gearProfileB;

		[HideInInspector] public GearProfile[] gears;
		[HideInInspector] public bool active;

		public enum UseMode {
			Off = 0,
			ProfileA,
			ProfileB
		}
	}
	public DriveAssistance driveAssistance;
	
	[System.Serializable]
	public class SkidSmoke {
		[HideInInspector] public bool enable;
		public ParticleSystem RearLeft;
		public ParticleSystem RearRight;
		/// <summary>
		/// Seconds of continuous rear slip needed before smoke is emitted.
		/// </summary>
		public float minSlipTime = 2f;
	}	
	public SkidSmoke skidSmoke;
	private float slipTime = 0f;
	
	[System.Serializable]
	public class LightFx {
		public GameObject brakeLights;
		public wsCarGlow[] brakeGlow;
		public GameObject reverseLights;
		public wsCarGlow[] reverseGlow;
		public GameObject blinkerLeft;
		public wsCarGlow[] blinkerLeftGlow;
		public GameObject blinkerRight;
		public wsCarGlow[] blinkerRightGlow;
		public GameObject headlights;
		public wsCarGlow[] headlightGlow;
		public GameObject shadow;
		/// <summary>
		/// A steering value beyond ±blinkThreshold counts as a turn. It must be held for
		/// minTimeBeforeBlink seconds before the blinker starts.
		/// </summary>
		public float blinkThreshold = 0.6f;
		public float minTimeBeforeBlink = 2.5f;
		public float shadowDepth = 0.05f;
	}
	public LightFx lightFx;
	private float shadowDepth;
	
	/// <summary>
	/// Seconds that steering has stayed past blinkThreshold. It stops growing once it reaches
	/// minTimeBeforeBlink.
	/// </summary>
	private float timeBeforeBlink;
	
	private float rpm;
	private float absVelo;
	/// <summary>
	/// Seconds the stuck condition has held without a break.
	/// </summary>
	private float failTValue;
	private bool blinker = false;
	/// <summary>
	/// True while blink runs, so Update never starts a second blink coroutine.
	/// </summary>
	private bool blinking = false;
	/// <summary>
	/// Set after a counted collision. grandImmunity clears it again.
	/// </summary>
	private bool immun = false;
	
	private RaycastHit shadowHit;
	private Particle[] particles;
	
	private Drivetrain drivetrain;
	private CarController carControl;
	private LevelController levelControl;
	private CarSoundController soundControl;
	private Axles axles;
	private CameraController cam;

	/// <summary>
	/// Written each frame from the current gear's accelCurve, and stays 1 while drive assistance is
	/// inactive.
	/// </summary>
	[HideInInspector] public float overrideThrottle = 1f;

	void Start () {
		if (GetComponent<CarDynamics>().controller == CarDynamics.ControllerType.Axis) {
			carControl = GetComponent<AxisCarController>();
		} else {
			carControl = GetComponent<MobileCarController>();
		}
		drivetrain = GetComponent<Drivetrain>();
		
		body = transform.FindChild("Body").transform;
		// Lookups by name: Update uses levelControl and cam without checking them.
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		soundControl = GetComponent<CarSoundController>() != null ? GetComponent<CarSoundController>() : null;
		axles = GetComponent<Axles>();
		cam = GameObject.Find("cam").GetComponent<CameraController>();

		// Sounds play only when a CarSoundController exists and reports blinkerAudioIsUsable.
		// blink checks this flag before touching soundControl.
		BlinkerSounds = soundControl != null && soundControl.blinkerAudioIsUsable ? true : false;

		if (lightFx.blinkerLeft != null && lightFx.blinkerRight != null) {
			lightFx.blinkerRight.renderer.enabled = lightFx.blinkerLeft.renderer.enabled = false;
		}

		if (lightFx.headlights != null) {
			foreach (var glow in lightFx.headlightGlow) {
				glow.Intensity.wanted = glow.Intensity.initial;
			}
		}

		// Smoke needs both particle systems assigned and IO.Settings.Quality above 2. Otherwise
		// both systems are destroyed.
		skidSmoke.enable = skidSmoke.RearLeft != null && skidSmoke.RearRight != null && IO.Settings.Quality > 2 ? true : false;
		if (skidSmoke.enable) {
			skidSmoke.RearRight.enableEmission = skidSmoke.RearLeft.enableEmission = false;
		} else {
			if (skidSmoke.RearLeft != null && skidSmoke.RearRight != null) {
				Destroy(skidSmoke.RearLeft.gameObject);
				Destroy(skidSmoke.RearRight.gameObject);
			}
		}

		// Assistance requires both profiles to match the gear count and a useMode other than Off.
		// The loaded theme then overrides useMode: Track selects profile A and Country selects
		// profile B.
		driveAssistance.active = (driveAssistance.gearProfileA.Length == drivetrain.gearRatios.Length && driveAssistance.gearProfileB.Length == drivetrain.gearRatios.Length && driveAssistance.useMode != DriveAssistance.UseMode.Off);
		if (driveAssistance.active) {
			switch (IO.State.LoadTheme) {
				case (int)Theme.Track: driveAssistance.useMode = DriveAssistance.UseMode.ProfileA; driveAssistance.gears = driveAssistance.gearProfileA; break;
				case (int)Theme.Country: driveAssistance.useMode = DriveAssistance.UseMode.ProfileB; driveAssistance.gears = driveAssistance.gearProfileB; break;
			}
		} else {
			Debug.Log("DriveAssistance disabled.");
		}
	}

	void Update () {

		if (driveAssistance.active) {
			// Worked example: rpm 3000 with shiftUpRpm 6000 gives 0.5, so overrideThrottle =
			// accelCurve(0.5). The gear's shift points are also pushed into the drivetrain every
			// frame.
			rpm = drivetrain.rpm/driveAssistance.gears[drivetrain.gear].shiftUpRpm;	
			overrideThrottle = driveAssistance.gears[drivetrain.gear].accelCurve.Evaluate(rpm);	
			
			drivetrain.shiftUpRPM = driveAssistance.gears[drivetrain.gear].shiftUpRpm;
			drivetrain.shiftDownRPM = driveAssistance.gears[drivetrain.gear].shiftDownRpm;
		}
		
		if (skidSmoke.enable) {
			SkidSmokeCalculation();		
		}
		
		StuckFailCheck();
		
		// Glows are raised only in Far view, but they are always lowered when a light switches
		// off.
		glowVisible = cam.ViewMode == CameraController.ViewModes.Far ? true : false;
		if (carControl.brakeKey) {
			// Acts only on the off-to-on transition, so glow targets are set once per change
			// rather than every frame.
			if (!lightFx.brakeLights.renderer.enabled) {
				lightFx.brakeLights.renderer.enabled = true;
				
				if (glowVisible) {
					foreach (var glow in lightFx.brakeGlow) {
						glow.Intensity.wanted = glow.Intensity.initial;
					}
				}
			}
		} else if (!carControl.brakeKey) {
			if (lightFx.brakeLights.renderer.enabled) {
				lightFx.brakeLights.renderer.enabled = false;
				
				foreach (var glow in lightFx.brakeGlow) {
					glow.Intensity.wanted = 0.0f;
				}
			}
		}
		// Gear 0 counts as reverse here and for cam.reverse below.
		if (drivetrain.gear == 0) {
			if (!lightFx.reverseLights.renderer.enabled) {
				lightFx.reverseLights.renderer.enabled = true;
				
				if (glowVisible) {
					foreach (var glow in lightFx.reverseGlow) {
						glow.Intensity.wanted = glow.Intensity.initial;
					}
				}
			}
		} else if (drivetrain.gear != 0) {
			if (lightFx.reverseLights.renderer.enabled) {
				lightFx.reverseLights.renderer.enabled = false;
				
				foreach (var glow in lightFx.reverseGlow) {
					glow.Intensity.wanted = 0.0f;
				}
			}
		}
		if (carControl.steering < -lightFx.blinkThreshold || carControl.steering > lightFx.blinkThreshold) {
			// With the default 2.5 s minimum, the counter climbs to about 2.5 s and stays there.
			// It resets to 0 once steering returns inside the threshold.
			timeBeforeBlink += timeBeforeBlink >= lightFx.minTimeBeforeBlink ? 0 : Time.deltaTime;
		} else {
			timeBeforeBlink = 0;
		}
		if (lightFx.blinkerLeft != null && lightFx.blinkerRight != null) {
			blinker = carControl.steering < -lightFx.blinkThreshold || carControl.steering > lightFx.blinkThreshold ? true : false;
			if (blinker && !blinking && timeBeforeBlink >= lightFx.minTimeBeforeBlink) {
				StartCoroutine(blink());
			}
		}
		
		// Casts a ray 20 units down from the car. The shadow sits under the body at the hit height
		// plus shadowDepth, and its local pitch and roll are the negated body angles.
		if (Physics.Raycast(transform.position, Vector3.down, out shadowHit, 20)) {
			lightFx.shadow.transform.position = new Vector3(body.transform.position.x, shadowHit.point.y + lightFx.shadowDepth, body.transform.position.z);
			lightFx.shadow.transform.localEulerAngles = new Vector3(-body.eulerAngles.x, 0, -body.eulerAngles.z);
		}
		
		absVelo = drivetrain.velo;
		// Multiplying velo by 3.6 converts m/s to km/h, so 10 becomes 36. The same value drives
		// the speedometer and the camera's Near-mode blend.
		levelControl.speedometer = cam.kmh = absVelo*3.6f;
		cam.reverse = drivetrain.gear == 0 ? true : false;
		
	}
	
	private void OnCollisionEnter (Collision collInfo) {
		// Hits with objects on layers 10 and 12 are ignored. Any other hit costs one life, then
		// 1.5 s of immunity stop further contacts from the same crash from counting.
		if (collInfo.gameObject.layer != 10 && collInfo.gameObject.layer != 12) {
			if (!immun) {
				levelControl.lifes--;
				immun = true;
				StartCoroutine(grandImmunity(1.5f));
			}
		}
	}
	
	private void SkidSmokeCalculation () {
		// Averages the slip of the first two rear wheels. slipTime grows while the average is
		// above 0.5 and resets otherwise. The rate follows 5 + avgSlip, but emission only turns on
		// after minSlipTime.
		float avgSlip = (axles.rearAxle.wheels[0].slipVelo + axles.rearAxle.wheels[1].slipVelo)/2f;
		if (avgSlip > 0.5f) {
			slipTime += Time.deltaTime;
		} else {
			slipTime = 0f;
		}

		skidSmoke.RearRight.emissionRate = skidSmoke.RearLeft.emissionRate = 5f + avgSlip;
		skidSmoke.RearRight.enableEmission = skidSmoke.RearLeft.enableEmission = 	slipTime > skidSmoke.minSlipTime ? true : false;
	}
	
	private void StuckFailCheck () {
		// True whenever any two of the four wheels are off the ground, since every pair of wheels
		// appears in one of the three clauses.
		if ((!axles.frontAxle.leftWheel.onGroundDown && (!axles.frontAxle.rightWheel.onGroundDown || !axles.rearAxle.leftWheel.onGroundDown || !axles.rearAxle.rightWheel.onGroundDown)) || 
		    (!axles.frontAxle.rightWheel.onGroundDown && (!axles.rearAxle.leftWheel.onGroundDown || !axles.rearAxle.rightWheel.onGroundDown)) ||
		    (!axles.rearAxle.leftWheel.onGroundDown && !axles.rearAxle.rightWheel.onGroundDown)) {
			failTValue += Time.deltaTime;
		} else {
			failTValue = 0f;
		}
		
		// More than 3 s of this in a row fails the level by setting failedByStuck and lifes to 0.
		if (failTValue > 3f) {
			levelControl.failedByStuck = true;
			levelControl.lifes = 0;
		}
	}
	
	/// <summary>
	/// Plays the On sound and waits its clip length before the first flash. The side comes from the
	/// steering at that moment. The light and its glows then turn on and off every 0.4 s while
	/// steering stays past the threshold. Afterwards Loop stops and Off plays.
	/// </summary>
	private IEnumerator blink () {
		blinking = true;
	
		if (BlinkerSounds && !soundControl.blinker.On.isPlaying) {
			soundControl.blinker.On.Play();
		}
		
		if (BlinkerSounds) {
			yield return new WaitForSeconds(soundControl.blinker.On.clip.length);
		}
		
		GameObject element = null;
		bool left = carControl.steering < -lightFx.blinkThreshold ? true : false;
		bool right = carControl.steering > lightFx.blinkThreshold ? true : false;
		if (left) {
			element = lightFx.blinkerLeft;
		} else if (right) {
			element = lightFx.blinkerRight;
		}
		
		while (blinker && left ? carControl.steering < -lightFx.blinkThreshold : carControl.steering > lightFx.blinkThreshold) {
			if (BlinkerSounds && soundControl.blinker.On.isPlaying) {
				soundControl.blinker.On.Stop();
			}
			if (BlinkerSounds && !soundControl.blinker.Loop.isPlaying) {
				soundControl.blinker.Loop.Play();
			}
			
			element.renderer.enabled = true;

			if (left) {
				if (glowVisible) {
					foreach (var glow in lightFx.blinkerLeftGlow) {
						glow.Intensity.wanted = glow.Intensity.initial;
					}
				}
			} else {
				if (glowVisible) {
					foreach (var glow in lightFx.blinkerRightGlow) {
						glow.Intensity.wanted = glow.Intensity.initial;
					}
				}
			}

			yield return new WaitForSeconds(0.4f);
			
			element.renderer.enabled = false;
			
			if (left) {
				foreach (var glow in lightFx.blinkerLeftGlow) {
					glow.Intensity.wanted = 0f;
				}
			} else {
				foreach (var glow in lightFx.blinkerRightGlow) {
					glow.Intensity.wanted = 0f;
				}
			}

			yield return new WaitForSeconds(0.4f);
		}
		
		if (BlinkerSounds && soundControl.blinker.Loop.isPlaying) {
			soundControl.blinker.Loop.Stop();
		}
		
		if (BlinkerSounds && !soundControl.blinker.Off.isPlaying) {
			soundControl.blinker.Off.Play();
		}
		
		blinking = false;
	}
	
	/// <summary>
	/// Clears immun after duration seconds, ending the window started by OnCollisionEnter.
	/// </summary>
	private IEnumerator grandImmunity (float duration) {
		yield return new WaitForSeconds(duration);
		immun = false;
	}
}
