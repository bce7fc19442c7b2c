// Stand-in for the engine's player loop and its static services (Time, Application, Screen, Input,
// PlayerPrefs, Resources, Debug, SystemInfo, QualitySettings). `Engine` is the stand-in's own face to the
// host program: it registers scenes and assets, sets the input of a frame and steps the loop in simulated time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly List<Behaviour> toStart = new List<Behaviour>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<string, Type, Object>> assetFolders = new Dictionary<string, Func<string, Type, Object>>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static bool loading;
		static string pendingScene;
		internal static AsyncOperation PendingAsync;
		internal static bool BuildingAsset;
		static float fixedTime;

		/// <summary>Length of one frame in simulated seconds.</summary>
		public static float FrameTime = 0.02f;
		public static bool QuitRequested { get; internal set; }
		public static TextWriter Out = Console.Out;

		/// <summary>The project's script execution order: scripts of a type with a lower number start before the others (0).</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		public static void RegisterScene(string name, Action build) { if (!sceneNames.Contains(name)) sceneNames.Add(name); sceneBuilders[name] = build; }
		public static bool HasScene(string name) { return sceneBuilders.ContainsKey(name); }
		public static IEnumerable<string> SceneNames { get { return sceneNames; } }
		/// <summary>Serves Resources.Load for paths below a folder, e.g. "Fonts" or "Prefabs/Cars".</summary>
		public static void RegisterAssets(string folder, Func<string, Type, Object> load) { assetFolders[folder.TrimEnd('/')] = load; }

		/// <summary>Forgets every object, asset and setting of the loop (a fresh start of the program).</summary>
		public static void Reset()
		{
			objects.Clear(); pendingDestroy.Clear(); toStart.Clear(); Coroutines.Clear(); assets.Clear();
			pendingScene = null; PendingAsync = null; QuitRequested = false;
			Time.Reset(); fixedTime = 0; Input.Reset(); AudioListener.volume = 1; Physics.Reset();
			Application.loadedLevel = -1; Application.loadedLevelName = "";
			QualitySettings.currentLevel = 1; LightmapSettings.lightmaps = new LightmapData[0]; Random.InitState(Random.DefaultSeed);
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.Load();
		}

		public static void LoadScene(string name)
		{
			if (!sceneBuilders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not there: no scene of that name is registered."); return; }
			foreach (var go in objects.ToList()) if (!go.transform.root.gameObject.keep) DestroyNow(go);
			Coroutines.RemoveAll(c => c.done || c.owner.destroyed);
			pendingScene = null; PendingAsync = null;
			Application.loadedLevel = sceneNames.IndexOf(name);
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0;
			Out.WriteLine("[scene] " + name);
			loading = true;
			int first = objects.Count;
			try { build(); } finally { loading = false; }
			var made = objects.Skip(first).ToList();
			foreach (var go in made) foreach (var c in go.components) Serializer.FillDefaults(c);
			foreach (var go in made) if (go.activeInHierarchy && !go.destroyed) foreach (var c in go.components.ToList()) Wake(c);
		}

		internal static void RequestScene(string name)
		{
			if (!sceneBuilders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' is not there: no scene of that name is registered."); return; }
			pendingScene = name;
		}

		internal static void Register(GameObject go) { if (!go.asset) objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		internal static void ComponentAdded(Component c) { if (!loading && !c.gameObject.asset && c.gameObject.activeInHierarchy) Wake(c); }

		static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour) Messages.Send(c, "Awake"); }
			if (c is AudioSource a && a.playOnAwake && a.enabled) a.Play();
			if (c is Animation an && an.playAutomatically && an.enabled) an.Play();
			if (c is Behaviour b && b.enabled && !c.destroyed)
			{
				if (b is MonoBehaviour) Messages.Send(b, "OnEnable");
				if (!b.started && !toStart.Contains(b)) toStart.Add(b);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.asset || loading) return;
			foreach (var c in go.components.ToList())
			{
				if (nowActive) Wake(c);
				else if (c is MonoBehaviour mb)
				{
					if (mb.enabled) Messages.Send(mb, "OnDisable");
					mb.StopAllCoroutines();
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b.gameObject.asset || loading || !b.gameObject.activeInHierarchy) return;
			if (enabled) Wake(b); else if (b is MonoBehaviour) Messages.Send(b, "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float delay) { pendingDestroy.Add((obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var t in go.transform.SelfAndDescendants().ToList())
				{
					foreach (var c in t.gameObject.components) { if (c is MonoBehaviour mb && c.awoken) { Messages.Send(mb, "OnDestroy"); mb.StopAllCoroutines(); } c.destroyed = true; }
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				go.transform.parent = null;
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		/// <summary>Instantiate: copies the whole object tree with its components and remaps references inside it.</summary>
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var srcs = srcRoot.transform.SelfAndDescendants().ToList();
			bool was = BuildingAsset; BuildingAsset = false;
			foreach (var st in srcs)
			{
				var ng = new GameObject(st == srcRoot.transform ? st.name + "(Clone)" : st.name) { tag = st.gameObject.tag, layer = st.gameObject.layer };
				ng.SetActiveQuiet(st.gameObject.activeSelf);
				map[st.gameObject] = ng;
				map[st] = ng.transform;
				foreach (var sc in st.gameObject.components.Skip(1))
				{
					var nc = (Component)sc.CloneShallow();
					nc.go = ng; nc.awoken = nc.started = false; nc.destroyed = false;
					ng.components.Add(nc);
					map[sc] = nc;
				}
			}
			BuildingAsset = was;
			foreach (var st in srcs)
			{
				var nt = (Transform)map[st];
				if (st != srcRoot.transform) nt.SetParent((Transform)map[st.parent], false);
				nt.localPosition = st.localPosition; nt.localRotation = st.localRotation; nt.localScale = st.localScale;
			}
			foreach (var pair in map.ToList()) if (pair.Key is Component sc && !(sc is Transform)) Remap(pair.Value, map, 0);
			var root = (GameObject)map[srcRoot];
			if (pos.HasValue) root.transform.position = pos.Value;
			if (rot.HasValue) root.transform.rotation = rot.Value;
			if (root.activeInHierarchy) foreach (var t in root.transform.SelfAndDescendants().ToList()) if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.components.ToList()) ComponentAdded(c);
			return original is GameObject ? root : (Object)map[original];
		}

		static void Remap(object target, Dictionary<object, object> map, int depth)
		{
			if (depth > 8) return;
			for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (f.Name == "go" && t == typeof(Component)) continue;
					var v = f.GetValue(target);
					if (v == null) continue;
					if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(target, n); }
					else if (v is Array arr && !f.FieldType.GetElementType().IsPrimitive)
					{
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							var e = copy.GetValue(i);
							if (e is Object eo) { if (map.TryGetValue(eo, out var n)) copy.SetValue(n, i); }
							else if (Serializer.IsData(e?.GetType())) { var ec = ShallowCopy(e); Remap(ec, map, depth + 1); copy.SetValue(ec, i); }
						}
						f.SetValue(target, copy);
					}
					else if (v is System.Collections.IList list && v.GetType().IsGenericType)
					{
						var copy = (System.Collections.IList)Activator.CreateInstance(v.GetType());
						foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var n) ? n : e);
						f.SetValue(target, copy);
					}
					else if (Serializer.IsData(v.GetType())) { var c = ShallowCopy(v); Remap(c, map, depth + 1); f.SetValue(target, c); }
				}
		}

		static readonly System.Reflection.MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		internal static object ShallowCopy(object o) { return memberwise.Invoke(o, null); }

		/// <summary>Runs one frame of <see cref="FrameTime"/> seconds.</summary>
		public static void Step() { Step(FrameTime); }
		public static void Step(float dt)
		{
			Time.BeginFrame(dt);
			foreach (var b in toStart.OrderBy(b => ExecutionOrder.TryGetValue(b.GetType(), out int order) ? order : 0).ToList())
			{
				if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
				b.started = true; toStart.Remove(b);
				if (b is MonoBehaviour) Messages.Send(b, "Start");
			}
			toStart.RemoveAll(b => b.destroyed || b.started);
			while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.timeScale > 0)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			if (Time.timeScale <= 0) fixedTime = Time.time;
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			foreach (var mb in Running().Where(m => Messages.Has(m, "OnGUI")).ToList()) { GUI.BeginCall(); Messages.Send(mb, "OnGUI"); }
			RunCoroutines(true);
			foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToList()) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();
			PlayerPrefs.Flush();
			if (PendingAsync != null && PendingAsync.Advance()) pendingScene = PendingAsync.scene;
			if (pendingScene != null) LoadScene(pendingScene);
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabled && m.started && !m.destroyed);
		}

		static void Broadcast(string message)
		{
			foreach (var mb in Running().Where(m => Messages.Has(m, message)).ToList())
				if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, message);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in Coroutines.ToList()) if (co.Ready(endOfFrame)) co.Step();
			Coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs frames for <paramref name="seconds"/> of unscaled simulated time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		/// <summary>The active objects of the scene, for the host's listing.</summary>
		public static IEnumerable<GameObject> Objects { get { return SceneObjects().Where(g => g.activeInHierarchy); } }

		internal static bool TryAsset(string key, out Object o) { return assets.TryGetValue(key, out o); }
		internal static void KeepAsset(string key, Object o) { assets[key] = o; }
		internal static Object LoadAsset(string folder, string path, Type type)
		{
			if (!assetFolders.TryGetValue(folder, out var load)) return null;
			bool was = BuildingAsset; BuildingAsset = true;
			try { return load(path, type); } finally { BuildingAsset = was; }
		}

		internal static void Print(string line) { Out.WriteLine(line); }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float timeSinceLevelLoad { get; internal set; }
		internal static bool inFixed;
		static float frameDelta;

		internal static void Reset() { time = 0; frameDelta = 0; realtimeSinceStartup = 0; timeScale = 1; timeSinceLevelLoad = 0; fixedDeltaTime = 0.02f; }
		internal static void BeginFrame(float dt)
		{
			realtimeSinceStartup += dt;
			// Real time here advances by the simulated frame length rather than by the wall clock
			// that Unity uses, so at a time scale of 1 it stays equal to Time.time.
			frameDelta = dt * timeScale; time += frameDelta; timeSinceLevelLoad += frameDelta;
		}
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// In this stub, saved data goes to a "data" folder under the current working directory,
		/// unlike Unity, which uses a per-application folder chosen by the platform.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
		/// <summary>
		/// This stub starts at English and only changes when the host sets it, unlike Unity, which
		/// reads the language from the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static void LoadLevel(int index)
		{
			var names = Engine.SceneNames.ToList();
			if (index < 0 || index >= names.Count) { Debug.LogError("Scene #" + index + " is not there."); return; }
			Engine.RequestScene(names[index]);
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation(name);
			if (!Engine.HasScene(name)) Debug.LogError("Scene '" + name + "' is not there: no scene of that name is registered.");
			else Engine.PendingAsync = op;
			return op;
		}
		/// <summary>
		/// In this stub, quitting flushes the prefs, prints a line and raises QuitRequested, which
		/// stops Engine.Run. Unlike Unity, nothing closes.
		/// </summary>
		public static void Quit() { PlayerPrefs.Flush(); Engine.Print("[quit]"); Engine.QuitRequested = true; }
		/// <summary>
		/// In this stub, the link is only printed and nothing opens, unlike Unity, which hands it
		/// to the system browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("[open url] " + url); }
	}

	/// <summary>A scene load in the background: progress rises to 0.9 over a few frames, then the scene
	/// is switched once allowSceneActivation is true.</summary>
	public sealed class AsyncOperation : YieldInstruction, IDone
	{
		internal readonly string scene;
		float loaded;
		public bool allowSceneActivation = true;
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : Math.Min(loaded, 0.9f); } }
		internal AsyncOperation(string scene) { this.scene = scene; }
		internal bool Advance()
		{
			loaded = Math.Min(0.9f, loaded + 0.1f);
			if (loaded >= 0.9f && allowSceneActivation) { isDone = true; return true; }
			return false;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// In this stub, the screen size is a fixed 1280 × 720 that the host may overwrite, unlike
		/// Unity, which reports the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// In this stub, the memory size is a fixed 2048 MB, unlike Unity, which reports the
		/// device's memory.
		/// </summary>
		public static int systemMemorySize = 2048;
	}

	public static class QualitySettings
	{
		public static int currentLevel { get; internal set; } = 1;
		/// <summary>
		/// This stub only records the level and prints it; unlike Unity, it applies no rendering
		/// settings.
		/// </summary>
		public static void SetQualityLevel(int level) { currentLevel = level; Engine.Print("[quality] level " + level); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message) { Engine.Print("Warning: " + message); }
		public static void LogError(object message) { Engine.Print("Error: " + message); }
		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws the ray in the editor's scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// This stub draws nothing, unlike Unity, which draws the cube in the editor's scene view.
		/// </summary>
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public static class Resources
	{
		/// <summary>Looks the path up in the folders the host registered; unknown paths give null.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.Name;
			if (Engine.TryAsset(key, out var cached)) return cached;
			for (string folder = path; folder.Contains('/'); )
			{
				folder = folder.Substring(0, folder.LastIndexOf('/'));
				var o = Engine.LoadAsset(folder, path, type);
				if (o != null) { Engine.KeepAsset(key, o); return o; }
			}
			Debug.LogWarning("Resources.Load: nothing at '" + path + "'");
			return null;
		}
		/// <summary>
		/// This stub's operation is never advanced, because it is not the engine's pending load, so
		/// its isDone stays false. In Unity, the unload finishes.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(""); }
	}
}
