// The main menu scene `menu` (main, options, control sizes, credits, car, theme and mission selection,
// with the six car displays in IO.Car's order), the steering suggestion scenes `_changeSteer_wheel` and
// `_changeSteer_arrow`, and the GUI prefabs the menu loads, built in their plainest working form.
using System.Linq;
using UnityEngine;
using static Host.Kit;
using Side = MenuTextButton.ShwubbleProps.Side;
using Anchor = HudElement.PositionProp.Anchor;

namespace Host
{
	/// <summary>
	/// Builds the main menu scene, the two steering suggestion scenes and the menu's GUI prefabs
	/// entirely in code. Register only hands builders to Engine and Kit.Prefabs, and each builder
	/// makes fresh objects whenever it is called.
	/// </summary>
	static class MenuScenes
	{
		/// <summary>
		/// Scenes are registered as delegates and the prefab entries as lambdas, so nothing is
		/// built here. A Prefabs entry runs each time Kit's "Prefabs/Gui" loader asks for its name.
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene("menu", Menu);
			// Both suggestion scenes go through Steer. They differ only in the steering they
			// switch to and the question they show.
			Engine.RegisterScene("_changeSteer_wheel", () => Steer(CheckSteeringMenu.SwitchSteeringCollection.Wheel, "The car park drives best with the steering wheel. Switch to the wheel?"));
			Engine.RegisterScene("_changeSteer_arrow", () => Steer(CheckSteeringMenu.SwitchSteeringCollection.Arrows, "The channel drives best with the arrow buttons. Switch to the arrows?"));
			Prefabs["gui_car_lock"] = () => Lock("gui_car_lock", 0.5f, 0.55f);
			Prefabs["gui_theme_lock"] = () => Lock("gui_theme_lock", 0.7f, 0.5f);
			// Text puts the caption under a new parent named "gui_card_hint". The chain climbs
			// back through transform.parent, so the prefab returned is that parent and not the
			// GUIText's own object.
			Prefabs["gui_card_hint"] = () => Text("cardHint", "or find all 12 secret cards", 0.5f, 0.22f, 20, Obj("gui_card_hint").transform).transform.parent.gameObject;
			// The positional arguments fill anchor, mode, outside and text. The result is centred,
			// does not blend (BlendMode.None, outside 0) and has its attached text enabled.
			Prefabs["gui_total_cards"] = () => Hud("gui_total_cards", 0.6f, 0.3f, 40, 56, Anchor.Center, HudElement.PositionProp.BlendMode.None, 0, true).gameObject;
		}

		/// <summary>
		/// The lock only gets texture names for low and high detail and a position. The x and y
		/// pass through unchanged, for example (0.5, 0.55) for the car lock.
		/// </summary>
		static GameObject Lock(string name, float x, float y)
		{
			var l = Add<GuiLock>(name);
			l.TexNameLD = "lock"; l.TexNameHD = "lock_hd"; l.TexPos = new Vector2(x, y);
			return l.gameObject;
		}

		/// <summary>A text button of the menu: hidden until its menu flies it in from <paramref name="side"/>; one caption per alternative.</summary>
		static MenuTextButton Button(string name, float x, float y, Side side, params string[] captions)
		{
			// Text makes a GUIText with an empty string at viewport (x, y), and the button goes on
			// that same object. What it shows comes from caption.alts, one entry per caption.
			// Button(..., "Off", "On") yields two alternatives, with index 0 "Off".
			var b = Text(name, "", x, y).gameObject.AddComponent<MenuTextButton>();
			b.caption = new MenuTextButton.CaptionProps { alts = captions.Select(c => new MenuTextButton.CaptionProps.Alts { English = c }).ToArray() };
			b.Position = new MenuTextButton.PositionProp { x = x, y = y, zOrder = 2 };
			b.FontName = "Menu";
			// Menu buttons travel their full distance (DistanceInPercent 1) at speed 2. The dialog
			// buttons in MissionScenes use 0.5 and 4.
			b.shwubbleParameter = new MenuTextButton.ShwubbleProps { fromToSide = side, DriveSpeed = 2, DistanceInPercent = 1 };
			return b;
		}

		/// <summary>A texture that slides in and out (outside by <paramref name="outside"/> in the anchor's direction), with an optional text.</summary>
		static HudElement Hud(string name, float x, float y, int w, int h, Anchor anchor = Anchor.Center, HudElement.PositionProp.BlendMode mode = HudElement.PositionProp.BlendMode.DefaultOutside, float outside = 1, bool text = false)
		{
			// Tex gives a blank w × h texture centred on viewport (x, y), with scale zero. That
			// one texture serves as both the LD and the HD art, with empty names.
			var t = Tex(name, x, y, w, h);
			var e = t.gameObject.AddComponent<HudElement>();
			e.texture = new HudElement.TextureProp { LD = (Texture2D)t.texture, HD = (Texture2D)t.texture, LdName = "", HdName = "" };
			e.position = new HudElement.PositionProp { anchor = anchor, x = x, y = y, blendMode = mode, outsideFactor = outside };
			e.enableAttachedText = text;
			// The attached text starts half the width plus 6 pixels right of centre and is
			// anchored left. For a 40-pixel star icon that is 26 pixels.
			e.attachedText = new HudElement.AttachedProp { anchor = TextAnchor.MiddleLeft, xPixelOffset = w / 2 + 6, FontName = "Menu" };
			return e;
		}

		static void Menu()
		{
			var cam = Obj("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 3, -10);
			cam.AddComponent<Camera>();
			// The controller sits on the camera tagged MainCamera. Every menu section below fills
			// fields of this one component.
			var mm = cam.AddComponent<MainMenuController>();
			mm.Version = 1.2f; mm.BlendInOffset = 0.1f; mm.MenuOutTime = 0.5f;
			// The music is a generated 4-second tone that starts on awake and loops.
			mm.Music = Sound(Obj("music"), "menu_music", 4f, playOnAwake: true, loop: true);

			// The four main buttons stack 0.12 apart from 0.7 down to 0.34, alternating their
			// fly-in side left and right.
			var m = mm.mainMenu;
			m.Start = Button("Start", 0.5f, 0.7f, Side.Left, "Start");
			m.Options = Button("Options", 0.5f, 0.58f, Side.Right, "Options");
			m.Credits = Button("Credits", 0.5f, 0.46f, Side.Left, "Credits");
			m.Exit = Button("Exit", 0.5f, 0.34f, Side.Right, "Exit");
			m.Version = Text("Version", "", 0.5f, 0.03f, 16);
			m.Version.enabled = false;
			// More and Facebook are anchored to the bottom corners and slide half outside. The
			// menu is given their GUITexture, which is the one Tex created.
			m.More = Hud("More", 0.98f, 0.03f, 160, 64, Anchor.BottomRight, outside: 0.5f).guiTexture;
			m.Fakkebuk = Hud("Facebook", 0.02f, 0.03f, 64, 64, Anchor.BottomLeft, outside: 0.5f).guiTexture;
			m.AdSet = Tex("AdSettings", 0.95f, 0.93f, 64, 64);
			// The ad is tied to the AdSettings texture and reads its name and images from
			// Options.Current. The same Stats object goes to both the ad and the menu controller.
			var ad = Add<wsSuperAd>("superAd");
			ad.ReferenceField = m.AdSet;
			ad.aa = Options.Current.AdName; ad.aar = Options.Current.AdImages;
			ad.laa = mm.laa = Options.Current.Stats;
			Add<TempAdController>("adBanner");

			var o = mm.optionMenu;
			// Each option row pairs a label at x 0.35 flying from the left with a switch at 0.65
			// flying from the right. The switch's captions are its alternatives in index order, so
			// QualitySwitch runs Low, Medium, High, Best.
			o.MusicMenu = Button("Music", 0.35f, 0.86f, Side.Left, "Music");
			o.MusicMenuSwitch = Button("MusicSwitch", 0.65f, 0.86f, Side.Right, "Off", "On");
			o.Quality = Button("Quality", 0.35f, 0.76f, Side.Left, "Quality");
			o.QualitySwitch = Button("QualitySwitch", 0.65f, 0.76f, Side.Right, "Low", "Medium", "High", "Best");
			o.MirrorHud = Button("MirrorHud", 0.35f, 0.66f, Side.Left, "Mirror HUD");
			o.MirrorHudSwitch = Button("MirrorHudSwitch", 0.65f, 0.66f, Side.Right, "Off", "On");
			o.InputHud = Button("InputHud", 0.35f, 0.56f, Side.Left, "Steering");
			o.InputHudSwitch = Button("InputHudSwitch", 0.65f, 0.56f, Side.Right, "Wheel", "Tilt", "Buttons");
			o.Difficulty = Button("Difficulty", 0.35f, 0.46f, Side.Left, "Difficulty");
			o.DifficultySwitch = Button("DifficultySwitch", 0.65f, 0.46f, Side.Right, "Easy", "Normal", "Hard");
			o.Cam = Button("Camera", 0.35f, 0.36f, Side.Left, "Camera");
			o.CamSwitch = Button("CameraSwitch", 0.65f, 0.36f, Side.Right, "Far", "Near", "Top");
			o.AutoRev = Button("AutoReverse", 0.35f, 0.26f, Side.Left, "Auto reverse");
			o.AutoRevSwitch = Button("AutoReverseSwitch", 0.65f, 0.26f, Side.Right, "Off", "On");
			o.SetControlSize = Button("ControlSizes", 0.5f, 0.16f, Side.Left, "Control sizes");
			o.Back = Button("OptionsBack", 0.5f, 0.06f, Side.Right, "Back");

			var c = mm.controlMenu;
			c.Back = Button("ControlsBack", 0.5f, 0.06f, Side.Right, "Back");
			// its fly-in ends after the options' fly-out, which fades the text material that every menu button shares
			c.Back.shwubbleParameter.DriveSpeed = 1;
			// In each emulated button, the Graphic and its Message share a viewport position, so
			// the value text sits on its graphic.
			var sizes = c.Node = Add<SetupControlSizes>("controlSizes");
			sizes.ButtonScaleButtons = new SetupControlSizes.EmulatedUiButton { Graphic = Tex("PedalSize", 0.75f, 0.85f, 320, 80), Message = Text("PedalSizeValue", "", 0.75f, 0.85f) };
			sizes.ButtonScaleWheel = new SetupControlSizes.EmulatedUiButton { Graphic = Tex("WheelSize", 0.25f, 0.85f, 320, 80), Message = Text("WheelSizeValue", "", 0.25f, 0.85f) };
			sizes.Gas = Tex("Gas", 0.92f, 0.3f, 112, 112);
			sizes.Brake = Tex("Brake", 0.72f, 0.3f, 112, 112);
			sizes.Reverse = Tex("Reverse", 0.52f, 0.3f, 112, 112);
			// Only the texture of the existing Wheel entry is set; the entry itself is not
			// replaced.
			sizes.Wheel.texture = Blank("wheel", 240, 240);

			var cr = mm.creditsMenu;
			cr.header = Button("CreditsHeader", 0.5f, 0.88f, Side.Left, "A game by");
			cr.names = Button("CreditsNames", 0.5f, 0.8f, Side.Right, "Example Games");
			cr.stHeader = Button("CreditsSoundHeader", 0.5f, 0.68f, Side.Left, "Music and sounds");
			cr.stNames = Button("CreditsSoundNames", 0.5f, 0.6f, Side.Right, "Example Games");
			cr.disclaimer = Button("CreditsDisclaimer", 0.5f, 0.48f, Side.Left, "All names and places are made up.");
			cr.back = Button("CreditsBack", 0.5f, 0.06f, Side.Right, "Back");
			cr.logoA = Tex("LogoA", 0.3f, 0.28f, 160, 96);
			cr.logoB = Tex("LogoB", 0.5f, 0.28f, 160, 96);
			cr.logoC = Tex("LogoC", 0.7f, 0.28f, 160, 96);

			// The car name flies from the top and the start and lock rows from the bottom. Start
			// has the alternatives "Start" and "Locked".
			var s = mm.carSelectionMenu;
			s.carName = Button("CarName", 0.5f, 0.88f, Side.Top, "Common");
			s.previous = Button("PreviousCar", 0.12f, 0.5f, Side.Left, "Previous");
			s.next = Button("NextCar", 0.88f, 0.5f, Side.Right, "Next");
			s.start = Button("CarStart", 0.5f, 0.12f, Side.Bottom, "Start", "Locked");
			s.locked = Button("CarLocked", 0.5f, 0.22f, Side.Bottom, " stars unlock this car", " total stars unlock this car");
			s.back = Button("CarsBack", 0.1f, 0.06f, Side.Left, "Back");
			// The lock captions are read in English, Russian, French or else German, with no fall-back.
			s.locked.caption.alts[0].German = " Sterne schalten dieses Auto frei"; s.locked.caption.alts[0].Russian = " звёзд открывают эту машину";
			s.locked.caption.alts[1].German = " Sterne insgesamt schalten dieses Auto frei"; s.locked.caption.alts[1].Russian = " звёзд всего открывают эту машину";
			s.locked.caption.alts[0].French = " étoiles débloquent cette voiture"; s.locked.caption.alts[1].French = " étoiles au total débloquent cette voiture";
			// The two star icons sit at height 0.3, with their counts in the attached text.
			s.rankBase = Hud("CarStars", 0.5f, 0.3f, 40, 40, text: true);
			s.rankRequired = Hud("TotalStars", 0.4f, 0.3f, 40, 40, text: true);

			var t = mm.themeMenu;
			t.title = Button("ThemeTitle", 0.5f, 0.88f, Side.Top, "Choose a theme");
			t.lockText = Button("ThemeLocked", 0.7f, 0.18f, Side.Right, "Carpark stars unlock the Channel", "Carpark stars unlock the Channel");
			t.back = Button("ThemesBack", 0.1f, 0.06f, Side.Left, "Back");
			// The underlay uses BlendMode.None, so it stays put while the two theme pictures slide
			// in and out by default.
			t.underlay = Hud("ThemeUnderlay", 0.5f, 0.5f, 900, 420, mode: HudElement.PositionProp.BlendMode.None);
			t.carpark = Hud("Carpark", 0.3f, 0.5f, 300, 200);
			t.channel = Hud("Channel", 0.7f, 0.5f, 300, 200);
			t.rankCarpark = Hud("CarparkStars", 0.3f, 0.26f, 40, 40, text: true);
			t.rankChannel = Hud("ChannelStars", 0.7f, 0.26f, 40, 40, text: true);

			var mi = mm.MissionMenu;
			mi.overlay = Blank("overlay", 1280, 720);
			mi.name = Button("MissionsTitle", 0.5f, 0.9f, Side.Top, "Missions", "Missions");
			mi.back = Button("MissionsBack", 0.1f, 0.06f, Side.Left, "Back");
			mi.previous = Button("PreviousPage", 0.08f, 0.45f, Side.Left, "Previous");
			mi.next = Button("NextPage", 0.92f, 0.45f, Side.Right, "Next");
			// The six slots fill two rows. Column x is 0.3 + 0.2 × (i % 3), and row y is 0.6 for i
			// < 3, else 0.3. For example, i = 4 gives "E" at (0.5, 0.3).
			var slots = new ComplexButton[6];
			for (int i = 0; i < 6; i++) slots[i] = Mission("ABCDEF"[i].ToString(), 0.3f + 0.2f * (i % 3), i < 3 ? 0.6f : 0.3f);
			// The slots go to the A–F fields in creation order.
			mi.mButtonA = slots[0]; mi.mButtonB = slots[1]; mi.mButtonC = slots[2];
			mi.mButtonD = slots[3]; mi.mButtonE = slots[4]; mi.mButtonF = slots[5];

			// The showroom: entry 0 is the main menu's camera pose, entries 1 to 6 the cars of IO.Car.
			var floor = Obj("floor", null, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>();
			// The floor is 30 × 1 × 30, centred at y -0.5, so its top lies at y 0.
			floor.size = new Vector3(30, 1, 30);
			mm.camTarget = Obj("camTarget").transform;
			// The four shared menu materials are blank placeholders from Mat.
			mm.BodyMat = Mat("body");
			mm.WheelMat = Mat("wheels");
			mm.AlphaMat = Mat("glass");
			mm.DefaultMat = Mat("default");
			// All cars share one spawn point and one camera and target pose. Only their store
			// points differ.
			var spawn = Obj("spawnPoint", null, new Vector3(0, 0.5f, 0)).transform;
			var carCam = Obj("carCamPos", null, new Vector3(4, 2, -6)).transform;
			var carTar = Obj("carTarPos", null, new Vector3(0, 0.8f, 0)).transform;
			// The array has one more entry than IO.Car. The loop fills 1 to IO.Car.Length from
			// IO.Car[i - 1], so with six cars entry 6 takes IO.Car[5].
			mm.entry = new MainMenuController.EntryProps[IO.Car.Length + 1];
			mm.entry[0] = new MainMenuController.EntryProps { name = "menu", CamPos = Obj("menuCamPos", null, new Vector3(0, 3, -10)).transform, TarPos = Obj("menuTarPos", null, new Vector3(0, 1, 0)).transform };
			for (int i = 1; i <= IO.Car.Length; i++) mm.entry[i] = Car(IO.Car[i - 1].Name, i, spawn, carCam, carTar);
		}

		/// <summary>
		/// Each showroom car waits at its store point, x = 20 × i and z = 50: entry 1 at x 20,
		/// entry 6 at x 120. Its rigidbody is kinematic.
		/// </summary>
		static MainMenuController.EntryProps Car(string name, int i, Transform spawn, Transform cam, Transform tar)
		{
			var store = Obj("store_" + name, null, new Vector3(20 * i, 0, 50)).transform;
			var car = Obj(name, null, store.position);
			var body = car.AddComponent<Rigidbody>();
			body.isKinematic = true;
			var box = car.AddComponent<BoxCollider>();
			// The box's centre is raised by half its 1.5 height, so its bottom meets the car's
			// origin.
			box.size = new Vector3(2, 1.5f, 4.5f); box.center = new Vector3(0, 0.75f, 0);
			// Part adds a MeshRenderer child at the car's origin. These renderers are the targets
			// named by setBodyTex, setWheelTex and setAlphaTex.
			Renderer Part(string part) { return Add<MeshRenderer>(part, car.transform, Vector3.zero); }
			return new MainMenuController.EntryProps
			{
				name = name, visual = car, rigidbody = body, shadow = Obj("shadow", car.transform, Vector3.zero).transform,
				spawnPoint = spawn, storePoint = store, CamPos = cam, TarPos = tar,
				bodyTex = Blank(name + "_body"), wheelTex = Blank(name + "_wheel"), alphaTex = Blank(name + "_glass"),
				setBodyTex = Part("body"),
				setWheelTex = new[] { Part("wheel_fl"), Part("wheel_fr"), Part("wheel_rl"), Part("wheel_rr") },
				setAlphaTex = new[] { Part("glass") },
			};
		}

		/// <summary>A mission button: its number (the part tapped), glow, three medals, difficulty and perfect badges.</summary>
		static ComplexButton Mission(string slot, float x, float y)
		{
			// The root sits at viewport (x, y) with no rotation or scale. Its GUI children's local
			// offsets therefore add directly: slot A's bronze medal lands at (0.265, 0.69).
			var root = Obj("MissionButton" + slot, null, new Vector3(x, y, 0));
			var b = root.AddComponent<ComplexButton>();
			// The tapped number shows the slot letter at size 40, white when enabled and grey when
			// disabled.
			var num = Text("Mission" + slot, slot, 0, 0, 40, root.transform);
			b.count = new ComplexButton.Count
			{
				element = num, caption = slot, FontName = "Menu", colorEnabled = Color.white, colorDisabled = Color.gray,
				glow = Tex("Glow" + slot, 0, 0, 160, 160, root.transform), glowSizeInPx = new Vector2(160, 160), glowRecolor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
			};
			// Each medal carries two empty clips named from its kind in lower case, for example
			// "ld_rank_bronze" and "hd_rank_bronze".
			GUITexture Medal(string kind, float dx, float dy)
			{
				var m = Tex(kind + slot, dx, dy, 32, 32, root.transform);
				var a = m.gameObject.AddComponent<Animation>();
				a.AddClip(new AnimationClip(), "ld_rank_" + kind.ToLower());
				a.AddClip(new AnimationClip(), "hd_rank_" + kind.ToLower());
				return m;
			}
			// Elements run three medals (bronze, silver, gold), then the difficulty badge, then
			// the perfect badge.
			b.rank = new ComplexButton.Ranking
			{
				elements = new[] { Medal("Bronze", -0.035f, 0.09f), Medal("Silver", 0, 0.1f), Medal("Gold", 0.035f, 0.09f), Tex("Difficulty" + slot, 0, 0, 48, 20, root.transform), Tex("Perfect" + slot, 0, 0, 32, 32, root.transform) },
				baseGraphics = new ComplexButton.Ranking.BaseGraphic { graphicLD = Blank("medal", 32, 32), disabledLD = Blank("medal_off", 32, 32), graphicHD = Blank("medal", 64, 64), disabledHD = Blank("medal_off", 64, 64) },
				goldGraphics = new ComplexButton.Ranking.GoldGraphic { graphicLD = Blank("gold", 32, 32), disabledLD = Blank("gold_off", 32, 32), graphicHD = Blank("gold", 64, 64), disabledHD = Blank("gold_off", 64, 64) },
				difficultyGraphic = new ComplexButton.Ranking.DifficultyGraphic { easyLD = Blank("easy", 48, 20), normalLD = Blank("normal", 48, 20), hardLD = Blank("hard", 48, 20), easyHD = Blank("easy", 96, 40), normalHD = Blank("normal", 96, 40), hardHD = Blank("hard", 96, 40) },
				superGraphics = new ComplexButton.Ranking.SuperGraphic { easyLD = Blank("perfect_easy", 32, 32), normalLD = Blank("perfect_normal", 32, 32), hardLD = Blank("perfect_hard", 32, 32), easyHD = Blank("perfect_easy", 64, 64), normalHD = Blank("perfect_normal", 64, 64), hardHD = Blank("perfect_hard", 64, 64) },
			};
			return b;
		}

		/// <summary>The steering suggestion: Yes (right half) switches the steering, Skip (left half) keeps it; both go on to `loader`.</summary>
		static void Steer(CheckSteeringMenu.SwitchSteeringCollection to, string question)
		{
			// Yes and Skip sit mirrored about the centre at 0.5 ± 0.255. WorldScenes.Steer runs
			// last, after every object of the scene exists.
			Obj("Main Camera").AddComponent<Camera>();
			Add<CheckSteeringMenu>("steering").SwitchTo = to;
			Text("Question", question, 0.5f, 0.7f, 24);
			Tex("Yes", 0.755f, 0.375f, 300, 120);
			Tex("Skip", 0.245f, 0.375f, 300, 120);
			WorldScenes.Steer();
		}
	}
}
