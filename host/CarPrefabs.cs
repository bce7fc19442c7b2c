// The six car prefabs at Resources path "Prefabs/Cars/<Name>", in their plainest working form: a root with the
// chassis "Car" (body, four wheels, vehicle physics, input, behaviour, sounds, lights and flares), the camera
// "cam" with its targets, and the driving HUD (pedals, steering arrows, camera buttons, steering wheel).
using System.Linq;
using UnityEngine;
using static Host.Kit;

namespace Host
{
	static class CarPrefabs
	{
		/// <summary>The wheels' centres above the ground at rest, and the car's front and rear points from its centre.</summary>
		public const float WheelHeight = 0.34f, PointZ = 1.8f;

		public static void Register()
		{
			// a flare's Start darkens it before its car lights the headlights
			Engine.ExecutionOrder[typeof(wsCarGlow)] = -1;
			Engine.RegisterAssets("Prefabs/Cars", (path, type) => { string n = path.Substring(13); return IO.Car.Any(c => c.Name == n) ? Build(n) : null; });
		}

		static GameObject Build(string name)
		{
			var root = Obj(name);
			var car = Obj("Car", root.transform, new Vector3(0, WheelHeight, 0));
			car.AddComponent<Rigidbody>().mass = 1200;
			var body = Obj("Body", car.transform, Vector3.zero);
			body.layer = LayerMask.NameToLayer("chassie");
			var box = body.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.45f, 0); box.size = new Vector3(1.8f, 0.8f, 4.2f);
			MissionScenes.Paint(body);
			var axles = car.AddComponent<Axles>();
			axles.frontAxle = new Axles.Axle { leftWheel = Wheel(car, "wheel_FL", -0.8f, 1.3f), rightWheel = Wheel(car, "wheel_FR", 0.8f, 1.3f) };
			axles.rearAxle = new Axles.Axle { leftWheel = Wheel(car, "wheel_RL", -0.8f, -1.3f), rightWheel = Wheel(car, "wheel_RR", 0.8f, -1.3f) };
			car.AddComponent<Drivetrain>();
			car.AddComponent<CarDynamics>().controller = CarDynamics.ControllerType.Mobile;
			car.AddComponent<AerodynamicResistance>();
			Obj("point_frontal", car.transform, new Vector3(0, 0, PointZ));
			Obj("point_rear", car.transform, new Vector3(0, 0, -PointZ));

			// the camera and the targets it reads
			var cam = Obj("cam", root.transform, new Vector3(0, 4, -10));
			cam.AddComponent<Camera>();
			var cc = cam.AddComponent<CameraController>();
			cc.ViewMode = CameraController.ViewModes.Static;
			cc.camTarget = Obj("camTarget", car.transform, new Vector3(0, 0.6f, 0)).transform;
			cc.camNearFrontTraget = Obj("camNearFront", car.transform, new Vector3(0, 0.9f, 0.6f)).transform;
			cc.camNearRearTraget = Obj("camNearRear", car.transform, new Vector3(0, 0.9f, -0.6f)).transform;
			cc.camNearRearTraget.localRotation = Quaternion.Euler(0, 180, 0);
			cc.topViewTarget = Obj("topViewTarget", car.transform, Vector3.zero).transform;

			// the driving HUD
			var mcc = car.AddComponent<MobileCarController>();
			mcc.throttleButton = Pedal(root, "throttle", 0.92f);
			mcc.brakeButton = Pedal(root, "brake", 0.77f);
			mcc.reverseButton = Pedal(root, "reverse", 0.62f);
			mcc.steerArrowLeft = Pedal(root, "steerLeft", 0.08f, 0.23f);
			mcc.steerArrowRight = Pedal(root, "steerRight", 0.23f, 0.08f);
			mcc.camFar = CamButton(root, "camFar", 0.97f);
			mcc.camTop = CamButton(root, "camTop", 0.87f);
			mcc.camNear = CamButton(root, "camNear", 0.77f);
			mcc.cam = cc;
			mcc.steeringWheel = new MobileCarController.MobileSteeringWheel { texture = Blank("steeringWheel", 256, 256) };

			// behaviour: lights, flares, shadow and skid smoke
			var cb = car.AddComponent<CarBehavior>();
			cb.driveAssistance.useMode = CarBehavior.DriveAssistance.UseMode.ProfileA;
			// Rapid's throttle opens fully towards the shift point, where its turbo is heard
			float top = name == "Rapid" ? 1 : 0;
			cb.driveAssistance.gearProfileA = Gears(0.5f, top);
			cb.driveAssistance.gearProfileB = Gears(0.8f, top);
			var fx = cb.lightFx;
			fx.brakeLights = Lamp(car, "brake_lights", -2.1f, false);
			fx.brakeGlow = new[] { Flare(car, "flare_brake_L", -0.6f, -2.1f), Flare(car, "flare_brake_R", 0.6f, -2.1f) };
			fx.reverseLights = Lamp(car, "reverse_lights", -2.1f, false);
			fx.reverseGlow = new[] { Flare(car, "flare_reverse", 0, -2.1f) };
			fx.blinkerLeft = Lamp(car, "blinker_left", 2.1f, false);
			fx.blinkerLeftGlow = new[] { Flare(car, "flare_blink_L", -0.8f, 2.1f) };
			fx.blinkerRight = Lamp(car, "blinker_right", 2.1f, false);
			fx.blinkerRightGlow = new[] { Flare(car, "flare_blink_R", 0.8f, 2.1f) };
			fx.headlights = Lamp(car, "headlights", 2.1f, true);
			fx.headlightGlow = new[] { Flare(car, "flare_head_L", -0.6f, 2.1f), Flare(car, "flare_head_R", 0.6f, 2.1f) };
			fx.shadow = Obj("shadow", car.transform, Vector3.zero);
			MissionScenes.Paint(fx.shadow);
			cb.skidSmoke.minSlipTime = 0.5f;
			cb.skidSmoke.RearLeft = Obj("smoke_RL", car.transform, new Vector3(-0.8f, -0.3f, -1.3f)).AddComponent<ParticleSystem>();
			cb.skidSmoke.RearRight = Obj("smoke_RR", car.transform, new Vector3(0.8f, -0.3f, -1.3f)).AddComponent<ParticleSystem>();

			// sounds
			var snd = car.AddComponent<CarSoundController>();
			CarSoundController.CarAudio A(string n, float seconds = 1, bool loop = true) { var s = Sound(Obj("snd_" + n, car.transform, Vector3.zero), n, seconds, n == "wind", loop); return new CarSoundController.CarAudio { source = s, clip = s.clip }; }
			snd.Throttle = A("throttle"); snd.Idle = A("idle"); snd.StartEngine = A("start_engine", 1, false);
			snd.Brake = A("brake"); snd.BrakeSplitFx = A("brake_split", 0.5f, false); snd.Skid = A("skid");
			snd.CrashFast = A("crash_fast", 1.5f, false); snd.CrashSlow = A("crash_slow", 1.5f, false); snd.Scrape = A("scrape", 0.5f, false); snd.Wind = A("wind");
			// the engine's blend: Cargo's transmission, Strong's whine in reverse, Rapid's turbo
			snd.EngineBlend.type = name == "Cargo" ? CarSoundController.EngineBlending.Type.Transmission : name == "Strong" ? CarSoundController.EngineBlending.Type.OnlyInReverse
				: name == "Rapid" ? CarSoundController.EngineBlending.Type.TurboInjection : CarSoundController.EngineBlending.Type.None;
			if (snd.EngineBlend.type != CarSoundController.EngineBlending.Type.None) { var blend = A("engine_blend"); snd.EngineBlend.source = blend.source; snd.EngineBlend.clip = blend.clip; }
			snd.blinker = new CarSoundController.BlinkAudio { On = A("blink_on", 0.2f, false).source, Off = A("blink_off", 0.2f, false).source, Loop = A("blink_loop", 0.8f).source };
			// the wind plays from the start, its volume rising with the speed
			snd.allSources = car.GetComponentsInChildren<AudioSource>().Where(s => s != snd.StartEngine.source && s != snd.Wind.source).ToArray();
			if (name == "Law") TrafficScenes.Siren(root, car, cam.transform);
			return root;
		}

		/// <summary>One profile a gear of the Drivetrain: its shift points and the share of the throttle it lets through,
		/// rising to <paramref name="top"/> (if more) at the shift-up point.</summary>
		static CarBehavior.DriveAssistance.GearProfile[] Gears(float throttle, float top)
		{
			return Enumerable.Range(0, 7).Select(g => new CarBehavior.DriveAssistance.GearProfile { name = "gear " + g, shiftDownRpm = 2200, shiftUpRpm = 5000,
				accelCurve = new AnimationCurve(new Keyframe(0, throttle), new Keyframe(1, Mathf.Max(throttle, top))) }).ToArray();
		}

		static Wheel Wheel(GameObject car, string name, float x, float z)
		{
			return Obj(name, car.transform, new Vector3(x, 0, z)).AddComponent<Wheel>();
		}

		/// <summary>A pedal or arrow; with <paramref name="mirrorX"/> the mirrored HUD puts it at 1 - mirrorX, so that the arrows keep their order.</summary>
		static MobileCarController.TouchButton Pedal(GameObject root, string name, float x, float? mirrorX = null)
		{
			var go = Obj(name, root.transform);
			go.AddComponent<GUITexture>();
			var b = go.AddComponent<HudTexButton>();
			b.texture.LD = b.texture.HD = Blank(name, 128, 128);
			b.position = new HudTexButton.PositionProp { x = x, y = 0.15f, zOrder = 3 };
			b.MirrorAblility = true;
			if (mirrorX.HasValue) { b.MirrorExtra = true; b.mirrorPos = new HudTexButton.PositionProp { x = mirrorX.Value }; }
			return new MobileCarController.TouchButton { texture = go.guiTexture };
		}

		static HudElement CamButton(GameObject root, string name, float y)
		{
			var go = Obj(name, root.transform);
			go.transform.localScale = Vector3.zero;
			go.AddComponent<GUITexture>();
			var h = go.AddComponent<HudElement>();
			h.texture.LD = h.texture.HD = Blank(name, 96, 48);
			h.position = new HudElement.PositionProp { anchor = HudElement.PositionProp.Anchor.TopRight, x = 0.99f, y = y, zOrder = 3, outsideFactor = 0.2f, blendMode = HudElement.PositionProp.BlendMode.DefaultOutside };
			return h;
		}

		/// <summary>A lamp of the car (its renderer lit or not) at the front (z &gt; 0) or the back.</summary>
		static GameObject Lamp(GameObject car, string name, float z, bool lit)
		{
			var go = Obj(name, car.transform, new Vector3(0, 0.5f, z));
			MissionScenes.Paint(go).enabled = lit;
			go.AddComponent<Light>();
			return go;
		}

		/// <summary>A flare facing the way its lamp shines, seen while the camera looks at that side of the car.</summary>
		static wsCarGlow Flare(GameObject car, string name, float x, float z)
		{
			var go = Obj(name, car.transform, new Vector3(x, 0.5f, z));
			go.transform.localRotation = Quaternion.Euler(0, z < 0 ? 180 : 0, 0);
			MissionScenes.Paint(go);
			var g = go.AddComponent<wsCarGlow>();
			g.AutoDisabling.DisableType = wsCarGlow.AutoDisablingParam.Type.Instant;
			return g;
		}
	}
}
