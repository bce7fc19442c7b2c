// The tutorial scenes, built in their plainest working form: _tutorial_first (the notice, then the
// choice between the tutorial and the game, with the guide link) and _tutorial_carpark (the tutorial's
// steps with their hints, camera poses and demo HUD, and the traffic its traffic step starts).
using UnityEngine;
using static Host.Kit;

namespace Host
{
	static class TutorialScenes
	{
		public static void Register()
		{
			Engine.RegisterScene("_tutorial_first", First);
			Engine.RegisterScene("_tutorial_carpark", Carpark);
		}

		/// <summary>Nothing in the scripts loads this scene: the host's start-scene option reaches it.
		/// Tutorial is the right half, the game the left half of the band from 25% to 50% of the height.</summary>
		static void First()
		{
			Obj("Main Camera").AddComponent<Camera>();
			var fs = Obj("firstScreen").AddComponent<TutorialFirstScreen>();
			fs.notice = Tex("notice", 0.5f, 0.5f, 1280, 720);
			fs.tutStart = Tex("tutStart", 0.5f, 0.5f, 1280, 720, enabled: false);
			Tex("guide", 0.5f, 0.1f, 240, 56).gameObject.AddComponent<GuideLink>();
			Text("guideCaption", "Guide", 0.5f, 0.1f, 20);
		}

		// Step name, camera position, target position, hint in English, German, Russian.
		static readonly string[][] Steps =
		{
			new[] { "Stats", "0 8 -12", "0 0 0", "Top left: your speed, your lives and the parking zones.", "Oben links: Tempo, Leben und Parkzonen.", "Слева вверху: скорость, жизни и зоны парковки." },
			new[] { "Camera", "10 6 -6", "0 0 0", "Swipe in the marked area to turn the camera; buttons change the view.", "Wische im markierten Feld, um die Kamera zu drehen; die Tasten wechseln die Ansicht.", "Проведите в отмеченной области, чтобы повернуть камеру; кнопки меняют вид." },
			new[] { "Pedals", "-4 3 -6", "0 1 0", "Hold the pedals to drive, brake and reverse.", "Halte die Pedale, um zu fahren, zu bremsen und rückwärts zu fahren.", "Удерживайте педали, чтобы ехать, тормозить и ехать назад." },
			new[] { "Steering", "-2 2 2", "0 1 6", "Steer with the wheel, by tilting or with the arrows.", "Lenke mit dem Lenkrad, durch Neigen oder mit den Pfeilen.", "Рулите рулём, наклоном или стрелками." },
			new[] { "Zones", "15 10 5", "20 0 10", "Park in each zone: front and rear inside for three seconds.", "Parke in jeder Zone: vorne und hinten drei Sekunden lang darin.", "Припаркуйтесь в каждой зоне: перед и зад внутри три секунды." },
			new[] { "Section", "20 8 15", "25 0 20", "Reach each section before its time runs out.", "Erreiche jeden Abschnitt, bevor seine Zeit abläuft.", "Доберитесь до каждого участка, пока не вышло время." },
			new[] { "Traffic", "25 6 20", "30.5 0 28", "Watch the traffic: every crash costs a life.", "Achte auf den Verkehr: jeder Unfall kostet ein Leben.", "Следите за движением: каждая авария стоит жизни." },
			new[] { "End", "0 30 0", "0 0 1", "Have fun!", "Viel Spaß!", "Удачи!" },
		};

		static void Carpark()
		{
			var cam = Obj("Main Camera", null, V(Steps[0][1]));
			cam.AddComponent<Camera>();
			var tc = cam.AddComponent<TutorialController>();
			tc.Entry = new TutorialController.TutEntries[Steps.Length];
			for (int i = 0; i < Steps.Length; i++)
			{
				var s = Steps[i];
				var dialog = Tex("dialog_" + s[0], 0.5f, 0.5f, 64, 64, enabled: false).gameObject.AddComponent<HudTexButton>();
				dialog.texture = new HudTexButton.TextureProp { LdName = "tut_" + s[0], HdName = "tut_" + s[0] + "_hd" };
				tc.Entry[i] = new TutorialController.TutEntries { name = s[0], Dialog = dialog, CamPos = Obj("cam_" + s[0], null, V(s[1])).transform,
					TargetPos = Obj("target_" + s[0], null, V(s[2])).transform, English = s[3], German = s[4], Russian = s[5] };
			}
			var left = HudElement.PositionProp.Anchor.TopLeft; var centre = HudElement.PositionProp.Anchor.Center;
			tc.Fields = new[] {
				Field("Speed", left, 0.02f, 0.98f, true), Field("Lives", left, 0.02f, 0.88f, true), Field("Zones", left, 0.02f, 0.78f, true),
				Field("SectionTime", HudElement.PositionProp.Anchor.TopCenter, 0.5f, 0.98f, true),
				Field("CamFar", centre, 0.94f, 0.9f, false), Field("CamTop", centre, 0.94f, 0.8f, false), Field("CamNear", centre, 0.94f, 0.7f, false) };
			tc.myText = Text("hint", "", 0.5f, 0.15f, 0);
			tc.FontLd = new Font("Tutorial_LD") { fontSize = 22 };
			tc.FontHd = new Font("Tutorial_HD") { fontSize = 44 };
			tc.tutbox = Tex("tutbox", 0.5f, 0.15f, 1200, 80);
			tc.overlay = Tex("overlay", 0, 0, 0, 0);
			tc.overlay.transform.position = new Vector3(0, 0, 5);
			tc.spinTouchTex = Tex("spinTouch", 0, 0, 0, 0, enabled: false);
			tc.spinTouchTex.transform.position = Vector3.zero;
			// the traffic step moves the starter zone onto the car standing there, which then drives its waypoints on its ground
			var starter = TrafficScenes.Starter(Obj("npcStarter"), new Vector3(6, 1, 6));
			tc.npcStarter = starter.transform;
			TrafficScenes.Traffic(starter, new Vector3(30.5f, CarPrefabs.WheelHeight, 28), new[] {
				new TrafficScenes.Waypoint(30.5f, 38, NpcWaypoint.ArrivalOrders.WaitBlinkLeftFwd, 15, 8), new TrafficScenes.Waypoint(28, 50, NpcWaypoint.ArrivalOrders.FinishPark, 15, 8) },
				NpcSimpleController.ContactCollection.Hold);
			Obj("ground", null, new Vector3(30, -0.5f, 40)).AddComponent<BoxCollider>().size = new Vector3(20, 1, 40);
		}

		/// <summary>A demo HUD element: slides in from outside the screen, with a text label for the numbers.</summary>
		static HudElement Field(string name, HudElement.PositionProp.Anchor anchor, float x, float y, bool text)
		{
			var go = Tex(name, x, y, 0, 0).gameObject;
			var h = go.AddComponent<HudElement>();
			h.texture = new HudElement.TextureProp { mode = HudElement.TextureProp.Modes.UseCustomSizes, LdName = "hud_" + name, HdName = "hud_" + name + "_hd",
				CustomLdSizeInPx = new Vector2(120, 48), CustomHdSizeInPx = new Vector2(258, 103) };
			h.position = new HudElement.PositionProp { anchor = anchor, x = x, y = y, outsideFactor = 0.3f, blendMode = HudElement.PositionProp.BlendMode.DefaultOutside };
			h.enableAttachedText = text;
			h.attachedText = new HudElement.AttachedProp { anchor = TextAnchor.MiddleCenter, FontName = "Hud" };
			return h;
		}

		static Vector3 V(string xyz)
		{
			var a = System.Array.ConvertAll(xyz.Split(' '), v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
			return new Vector3(a[0], a[1], a[2]);
		}
	}
}
