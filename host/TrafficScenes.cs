// The traffic of the mission scenes, in its plainest working form: an NPC car on the left lane that a starter
// zone across the player's way starts, with its sounds, lights and waypoints (each scene its own route and
// reaction to the player's contact); two parked NPCs; and the police siren that the Law car carries.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using static Host.Kit;
using Contact = NpcSimpleController.ContactCollection;
using Order = NpcWaypoint.ArrivalOrders;

namespace Host
{
	static class TrafficScenes
	{
		/// <summary>Where the NPC stands until started, on the left lane facing ahead.</summary>
		public static readonly Vector3 NpcStart = new Vector3(-9, CarPrefabs.WheelHeight, 6);

		/// <summary>A waypoint: where it is, what the NPC does on arriving, the speed limits (km/h) of the leg after it
		/// forward and in reverse, and how long a wait there lasts.</summary>
		public struct Waypoint
		{
			public float x, z, kmh, rvsKmh, wait; public Order order;
			public Waypoint(float x, float z, Order order, float kmh, float rvsKmh, float wait = 1) { this.x = x; this.z = z; this.order = order; this.kmh = kmh; this.rvsKmh = rvsKmh; this.wait = wait; }
		}

		/// <summary>Each mission scene's traffic: the NPC's reaction to the player's contact and its route from <see cref="NpcStart"/>.</summary>
		static readonly Dictionary<string, (Contact contact, Waypoint[] route)> Routes = new Dictionary<string, (Contact, Waypoint[])>
		{
			// a wait blinking left, a leg to a wait before reversing, back down the lane, where it holds
			["Carpark_Common"] = (Contact.ParkBlink, new[] { new Waypoint(-9, 14, Order.WaitBlinkLeftFwd, 15, 15), new Waypoint(-12, 24, Order.WaitBeforeReverse, 15, 8, 0.5f), new Waypoint(-9, 14, Order.FinishHold, 15, 8) }),
			// a fast leg, a slow one to a wait blinking right, then it parks
			["Carpark_Cargo"] = (Contact.Hold, new[] { new Waypoint(-9, 16, Order.ForwardNext, 25, 8), new Waypoint(-9, 32, Order.WaitBlinkRightFwd, 12, 8, 2), new Waypoint(-6, 44, Order.FinishPark, 12, 8) }),
			// up the lane, back down it in reverse, slowly for the last part, and round again
			["Carpark_Strong"] = (Contact.Ignore, new[] { new Waypoint(-9, 16, Order.ForwardNext, 25, 10), new Waypoint(-9, 34, Order.ReverseNext, 25, 12), new Waypoint(-9, 20, Order.ReverseNext, 25, 6), new Waypoint(-9, 10, Order.FinishForwardLoop, 15, 10) }),
			// waits before going up and before reversing down part of the way, then reverses on to the first waypoint and round again
			["Carpark_Rapid"] = (Contact.HoldBlink, new[] { new Waypoint(-9, 16, Order.WaitBeforeForward, 20, 12), new Waypoint(-9, 34, Order.WaitBeforeReverse, 20, 12), new Waypoint(-9, 24, Order.FinishReverseLoop, 20, 6) }),
			// a wait blinking left, then it stays where it stops, a car without a driver
			["Carpark_Law"] = (Contact.Park, new[] { new Waypoint(-9, 18, Order.WaitBlinkLeftFwd, 20, 8), new Waypoint(-12, 36, Order.FinishMakeStatic, 20, 8) }),
			// a wait blinking right, a fast run up the lane, where it is removed
			["Carpark_Bolt"] = (Contact.MakeStatic, new[] { new Waypoint(-9, 16, Order.WaitBlinkRightFwd, 30, 8, 2), new Waypoint(-9, 46, Order.FinishDestory, 30, 8) }),
			["Channel_A"] = (Contact.Destory, new[] { new Waypoint(-9, 16, Order.WaitBlinkRightFwd, 15, 8), new Waypoint(-9, 36, Order.FinishPark, 15, 8) }),
			["Channel_B"] = (Contact.Hold, new[] { new Waypoint(-9, 16, Order.WaitBeforeForward, 20, 8), new Waypoint(-9, 36, Order.FinishHold, 20, 8) }),
			["Channel_C"] = (Contact.Ignore, new[] { new Waypoint(-9, 16, Order.ForwardNext, 20, 8), new Waypoint(-9, 36, Order.FinishDestory, 20, 8) }),
		};

		/// <summary>Adds the mission scene's traffic: its NPC, started by a zone across the player's way, and two parked NPCs.</summary>
		public static void Add()
		{
			var (contact, route) = Routes[Application.loadedLevelName];
			Traffic(Starter(Obj("npc_starter", null, new Vector3(0, 0, 4)), new Vector3(6, 1, 1)), NpcStart, route, contact);

			// two parked NPCs on the right, each in its colour set, skinned by the quality setting
			var cars = Obj("parked_cars").transform;
			foreach (var (name, z, color) in new[] { ("parked_npc", 10f, NpcStaticController.NpcColorCollection.SetB), ("parked_npc_2", 16f, NpcStaticController.NpcColorCollection.SetC) })
			{
				var parked = Obj(name, cars, new Vector3(9, CarPrefabs.WheelHeight, z));
				var skin = parked.AddComponent<NpcStaticController>();
				skin.selectColor = color;
				skin.Chassies = new[] { Painted("parked_chassis", parked, 0, 0.45f, 0) };
				skin.Wheels = new[] { Painted("parked_wheel_FL", parked, -0.8f, 0, 1.3f), Painted("parked_wheel_FR", parked, 0.8f, 0, 1.3f),
					Painted("parked_wheel_RL", parked, -0.8f, 0, -1.3f), Painted("parked_wheel_RR", parked, 0.8f, 0, -1.3f) };
				WorldScenes.Piece(parked, "parked", n => { var m = skin.Chassies[0].renderer.sharedMaterial; return " material " + m.name + (m.mainTexture != null ? ", texture " + m.mainTexture.name : ""); });
			}
		}

		/// <summary>Makes <paramref name="go"/> a starter zone: a trigger box of <paramref name="size"/> standing on its position.</summary>
		public static NpcStarterZone Starter(GameObject go, Vector3 size)
		{
			var zone = go.AddComponent<BoxCollider>();
			zone.center = new Vector3(0, 0.5f, 0); zone.size = size; zone.isTrigger = true;
			return go.AddComponent<NpcStarterZone>();
		}

		/// <summary>An NPC standing <paramref name="at"/> until <paramref name="starter"/> starts it, then driving <paramref name="route"/>,
		/// reacting to the player's contact by <paramref name="contact"/>; listed on the screen with its speed.</summary>
		public static NpcSimpleController Traffic(NpcStarterZone starter, Vector3 at, Waypoint[] route, Contact contact)
		{
			var npc = Npc(Obj("traffic"), at, starter);
			npc.onContact = contact;
			var group = Obj("traffic_waypoints");
			for (int i = 0; i < route.Length; i++)
			{
				var w = route[i];
				var wp = Add<NpcWaypoint>("wp_" + (i + 1), group.transform, new Vector3(w.x, 0, w.z));
				wp.Npc = npc; wp.OnArrival = w.order; wp.maxKmh = w.kmh; wp.maxReverseKmh = w.rvsKmh; wp.WaitTime = w.wait;
			}
			npc.WaypointGroup = group.transform;
			WorldScenes.Piece(npc.gameObject, "npc", n => n ? string.Format(CultureInfo.InvariantCulture, ", {0:0} km/h", npc.rigidbody != null ? npc.rigidbody.velocity.magnitude * 3.6f : 0) : "");
			return npc;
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
			driver.directives = new NpcSimpleController.Directive { maxKmh = 20, maxReverseKmh = 8 };

			var sfx = Obj("Sfx", car.transform, Vector3.zero);
			var snd = car.AddComponent<NpcCarSound>();
			snd.engineState = NpcCarSound.EngineState.Off; // it stands with its engine off until started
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
