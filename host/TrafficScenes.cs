// The traffic of the mission scenes, in its plainest working form: an NPC car on the left lane that a starter
// zone across the player's way starts, with its waypoints, sounds and lights; a parked NPC; and the police
// siren that the Law car carries.
using UnityEngine;
using static Host.Kit;

namespace Host
{
	static class TrafficScenes
	{
		/// <summary>Where the NPC stands until started, and its waypoints: a forward leg, a wait blinking left, a
		/// forward leg to a wait before reversing, a reverse leg back down the lane, where it holds.</summary>
		public static readonly Vector3 NpcStart = new Vector3(-9, CarPrefabs.WheelHeight, 6);
		static readonly (string name, float x, float z, NpcWaypoint.ArrivalOrders order, float kmh, float rvsKmh, float wait)[] Route =
		{
			("wp_1", -9, 14, NpcWaypoint.ArrivalOrders.WaitBlinkLeftFwd, 15, 15, 1),
			("wp_2", -12, 24, NpcWaypoint.ArrivalOrders.WaitBeforeReverse, 15, 8, 0.5f),
			("wp_3", -9, 14, NpcWaypoint.ArrivalOrders.FinishHold, 15, 8, 0),
		};

		/// <summary>Adds the traffic to a mission scene.</summary>
		public static void Add()
		{
			var starter = Obj("npc_starter", null, new Vector3(0, 0.5f, 4));
			var zone = starter.AddComponent<BoxCollider>();
			zone.size = new Vector3(6, 1, 1); zone.isTrigger = true;
			var npc = Npc(Obj("traffic"), NpcStart, starter.AddComponent<NpcStarterZone>());
			var group = Obj("traffic_waypoints");
			foreach (var w in Route)
			{
				var wp = Add<NpcWaypoint>(w.name, group.transform, new Vector3(w.x, 0, w.z));
				wp.Npc = npc; wp.OnArrival = w.order; wp.maxKmh = w.kmh; wp.maxReverseKmh = w.rvsKmh; wp.WaitTime = w.wait;
			}
			npc.WaypointGroup = group.transform;

			// a parked NPC on the right, skinned by the quality setting
			var parked = Obj("parked_npc", Obj("parked_cars").transform, new Vector3(9, CarPrefabs.WheelHeight, 10));
			var skin = parked.AddComponent<NpcStaticController>();
			skin.selectColor = NpcStaticController.NpcColorCollection.SetB;
			skin.Chassies = new[] { Painted("parked_chassis", parked, 0, 0.45f, 0) };
			skin.Wheels = new[] { Painted("parked_wheel_FL", parked, -0.8f, 0, 1.3f), Painted("parked_wheel_FR", parked, 0.8f, 0, 1.3f),
				Painted("parked_wheel_RL", parked, -0.8f, 0, -1.3f), Painted("parked_wheel_RR", parked, 0.8f, 0, -1.3f) };
		}

		static GameObject Painted(string name, GameObject parent, float x, float y, float z)
		{
			var go = Obj(name, parent.transform, new Vector3(x, y, z));
			MissionScenes.Paint(go);
			return go;
		}

		/// <summary>The NPC's chassis under <paramref name="root"/> (removed with it when it finishes by destroying itself):
		/// body, wheels and vehicle physics, its driver, sounds under "Sfx", lights, and the "navi" it aims with.</summary>
		static NpcSimpleController Npc(GameObject root, Vector3 at, NpcStarterZone starter)
		{
			var car = Obj("npc_car", root.transform, at);
			car.AddComponent<Rigidbody>().mass = 1200;
			var body = Obj("npc_body", car.transform, Vector3.zero);
			var box = body.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.45f, 0); box.size = new Vector3(1.8f, 0.8f, 4.2f);
			MissionScenes.Paint(body);
			var axles = car.AddComponent<Axles>();
			Wheel W(string n, float x, float z) { return Obj(n, car.transform, new Vector3(x, 0, z)).AddComponent<Wheel>(); }
			axles.frontAxle = new Axles.Axle { leftWheel = W("npc_wheel_FL", -0.8f, 1.3f), rightWheel = W("npc_wheel_FR", 0.8f, 1.3f) };
			axles.rearAxle = new Axles.Axle { leftWheel = W("npc_wheel_RL", -0.8f, -1.3f), rightWheel = W("npc_wheel_RR", 0.8f, -1.3f) };
			car.AddComponent<Drivetrain>();
			car.AddComponent<CarDynamics>();
			car.AddComponent<NpcCarController>();
			Obj("navi", car.transform, Vector3.zero);
			var driver = car.AddComponent<NpcSimpleController>();
			driver.startingTrigger = starter;
			driver.onContact = NpcSimpleController.ContactCollection.ParkBlink;
			driver.directives = new NpcSimpleController.Directive { maxKmh = 20, maxReverseKmh = 8 };

			var sfx = Obj("Sfx", car.transform, Vector3.zero);
			var snd = car.AddComponent<NpcCarSound>();
			NpcCarSound.CarAudio A(string n, float seconds, bool loop) { return new NpcCarSound.CarAudio { source = Sound(Obj("npc_" + n, sfx.transform, Vector3.zero), "npc_" + n, seconds, false, loop), volume = 1, pitch = 1 }; }
			snd.Throttle = A("throttle", 1, true); snd.Idle = A("idle", 1, true); snd.Transmission = A("transmission", 1, true); snd.Brake = A("brake", 1, true);
			snd.TransmissionInReverseOnly = true;
			snd.StartEngine = A("start_engine", 2, false); snd.StopEngine = A("stop_engine", 1.5f, false);
			snd.engineAudios = new[] { snd.Throttle.source, snd.Idle.source, snd.Transmission.source, snd.Brake.source };
			snd.allAudios = sfx.GetComponentsInChildren<AudioSource>();

			var fx = car.AddComponent<NpcLightFx>();
			NpcLightFx.LightEffect L(string n, float x, float z, Color glow)
			{
				var go = Obj("npc_" + n, car.transform, new Vector3(x, 0.5f, z));
				MissionScenes.Paint(go);
				go.AddComponent<Light>();
				go.SetActive(false);
				return new NpcLightFx.LightEffect { mesh = go, glowColor = glow, glowSharedMaterial = Mat("npc_glow_" + n) };
			}
			fx.Brake = L("brake_lights", 0, -2.1f, Color.red); fx.Reverse = L("reverse_lights", 0, -2.1f, Color.white);
			fx.BlinkerLeft = L("blinker_left", -0.8f, 2.1f, Color.yellow); fx.BlinkerRight = L("blinker_right", 0.8f, 2.1f, Color.yellow);
			fx.Headlight = L("headlights", 0, 2.1f, Color.white);
			fx.IgnationModulation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			fx.ShutdownModulation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
			return driver;
		}

		/// <summary>The Law car's siren: two lamps on the roof turned with the camera, their animation, the sounds and the HUD button.</summary>
		public static void Siren(GameObject root, GameObject car, Transform cam)
		{
			var s = Obj("siren", car.transform, new Vector3(0, 1.3f, 0)).AddComponent<PoliceSiren>();
			Transform Lamp(string n, float x) { var go = Obj(n, s.transform, new Vector3(x, 0, 0)); MissionScenes.Paint(go).enabled = false; go.AddComponent<Light>(); return go.transform; }
			s.LightA = Lamp("siren_light_A", -0.4f); s.LightB = Lamp("siren_light_B", 0.4f);
			s.Cam = cam;
			s.aniControl = s.gameObject.AddComponent<Animation>();
			s.aniControl.AddClip(new AnimationClip("police_siren_slow", 1), "police_siren_slow");
			s.aniControl.AddClip(new AnimationClip("police_siren_fast", 0.5f), "police_siren_fast");
			s.Off = Sound(Obj("siren_off", s.transform, Vector3.zero), "siren_off", 0.5f);
			s.Slow = Sound(Obj("siren_slow", s.transform, Vector3.zero), "siren_slow", 2, loop: true);
			s.Fast = Sound(Obj("siren_fast", s.transform, Vector3.zero), "siren_fast", 1, loop: true);
			var go = Obj("sirenButton", root.transform);
			go.transform.localScale = Vector3.zero;
			go.AddComponent<GUITexture>();
			var b = go.AddComponent<HudElement>();
			b.texture.LD = b.texture.HD = Blank("sirenButton", 96, 48);
			b.position = new HudElement.PositionProp { anchor = HudElement.PositionProp.Anchor.TopRight, x = 0.99f, y = 0.67f, zOrder = 3, outsideFactor = 0.2f, blendMode = HudElement.PositionProp.BlendMode.DefaultOutside };
			s.Button = b;
		}
	}
}
