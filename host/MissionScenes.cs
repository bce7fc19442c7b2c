// The mission scenes, built in their plainest working form: Carpark_<Car> (one mission group a mission) and
// Channel_A|B|C (two groups a car), each a flat deck with the level logic, the groups' zones, an obstacle, a
// secret card, a hint point, the outside HUD, the pause, failed and victory dialogs, and the GUI prefabs they load.
using System.Linq;
using UnityEngine;
using static Host.Kit;

namespace Host
{
	/// <summary>
	/// Registers the layers, mission scenes and message prefabs, and builds each mission deck when
	/// its scene is requested.
	/// </summary>
	static class MissionScenes
	{
		/// <summary>Where a car stops from rest after 3 s on the throttle and 1 s on the brake: the first parking zones lie there.</summary>
		public const float ParkZ = 12.4f;

		/// <summary>
		/// The layer numbers set here are also used directly. Mission puts the ground on 10, the
		/// cone's label checks for 12, and CarPrefabs looks up "chassie" by name.
		/// </summary>
		public static void Register()
		{
			LayerMask.Define(8, "Wheel"); LayerMask.Define(9, "chassie"); LayerMask.Define(10, "ground"); LayerMask.Define(12, "knocked");
			// Each car gets its own Carpark scene, with as many groups as its first theme has
			// missions. The foreach variable is fresh for each lambda.
			foreach (var car in IO.Car) Engine.RegisterScene("Carpark_" + car.Name, () => Mission(0, car.Theme[0].Mission.Length));
			// Every Channel scene gets two groups per car, which is 12 groups for six cars.
			foreach (var c in new[] { "A", "B", "C" }) Engine.RegisterScene("Channel_" + c, () => Mission(1, IO.Car.Length * 2));
			CarPrefabs.Register();
			// Each builder makes a new popup when it is requested.
			foreach (var p in new[] { ("gui_timer_start", "Sector time started"), ("gui_timer_passed", "Sector time passed"), ("gui_timer_failed", "Sector time failed"),
				("gui_card_description", "Secret card: collect all twelve to unlock a car"), ("gui_card_collected", "Secret card found"),
				("gui_card_all_collected", "All secret cards found"), ("gui_card_success", "Secret card saved"), ("gui_card_failed", "Secret card lost") })
				Prefabs[p.Item1] = () => Popup(p.Item1, p.Item2);
			// The popup's name is the path without the 11-character "UI/Unlocks/" prefix. The
			// requested type is ignored.
			Engine.RegisterAssets("UI/Unlocks", (path, type) => Popup(path.Substring(11), path.Substring(24) + " unlocked"));
		}

		/// <summary>A short message, placed by its inset and its caption's offset as it is made at the origin: a texture with its caption that goes after 3 s (the card description stays until its controller removes it).</summary>
		static GameObject Popup(string name, string caption)
		{
			// The inset moves the texture in pixels rather than viewport units. On a 1280 × 720
			// screen it spans x 400 to 880 from y 494.4, and the caption sits at (640, 518.4). The
			// screen size is read only once, at creation.
			var t = Tex(name, 0, 0, 480, 48);
			t.pixelInset = new Rect(Screen.width / 2 - 240, Screen.height * 0.72f - 24, 480, 48);
			Text(name + "_caption", caption, 0, 0, 22, t.transform).pixelOffset = new Vector2(Screen.width / 2, Screen.height * 0.72f);
			// Every popup except the card description removes itself after 3 seconds.
			if (name != "gui_card_description") t.gameObject.AddComponent<DestroyByTime>().TimeBeforeDestroy = 3;
			return t.gameObject;
		}

		static void Mission(int theme, int groups)
		{
			// WorldScenes.shown is cleared at the start of every mission build.
			WorldScenes.shown.Clear();
			var logic = Obj("_logic");
			var lc = logic.AddComponent<LevelController>();
			lc.lsa = Options.Current.Stats;
			// Mission names count from 1, and Group picks the kind from the index. For example, i
			// = 4 gives "Mission 5" of kind 1.
			lc.Missions = Enumerable.Range(0, groups).Select(i => new LevelController.Mission { Name = "Mission " + (i + 1), Group = Group(i) }).ToArray();
			Obj("startPos");
			// The arrow marker hovers 1.25 above the first parking zone's z.
			var marker = Obj("arrowMarker", null, new Vector3(0, 1.25f, ParkZ));
			Paint(marker);
			WorldScenes.Piece(marker, "marker");
			Obj("_staticCamPos", null, new Vector3(12, 7, -12));
			Obj("_staticTarPos", null, new Vector3(0, 0, 6));
			// The ground is a 40 × 1 × 120 box centred at y -0.5 and z 20. Its top is at y 0, and
			// it spans z -40 to 80, covering the cone at -6 and the zones at ParkZ and 22.
			var ground = Obj("ground", null, new Vector3(0, -0.5f, 20));
			ground.layer = 10;
			ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 120);
			Paint(ground);
			var music = Obj("music");
			music.tag = "Music";
			Sound(music, "level_music", 4, playOnAwake: true, loop: true);

			// an obstacle behind the start, a secret card beside the way ahead, a hint before the first zone
			var cone = Obj("cone", Obj("obstacle", null, new Vector3(0, 0, -6)).transform, Vector3.zero);
			Paint(cone);
			// The collider child is 0.8 high and centred at 0.4, so its bottom rests at the cone's
			// origin.
			cone.AddComponent<Rigidbody>().mass = 20;
			var col = Obj("collider", cone.transform, new Vector3(0, 0.4f, 0));
			col.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.6f);
			var oc = cone.AddComponent<ObstacleController>();
			oc.liftForce = 60; oc.TerminateTimeInSec = 3;
			oc.MatLow = oc.MatMedium = oc.MatHigh = Mat("cone");
			// The label adds " knocked" only while the cone is on layer 12, the "knocked" layer
			// defined in Register.
			WorldScenes.Piece(cone, "obstacle", n => cone.layer == 12 ? " knocked" : "");
			var card = Obj("secretCard", null, new Vector3(1.2f, 0.5f, 6));
			card.AddComponent<SecretCardController>().cardID = 1;
			var face = Obj("card", card.transform, Vector3.zero);
			Paint(face); Paint(Obj("card_glow", card.transform, Vector3.zero));
			WorldScenes.Piece(face, "secret");
			// The hint sits 4 before the first zone (z 8.4) and 2 to the left. Its show and clear
			// ids both refer to zone id 1.
			var hint = Obj("hintPoint", null, new Vector3(-2, 0.05f, ParkZ - 4));
			Paint(hint);
			hint.AddComponent<HintPointController>().showOnID = 1;
			hint.GetComponent<HintPointController>().destoryOnIdCleared = 1;
			WorldScenes.Piece(hint, "hint");

			// the outside HUD, the start counter and the guide
			lc.outHUD = new LevelController.OutHUD
			{
				Lifes = Hud("Lifes", HudElement.PositionProp.Anchor.TopLeft, 0.02f, 0.97f, true),
				Zones = Hud("Zones", HudElement.PositionProp.Anchor.TopLeft, 0.02f, 0.86f, true),
				Speedometer = Hud("Speedometer", HudElement.PositionProp.Anchor.BottomCenter, 0.5f, 0.02f, true),
				SectorTime = Hud("SectorTime", HudElement.PositionProp.Anchor.TopCenter, 0.5f, 0.97f, false),
				Reason = Hud("Reason", HudElement.PositionProp.Anchor.Center, 0.5f, 0.42f, false),
			};
			// Index 0 is a full-screen fade, and the counters follow in the order 3, 2, 1.
			lc.StartCounter = new[] { Tex("fade", 0.5f, 0.5f, 1280, 720), Tex("count_3", 0.5f, 0.5f, 245, 165), Tex("count_2", 0.5f, 0.5f, 245, 165), Tex("count_1", 0.5f, 0.5f, 245, 165) };
			lc.StartCounter[0].transform.position = new Vector3(0, 0, 5);
			var ng = logic.AddComponent<NaviGuide>();
			// All five guide messages share the point (0.5, 0.62). The circle and arrow art are
			// given only by name.
			ng.GuideElement = new NaviGuide.GuideElementCollection
			{
				Cleared = Tex("Cleared", 0.5f, 0.62f, 200, 48), Match = Tex("Match", 0.5f, 0.62f, 200, 48), Next = Tex("NextZone", 0.5f, 0.62f, 200, 48),
				uTurn = Tex("uTurn", 0.5f, 0.62f, 200, 48), Wait = Tex("Wait", 0.5f, 0.62f, 200, 48),
				CircleTexNameLD = "navi_circle_ld", CircleTexNameHD = "navi_circle_hd", ArrowTexNameLD = "navi_arrow_ld", ArrowTexNameHD = "navi_arrow_hd",
			};
			ng.feedback = Sound(Obj("navi_feedback"), "navi_feedback", 0.3f);
			ng.audWait = Sound(Obj("navi_wait"), "navi_wait", 0.3f);

			// the dialogs
			lc.PauseDialog = new LevelController.PauseDialogProps
			{
				Head = Button("PauseHead", "Pause", 0.5f, 0.8f), Continue = Button("Continue", "Continue", 0.5f, 0.6f),
				Restart = Button("Restart", "Restart", 0.5f, 0.5f), Exit = Button("Exit", "Exit", 0.5f, 0.4f), Overlay = Tex("pause_overlay", 0, 0, 0, 0),
			};
			// Restart flies from the left (default) and Exit from the right. Both sit on one row
			// at 0.35 and 0.65.
			lc.FinishFailed = new LevelController.FinishFailedProps
			{
				Head = Button("FailedHead", "Mission failed", 0.5f, 0.8f, MenuTextButton.ShwubbleProps.Side.Top), Restart = Button("Restart", "Restart", 0.35f, 0.25f),
				Exit = Button("Exit", "Exit", 0.65f, 0.25f, MenuTextButton.ShwubbleProps.Side.Right), Overlay = Tex("failed_overlay", 0, 0, 0, 0),
				Audio = Sound(Obj("failed_music"), "failed_music", 2),
			};
			// The three buttons spread over 0.3, 0.5 and 0.7, flying from the left, bottom and
			// right. The star display comes from Rank.
			lc.FinishVictory = new LevelController.FinishVictoryProps
			{
				Head = Button("VictoryHead", "Mission complete", 0.5f, 0.8f, MenuTextButton.ShwubbleProps.Side.Top), Restart = Button("Restart", "Restart", 0.3f, 0.25f),
				Next = Button("Next", "Next", 0.5f, 0.25f, MenuTextButton.ShwubbleProps.Side.Bottom), Exit = Button("Exit", "Exit", 0.7f, 0.25f, MenuTextButton.ShwubbleProps.Side.Right),
				Overlay = Tex("victory_overlay", 0, 0, 0, 0), Audio = Sound(Obj("victory_music"), "victory_music", 2), rankControl = Rank(),
			};
			lc.simLoad = Button("simLoad", "Loading", 0.5f, 0.5f);
			// Each entry is looked up by its usingName and holds one string per language in the
			// order English, German, French, Russian.
			lc.multiLangStrings = new[]
			{
				Lang("time", "Time is up", "Die Zeit ist um", "Le temps est écoulé", "Время вышло"),
				Lang("zoneCleared", "Zone cleared", "Zone geschafft", "Zone réussie", "Зона пройдена"),
				Lang("sectorFailed", "Sector time missed", "Sektorzeit verpasst", "Temps de secteur manqué", "Время сектора упущено"),
				Lang("noLives", "No lives left", "Keine Leben mehr", "Plus de vies", "Жизней не осталось"),
				Lang("livesLost", "Lives lost", "Leben verloren", "Vies perdues", "Потеряны жизни"),
				Lang("goldTime", "Gold time missed", "Goldzeit verpasst", "Temps d'or manqué", "Золотое время упущено"),
				Lang("stuck", "The car got stuck", "Das Auto steckt fest", "La voiture est coincée", "Машина застряла"),
			};
			// These run last, when the deck, zones and HUD already exist.
			WorldScenes.Mission(theme);
			TrafficScenes.Add();
		}

		/// <summary>A mission group, inactive until LevelController keeps it: kind 0 parks ahead; kind 1 passes a
		/// drive-through zone (sector timer start) and parks beyond it (sector timer end); kind 2 parks ahead facing back.</summary>
		static GameObject Group(int index)
		{
			// The kind is index % 3, so kinds repeat every three groups. For example, index 5 is
			// kind 2, a zone turned 180°. Zone ids restart at 1 in each group.
			var g = Obj("Mission_" + (index + 1));
			switch (index % 3)
			{
				case 0: Parking(g.transform, 1, ParkZ, 0, ZoneID.SectionTimeType.None); break;
				case 1:
					var thru = Zone(g.transform, 1, 8, 0, ZoneID.ConnectingType.DriveThru, ZoneID.SectionTimeType.Start);
					// Drive-through zone 1 at z 8 gives 30, 20 or 12 seconds by difficulty to
					// reach parking zone 2 at z 22.
					thru.GivenSectiontimeEasy = 30; thru.GivenSectiontimeNormal = 20; thru.GivenSectiontimeHard = 12;
					Parking(g.transform, 2, 22, 0, ZoneID.SectionTimeType.End);
					break;
				default: Parking(g.transform, 1, ParkZ, 180, ZoneID.SectionTimeType.None); break;
			}
			// The group is deactivated only after all its zones are built under it.
			g.SetActive(false);
			return g;
		}

		static ZoneID Zone(Transform group, int id, float z, float yaw, ZoneID.ConnectingType type, ZoneID.SectionTimeType sector)
		{
			// The position is local to the group, while the yaw sets the world rotation.
			var go = Obj("zone_" + id, group, new Vector3(0, 0, z));
			go.transform.rotation = Quaternion.Euler(0, yaw, 0);
			Paint(go);
			var zone = go.AddComponent<ZoneID>();
			zone.id = id; zone.connectingType = type; zone.sectionTimeType = sector;
			// Only drive-through zones get a DriveThruZone. Their label reads its state each time
			// and adds the tint when asked.
			if (type == ZoneID.ConnectingType.DriveThru) { var d = go.AddComponent<DriveThruZone>(); WorldScenes.Piece(go, "zone", n => " drive-through " + d.state + (n ? WorldScenes.Tint(go) : "")); }
			return zone;
		}

		/// <summary>A parking zone: its "front" and "rear" marks sit where a parked car's points are.</summary>
		static void Parking(Transform group, int id, float z, float yaw, ZoneID.SectionTimeType sector)
		{
			var t = Zone(group, id, z, yaw, ZoneID.ConnectingType.Parking, sector).transform;
			var p = t.gameObject.AddComponent<ParkingZoneController>();
			WorldScenes.Piece(t.gameObject, "zone", n => " parking " + p.state + (n ? WorldScenes.Tint(t.gameObject) : ""));
			// The marks sit at the car's wheel height and ±PointZ, which is where CarPrefabs puts
			// a car's front and rear points. A car centred in the zone therefore has its points on
			// the marks. Their identity local rotation makes them turn with the zone's yaw.
			Obj("front", t, new Vector3(0, CarPrefabs.WheelHeight, CarPrefabs.PointZ)).transform.localRotation = Quaternion.identity;
			Obj("rear", t, new Vector3(0, CarPrefabs.WheelHeight, -CarPrefabs.PointZ)).transform.localRotation = Quaternion.identity;
		}

		public static Renderer Paint(GameObject go)
		{
			var r = go.AddComponent<MeshRenderer>();
			// Each painted object gets its own new material named after the object.
			r.sharedMaterial = Mat(go.name);
			return r;
		}

		static HudElement Hud(string name, HudElement.PositionProp.Anchor anchor, float x, float y, bool shown)
		{
			var go = Obj(name);
			go.transform.localScale = Vector3.zero;
			go.AddComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			var h = go.AddComponent<HudElement>();
			h.texture.LD = h.texture.HD = Blank(name, 96, 48);
			// A shown element stays in place (BlendMode.None, outside 0.3). A hidden one waits
			// fully outside and slides in with DefaultOutside.
			h.position = new HudElement.PositionProp { anchor = anchor, x = x, y = y, zOrder = 2, outsideFactor = shown ? 0.3f : 1, blendMode = shown ? HudElement.PositionProp.BlendMode.None : HudElement.PositionProp.BlendMode.DefaultOutside };
			h.enableAttachedText = true;
			h.attachedText = new HudElement.AttachedProp { anchor = TextAnchor.MiddleCenter, FontName = "Default" };
			// The attached sound is a 0.3-second tone on the element's own object.
			h.attachedSound = Sound(go, name + "_sound", 0.3f);
			return h;
		}

		public static MenuTextButton Button(string name, string caption, float x, float y, MenuTextButton.ShwubbleProps.Side side = MenuTextButton.ShwubbleProps.Side.Left)
		{
			var go = Obj(name);
			go.AddComponent<GUIText>().anchor = TextAnchor.MiddleCenter;
			var b = go.AddComponent<MenuTextButton>();
			// Only English gets a caption; the other three languages are empty strings.
			b.caption = new MenuTextButton.CaptionProps { alts = new[] { new MenuTextButton.CaptionProps.Alts { English = caption, German = "", French = "", Russian = "" } } };
			b.Position = new MenuTextButton.PositionProp { x = x, y = y, zOrder = 6 };
			b.FontName = "Default";
			// Dialog buttons draw above the HUD (zOrder 6 against 2). They travel half the
			// distance of the menu buttons at twice the speed.
			b.shwubbleParameter = new MenuTextButton.ShwubbleProps { fromToSide = side, DriveSpeed = 4, DistanceInPercent = 0.5f };
			return b;
		}

		static LevelController.multiLangString Lang(string use, string en, string de, string fr, string ru)
		{
			return new LevelController.multiLangString { usingName = use, English = en, German = de, French = fr, Russian = ru };
		}

		static RankControl Rank()
		{
			var rc = Obj("rank").AddComponent<RankControl>();
			// Anim adds every named clip under its own name. The three stars share the same four
			// clip names.
			GUITexture Anim(GUITexture t, params string[] clips) { var a = t.gameObject.AddComponent<Animation>(); foreach (var c in clips) a.AddClip(new AnimationClip(c, 0.6f), c); return t; }
			string[] star = { "rank_star_in_ld", "rank_star_idle_ld", "rank_star_in_hd", "rank_star_idle_hd" };
			rc.StarA = Anim(Tex("StarA", 0.4f, 0.56f, 64, 64), star);
			rc.StarB = Anim(Tex("StarB", 0.5f, 0.56f, 64, 64), star);
			rc.StarC = Anim(Tex("StarC", 0.6f, 0.56f, 64, 64), star);
			rc.Perfect = Anim(Tex("Perfect", 0.5f, 0.66f, 200, 48), "perfect_in");
			rc.PerfectEffect = Tex("PerfectEffect", 0.5f, 0.56f, 0, 0);
			rc.UnlockCar = Anim(Tex("UnlockCar", 0.5f, 0, 300, 48), "unlock_in");
			// Every piece has a low-detail and a high-detail texture. The perfect and unlock
			// pieces use the same 200 × 48 and 300 × 48 sizes as their placed textures.
			rc.StarLD = Blank("star_ld", 64, 64); rc.StarHD = Blank("star_hd", 138, 138);
			rc.PerfectLD = Blank("perfect_ld", 200, 48); rc.PerfectHD = Blank("perfect_hd", 430, 103);
			rc.PerfectFx = Blank("perfect_fx");
			rc.UnlockCarLD = Blank("unlock_car_ld", 300, 48); rc.UnlockCarHD = Blank("unlock_car_hd", 645, 103);
			rc.AudioStar = Sound(Obj("star_sound"), "star_sound", 0.3f);
			rc.AudioPerfect = Sound(Obj("perfect_sound"), "perfect_sound", 1);
			return rc;
		}
	}
}
