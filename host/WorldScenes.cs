// The world, quality and UI pieces of the scenes, in their plainest working form, called from the scene builders.
// Both mission themes: level objects that follow the quality setting, the start banner and the time display built
// for the screen size, the collider view and the screen overlay. The car park: its four levels, shown by the car's
// height, with their lightmaps and a ramp down beyond the deck. The channel: its lamps, the river, and the sun with
// a bridge and a tunnel ahead. The steering suggestion: its question and buttons built for the screen size.
// Seen() tells the host's listing what the world pieces show.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using static Host.Kit;
using Q = ApplyQualityController.DeleteAtQuality;
using Min = DeleteAtQuality.QualityLevelCollection;
using Opt = ChannelBlinkLight.LightOptions;
using Jump = ChannelBlinkLight.JumpInOptions;

namespace Host
{
	static class WorldScenes
	{
		/// <summary>The car park ramp: steps of this drop, 2 m long, beyond the deck's end at z 80.</summary>
		const float StepDrop = 0.12f;

		/// <summary>What each world piece shows, by its object; with numbers (flow, intensity, alpha) for the full listing.
		/// A mission scene starts it anew.</summary>
		internal static readonly Dictionary<GameObject, Func<GameObject, bool, string>> shown = new Dictionary<GameObject, Func<GameObject, bool, string>>();

		public static void Register()
		{
			foreach (var folder in new[] { "CPLM", "CPLM/LRAM" }) Engine.RegisterAssets(folder, (path, type) => Blank(path));
			// the HUD's art in its three sizes: _LD, _MD (×1.6) and _HD (×2.15)
			Engine.RegisterAssets("UI/Hud", (path, type) => { float f = path.EndsWith("_HD") ? 2.15f : path.EndsWith("_MD") ? 1.6f : 1; return Blank(path.Substring(7), (int)(320 * f), (int)(60 * f)); });
		}

		/// <summary>What the world pieces on <paramref name="g"/> show: meshes with their material, lightmap and flow, lamps, glows,
		/// the sun, fading elements; the numbers that change from frame to frame only with <paramref name="numbers"/>.</summary>
		public static IEnumerable<string> Seen(GameObject g, bool numbers)
		{
			if (shown.TryGetValue(g, out var what) && what(g, numbers) is string s) yield return s;
		}

		public static void Mission(int theme)
		{
			Quality("wall", -12, 10, Q.Fast, "pipes", true);
			Quality("building", 14, 30, Q.Normal, "windows");
			Quality("kerb", -12, 40, Q.High, "grass");
			Optional("trees", -14, 20, Min.Default);
			Optional("bushes", 14, 20, Min.High);
			Optional("puddles", -10, 50, Min.Best);

			var banner = Tex("startBanner", 0.5f, 0.75f, 0, 0).gameObject;
			var art = banner.AddComponent<UiTextureBuilder>();
			art.Capable = UiTextureBuilder.Capabilities.LowMedHigh; art.AnchorAt = UiTextureBuilder.Anchors.CenterTop; art.SubPath = "Hud"; art.TexName = "start_banner";
			var slide = banner.AddComponent<UiShwubble>();
			slide.AlongAxis = UiShwubble.ShwubbleAxis.Vertical; slide.StartPosition = 1.2f; slide.TravelDuration = 0.8f;
			// its clip plays by itself; when it is over, the banner goes
			banner.AddComponent<Animation>().AddClip(new AnimationClip("start_banner", 3), "start_banner");
			banner.AddComponent<DestroyAfterAnim>();
			var time = Text("showTime", "", 0.99f, 0.66f, 0, null, TextAnchor.MiddleRight).gameObject;
			time.AddComponent<ShowTime>();
			TextSize(time, 12);
			// the collider view draws its boxes only in the editor, the screen overlay has no members: neither shows here
			var view = Add<ShowAllCollider>("colliderView");
			view.showBoxCollider = true; view.BoxColliderColor = Color.green;
			Add<ScreenOverlayControl>("screenOverlay");

			if (theme == 0) Carpark(); else Channel();
		}

		/// <summary>The four levels: the deck, the ramp's upper and lower halves (steps down beyond the deck) and the lower deck.</summary>
		static void Carpark()
		{
			var lod = Add<CarparkWorldLod>("worldLod");
			lod.Upper = Level("Upper", 0, new Vector3(0, 0, 20));
			lod.TunnelUpper = Level("TunnelUpper", 1, new Vector3(0, -1.3f, 100), 1, 20);
			lod.TunnelLower = Level("TunnelLower", 2, new Vector3(0, -3.7f, 141), 21, 41);
			lod.Lower = Level("Lower", 3, new Vector3(0, -5, 212));
			var floor = Obj("floor", lod.Lower.transform, new Vector3(0, -StepDrop * 42 - 0.5f, 212));
			floor.layer = 10;
			floor.AddComponent<BoxCollider>().size = new Vector3(12, 1, 100);
		}

		static GameObject Level(string name, int lightmap, Vector3 at, int fromStep = 1, int toStep = 0)
		{
			var level = Obj(name);
			var seg = level.AddComponent<SegmentController>();
			seg.LightMapIndex = lightmap;
			seg.LightMapUser = new[] { Mesh(toStep > 0 ? "ramp" : "deck", level.transform, at) };
			for (int i = fromStep; i <= toStep; i++)
			{
				var step = Obj("step_" + i, level.transform, new Vector3(0, -StepDrop * i - 0.5f, 79 + 2 * i));
				step.layer = 10;
				step.AddComponent<BoxCollider>().size = new Vector3(12, 1, 2);
			}
			return level;
		}

		/// <summary>Lamps along the right side, the river on the left, the sun, a bridge at z 30 and a tunnel from z 50 to 75.</summary>
		static void Channel()
		{
			Add<ChannelLML>("lightmaps");
			Lamp("lamp_off", 15, Opt.Off, Jump.Instant, 1);
			Lamp("lamp_steady", 20, Opt.Permanent, Jump.Instant, 1);
			Lamp("lamp_blink", 40, Opt.Blink, Jump.Instant, 1.5f);
			Lamp("lamp_random", 45, Opt.Blink, Jump.Randomized, 1);
			Lamp("lamp_late", 60, Opt.Blink, Jump.Explicit, 1);
			Mesh("river", null, new Vector3(-30, -1, 20)).AddComponent<RiverController>();

			var sun = Obj("sun");
			sun.AddComponent<SunEnvironment>().Height = 60;
			var fx = MissionScenes.Paint(Obj("sunFx", sun.transform, new Vector3(0, 0, 150)));
			fx.enabled = false;
			fx.sharedMaterial.SetFloat("_Intensity", 2.5f);
			MissionScenes.Paint(Obj("blend", sun.transform, Vector3.zero)).enabled = false;
			shown[sun] = Sun;
			Blocker("sunBlocker_Bridge", 30, 6);
			Blocker("sunBlocker_Tunnel", 50, 25);
		}

		/// <summary>A lamp: its "light" (a light) and "glow" (a flare seen within 50 m) with their blink clips, started by the lamp.</summary>
		static void Lamp(string name, float z, Opt option, Jump jump, float speed)
		{
			var lamp = Obj(name, null, new Vector3(8, 0, z));
			var blink = lamp.AddComponent<ChannelBlinkLight>();
			blink.LightOption = option; blink.JumpIn = jump; blink.PlaybackSpeed = speed;
			var light = Obj("light", lamp.transform, new Vector3(0, 4, 0));
			light.AddComponent<Light>();
			Clip(light, "channel_lamp_blink");
			shown[light] = Describe;
			var glow = Mesh("glow", lamp.transform, new Vector3(0, 4, 0));
			Clip(glow, "channel_lamp_glow_blink");
			var flare = glow.AddComponent<wsSceneGlow>();
			flare.visibilityRange = 50;
			// A blinking glow is switched by its clip (the stand-in's clips move nothing), a steady one by the distance.
			flare.DisableType = option == Opt.Permanent ? wsSceneGlow.DisableTypeCollection.Instant : wsSceneGlow.DisableTypeCollection.Never;
		}

		static void Clip(GameObject go, string clip)
		{
			var a = go.AddComponent<Animation>();
			a.playAutomatically = false;
			a.AddClip(new AnimationClip(clip, 1) { wrapMode = WrapMode.Loop }, clip);
		}

		/// <summary>A blocker of the sun's view across the road, above the cars: from 1.5 to 5 m high.</summary>
		static void Blocker(string name, float z, float length)
		{
			var box = Obj(name, null, new Vector3(0, 3.25f, z + length / 2)).AddComponent<BoxCollider>();
			box.size = new Vector3(40, 3.5f, length);
		}

		/// <summary>A level object that takes its material by the quality and loses its detail below <paramref name="at"/>;
		/// with <paramref name="parts"/> the materials go to its two parts, else to its own mesh.</summary>
		static void Quality(string name, float x, float z, Q at, string detail, bool parts = false)
		{
			var go = parts ? Obj(name, null, new Vector3(x, 0, z)) : Mesh(name, null, new Vector3(x, 0, z));
			var q = go.AddComponent<ApplyQualityController>();
			q.QualityLow = Mat(name + "_low"); q.QualityNormal = Mat(name + "_normal"); q.QualityHigh = Mat(name + "_high"); q.QualityBest = Mat(name + "_best");
			if (parts) q.ApplyMaterialTo = new[] { Mesh("left", go.transform, Vector3.left).renderer, Mesh("right", go.transform, Vector3.right).renderer };
			q.deleteMeshesAt = at;
			q.Meshes = new[] { Mesh(detail, go.transform, Vector3.up) };
		}

		static void Optional(string name, float x, float z, Min min)
		{
			Mesh(name, null, new Vector3(x, 0, z)).AddComponent<DeleteAtQuality>().MinQualityLevel = min;
		}

		static GameObject Mesh(string name, Transform parent, Vector3 at)
		{
			var go = Obj(name, parent, at);
			MissionScenes.Paint(go);
			shown[go] = Describe;
			return go;
		}

		/// <summary>A dynamic font for the screen size: <paramref name="smallest"/> px on small screens.</summary>
		static void TextSize(GameObject text, float smallest)
		{
			var b = text.AddComponent<UiTextBuilder>();
			b.IsDynamicFont = true; b.SmallestSize = smallest; b.AdoptToSize = UiTextBuilder.AdoptSizeMode.LdMdHd; b.FontName = "Hud";
		}

		/// <summary>The steering suggestion's question fades in; Yes and Skip, in the language and size of the screen, slide in from the sides.</summary>
		public static void Steer()
		{
			shown.Clear();
			var question = GameObject.Find("Question");
			TextSize(question, 15);
			question.AddComponent<UiFade>();
			shown[question] = Fading;
			foreach (var (name, from) in new[] { ("Yes", 1.3f), ("Skip", -0.3f) })
			{
				var button = GameObject.Find(name);
				var art = button.AddComponent<UiTextureBuilder>();
				art.Capable = UiTextureBuilder.Capabilities.CustomFromLd; art.CustomPxSize = new Vector2(240, 96); art.AnchorAt = UiTextureBuilder.Anchors.Center;
				art.LanguageCheck = true; art.SubPath = "Steer"; art.TexName = name.ToLower();
				var slide = button.AddComponent<UiShwubble>();
				slide.StartPosition = from; slide.TravelDuration = 0.8f;
			}
		}

		/// <summary>Lists a mission piece while it is drawn: its kind, name and <paramref name="state"/>, and where it is (with the numbers).</summary>
		public static void Piece(GameObject go, string kind, Func<bool, string> state = null)
		{
			shown[go] = (g, numbers) => g.renderer != null && !g.renderer.enabled ? null : kind + " " + Named(g)
				+ (state == null ? "" : state(numbers)) + (numbers ? " at " + g.transform.position : "");
		}

		/// <summary>A zone's tint colour, as its controller set it.</summary>
		public static string Tint(GameObject g)
		{
			var c = g.renderer.sharedMaterial.GetColor("_TintColor");
			return ", tint (" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
		}

		/// <summary>A listed piece's name, after its parent's.</summary>
		static string Named(GameObject g) { var t = g.transform.parent; return (t != null ? t.name + "/" : "") + g.name; }

		static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

		static string Describe(GameObject g, bool numbers)
		{
			var r = g.GetComponent<Renderer>();
			if (r != null && !r.enabled) return null;
			string s = (g.GetComponent<Light>() != null ? "lamp " : g.GetComponent<wsSceneGlow>() != null ? "glow " : "mesh ") + Named(g);
			var m = r == null ? null : r.sharedMaterial;
			if (m != null && m.name != g.name && m.name != g.name + " (Instance)") s += " material " + m.name;
			if (r != null && r.lightmapIndex >= 0 && r.lightmapIndex < LightmapSettings.lightmaps.Length) s += " lightmap " + LightmapSettings.lightmaps[r.lightmapIndex].lightmapFar?.name;
			if (m != null && m.mainTextureOffset.x != 0) s += " flowing" + (numbers ? ", offset " + F(m.mainTextureOffset.x) : "");
			var a = g.GetComponent<Animation>();
			if (a != null) foreach (AnimationState st in a) if (a.IsPlaying(st.name)) s += " blinking (" + st.name + ", speed " + F(st.speed) + ")";
			return s;
		}

		static string Sun(GameObject g, bool numbers)
		{
			var fx = g.transform.FindChild("sunFx");
			var blend = g.transform.FindChild("blend");
			if (fx == null || !fx.renderer.enabled) return null;
			return "sun " + g.GetComponent<SunEnvironment>().state + (numbers ? ", intensity " + F(fx.renderer.sharedMaterial.GetFloat("_Intensity")) : "") + (blend != null && blend.renderer.enabled ? ", with blend" : "");
		}

		/// <summary>A text or texture on its way between clear and its colour.</summary>
		static string Fading(GameObject g, bool numbers)
		{
			var fade = g.GetComponent<UiFade>();
			float a = g.guiText != null ? g.guiText.color.a : g.guiTexture.color.a;
			return fade != null && a > 0 && a < fade.TargetColor.a ? "fading " + g.name + (numbers ? ", alpha " + F(a) : "") : null;
		}
	}
}
