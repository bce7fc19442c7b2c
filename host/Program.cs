// The program: does the engine host's part. It registers the scenes, starts the first one, reads one
// typed command a line and runs the frame loop in simulated time, printing what changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed class Options
	{
		public string Scene = "teaser";
		public string Data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		public int Width = 1280, Height = 720;
		public SystemLanguage Language = SystemLanguage.English;
		public int Memory = 2048;
		/// <summary>Addresses of this machine's servers: the house ad's name, its images, the statistics (empty: none).</summary>
		public string AdName = "", AdImages = "", Stats = "";
		/// <summary>The options of the running session, read by the scenes as they are built.</summary>
		public static Options Current = new Options();

		public static Options Parse(string[] args)
		{
			var o = new Options();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string v = args[i + 1];
				switch (args[i])
				{
					case "--scene": o.Scene = v; break;
					case "--data": o.Data = Path.GetFullPath(v); break;
					case "--screen": var wh = v.Split('x'); o.Width = int.Parse(wh[0]); o.Height = int.Parse(wh[1]); break;
					case "--lang": o.Language = Enum.Parse<SystemLanguage>(v, true); break;
					case "--memory": o.Memory = int.Parse(v); break;
					case "--ad-name": o.AdName = v; break;
					case "--ad-images": o.AdImages = v; break;
					case "--stats": o.Stats = v; break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return o;
		}
	}

	/// <summary>One run of the game: the scenes, the loop and the typed commands.</summary>
	public sealed class Session
	{
		List<string> lastState = new List<string>();

		public Session(Options o, TextWriter output = null)
		{
			Options.Current = o;
			Engine.Out = output ?? Console.Out;
			Application.persistentDataPath = o.Data;
			Application.systemLanguage = o.Language;
			Screen.width = o.Width; Screen.height = o.Height;
			SystemInfo.systemMemorySize = o.Memory;
			Engine.Reset();
			Kit.RegisterCommonAssets();
			StartupScenes.Register();
			MenuScenes.Register();
			TutorialScenes.Register();
			MissionScenes.Register();
			WorldScenes.Register();
			Engine.LoadScene(o.Scene);
			Engine.Step();
			lastState = State();
		}

		public bool Over { get { return Engine.QuitRequested; } }

		/// <summary>Runs one typed command; returns false for an unknown one.</summary>
		public bool Do(string line)
		{
			var a = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) return true;
			switch (a[0])
			{
				case "wait": Engine.Run(F(a, 1, 1f)); break;
				case "step": for (int i = 0, k = (int)F(a, 1, 1); i < k; i++) Engine.Step(); break;
				case "tap": if (!Target(a, out var p, out int n)) return false; Tap(p); break;
				case "tapat": Tap(new Vector2(F(a, 1, 0), F(a, 2, 0))); break;
				case "hold": if (!Target(a, out p, out n)) return false; Hold(p, F(a, n, 1f)); break; // prints what changed while held, then on release
				case "drag": if (!Target(a, out p, out n)) return false; Drag(p, new Vector2(F(a, n, 0), F(a, n + 1, 0)), F(a, n + 2, 0.5f)); break;
				case "key": Key(a.Length > 1 ? a[1] : "", F(a, 2, 0)); break;
				case "tilt": Input.acceleration = new Vector3(F(a, 1, 0), F(a, 2, 0), F(a, 3, -1)); Engine.Step(); break;
				case "axis": Input.SetAxis(a.Length > 1 ? a[1] : "", F(a, 2, 0)); Engine.Step(); break;
				case "screen": Engine.Out.WriteLine(Listing()); return true;
				case "prefs": foreach (var kv in PlayerPrefs.All) Engine.Out.WriteLine("  " + kv.Key + " = " + kv.Value); return true;
				case "quit": Application.Quit(); return true;
				case "help": Engine.Out.WriteLine(Help); return true;
				default: Engine.Out.WriteLine("unknown command: " + a[0] + " (help lists them)"); return false;
			}
			Changes();
			return true;
		}

		public const string Help = "commands: wait S | step N | tap NAME | tapat X Y | hold NAME|X Y S | drag NAME|X Y DX DY [S] | key KEY [S] | tilt X Y Z | axis NAME V | screen | prefs | quit";

		static float F(string[] a, int i, float d) { return a.Length > i ? float.Parse(a[i], CultureInfo.InvariantCulture) : d; }

		/// <summary>The centre of the named element's screen rect (the first active one of that name), or the
		/// screen point X Y; <paramref name="next"/> is the index of the command's next argument.</summary>
		bool Target(string[] a, out Vector2 p, out int next)
		{
			p = Vector2.zero; next = 2;
			string name = a.Length > 1 ? a[1] : "";
			var ci = CultureInfo.InvariantCulture;
			if (a.Length > 2 && float.TryParse(name, NumberStyles.Float, ci, out float x) && float.TryParse(a[2], NumberStyles.Float, ci, out float y)) { p = new Vector2(x, y); next = 3; return true; }
			var el = Engine.Objects.Where(g => g.name == name || Path(g) == name || Path(g).EndsWith("/" + name))
				.Select(g => g.GetComponent<GUIElement>()).FirstOrDefault(e => e != null && e.enabled)
				?? Engine.Objects.Where(g => g.name == name).Select(g => g.GetComponent<GUIElement>()).FirstOrDefault(e => e != null);
			if (el == null) { Engine.Out.WriteLine("no element named " + name + " on screen"); return false; }
			p = el.GetScreenRect().center;
			return true;
		}

		static string Path(GameObject g) { return g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }

		static void Tap(Vector2 p)
		{
			Input.SetTouch(0, p, TouchPhase.Began); Engine.Step();
			Input.SetTouch(0, p, TouchPhase.Ended); Engine.Step();
		}

		void Hold(Vector2 p, float seconds)
		{
			Input.SetTouch(1, p, TouchPhase.Began); Engine.Step();
			for (float t = 0; t < seconds; t += Engine.FrameTime) { Input.SetTouch(1, p, TouchPhase.Stationary); Engine.Step(); }
			Changes();
			Input.SetTouch(1, p, TouchPhase.Ended); Engine.Step();
		}

		static void Drag(Vector2 from, Vector2 by, float seconds)
		{
			int n = Math.Max(1, (int)(seconds / Engine.FrameTime));
			Input.SetTouch(0, from, TouchPhase.Began); Engine.Step();
			for (int i = 1; i <= n; i++) { Input.SetTouch(0, from + by * ((float)i / n), TouchPhase.Moved); Input.SetAxis("Mouse Y", by.y / n); Engine.Step(); }
			Input.SetAxis("Mouse Y", 0);
			Input.SetTouch(0, from + by, TouchPhase.Ended); Engine.Step();
		}

		static void Key(string name, float seconds)
		{
			// "1" is the digit key (Alpha1), not the KeyCode numbered 1
			if (!Enum.TryParse("Alpha" + name, out KeyCode k) && !Enum.TryParse(name, true, out k)) { Engine.Out.WriteLine("no key " + name); return; }
			Engine.Step();
			for (float t = 0; t < seconds; t += Engine.FrameTime) Engine.Step();
			Input.ReleaseKey(k); Engine.Step();
		}

		/// <summary>What the screen shows: visible texts and textures with their screen rects, the camera's pose, then GUI draws.</summary>
		public static string Listing()
		{
			var lines = new List<string> { "scene " + Application.loadedLevelName + ", time " + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture) + " s" };
			foreach (var g in Engine.Objects)
			{
				var text = g.GetComponent<GUIText>();
				if (Shown(text)) lines.Add("  text    " + g.name + " " + R(text.GetScreenRect()) + " \"" + text.text.Replace("\n", "\\n") + "\"");
				var tex = g.GetComponent<GUITexture>();
				if (Shown(tex)) lines.Add("  texture " + g.name + " " + R(tex.GetScreenRect()) + (tex.texture != null && tex.texture.name != g.name ? " " + tex.texture.name : ""));
				foreach (var e in Effects(g, true).Concat(WorldScenes.Seen(g, true))) lines.Add("  " + e);
			}
			foreach (var c in Engine.Objects.Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled))
				lines.Add(string.Format(CultureInfo.InvariantCulture, "  camera {0} at {1} facing {2} fov {3:0}", c.name, c.transform.position, c.transform.eulerAngles, c.fieldOfView));
			foreach (var d in GUI.Draws) lines.Add("  " + d);
			return string.Join("\n", lines);
		}

		static string R(Rect r) { return string.Format(CultureInfo.InvariantCulture, "[{0:0},{1:0} {2:0}x{3:0}]", r.x, r.y, r.width, r.height); }

		/// <summary>The visible texts and textures by name, to tell what a command changed.</summary>
		static List<string> State()
		{
			var s = new List<string>();
			foreach (var g in Engine.Objects)
			{
				var text = g.GetComponent<GUIText>();
				if (Shown(text)) { var t = text.text.Replace("\n", "\\n"); s.Add("text " + g.name + ": \"" + (t.Length > 70 ? t.Substring(0, 70) + "…" : t) + "\""); }
				if (Shown(g.GetComponent<GUITexture>())) s.Add("texture " + g.name);
				s.AddRange(Effects(g, false).Concat(WorldScenes.Seen(g, false)));
			}
			return s;
		}

		/// <summary>A text with something to read, not fully clear, enabled and at least partly on the screen.</summary>
		static bool Shown(GUIText t) { return t != null && t.text.Length > 0 && t.color.a > 0 && OnScreen(t); }
		/// <summary>A texture not fully clear, enabled and at least partly on the screen.</summary>
		static bool Shown(GUITexture t) { return t != null && t.color.a > 0 && OnScreen(t); }

		/// <summary>Enabled and at least partly on the screen (elements moved off it are not seen).</summary>
		static bool OnScreen(GUIElement e)
		{
			var r = e.GetScreenRect();
			return e.enabled && r.xMax > 0 && r.x < Screen.width && r.yMax > 0 && r.y < Screen.height;
		}

		/// <summary>What the player hears and sees of the world: audible sounds (with their pitch and volume for the
		/// full listing), lit lamps and flares, emitting particles.</summary>
		static IEnumerable<string> Effects(GameObject g, bool numbers)
		{
			if (AudioListener.volume > 0)
				foreach (var a in g.GetComponents<AudioSource>().Where(a => a.enabled && a.isPlaying && !a.mute && a.volume > 0.01f))
					yield return "sound " + g.name + (numbers ? string.Format(CultureInfo.InvariantCulture, ", pitch {0:0.00}, volume {1:0.00}", a.pitch, a.volume) : "");
			var r = g.GetComponent<Renderer>();
			if (r != null && r.enabled && (g.GetComponent<Light>() != null || g.GetComponent<wsCarGlow>() != null)) yield return "light " + g.name;
			var ps = g.GetComponent<ParticleSystem>();
			if (ps != null && ps.enableEmission) yield return "particles " + g.name;
		}

		void Changes()
		{
			var now = State();
			foreach (var l in lastState.Except(now).Distinct()) Engine.Out.WriteLine("- " + l);
			foreach (var l in now.Except(lastState).Distinct()) Engine.Out.WriteLine("+ " + l);
			lastState = now;
		}

		public static int Main(string[] args)
		{
			Options o;
			try { o = Options.Parse(args); }
			catch (Exception e) { Console.Error.WriteLine(e.Message + "\noptions: --scene NAME --data DIR --screen WxH --lang LANGUAGE --memory MB --ad-name URL --ad-images URL --stats URL"); return 2; }
			var s = new Session(o);
			Console.WriteLine(Help);
			string line;
			while (!s.Over && (line = Console.ReadLine()) != null) s.Do(line);
			return 0;
		}
	}
}
