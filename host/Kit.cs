// Helpers the host's scenes are built with: plain objects, GUI elements placed in viewport units,
// blank placeholder art and generated sounds (the scene files and art of the game are not part of it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	static class Kit
	{
		/// <summary>The prefabs under Resources "Prefabs/Gui", by name; each scene file adds its own.</summary>
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();

		public static GameObject Obj(string name, Transform parent = null, Vector3? position = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			if (position.HasValue) go.transform.localPosition = position.Value;
			return go;
		}

		public static T Add<T>(string name, Transform parent = null, Vector3? position = null) where T : Component
		{
			return Obj(name, parent, position).AddComponent<T>();
		}

		/// <summary>A GUITexture at viewport (x, y), w × h pixels centred on it, with a blank texture.</summary>
		public static GUITexture Tex(string name, float x, float y, float w, float h, Transform parent = null, bool enabled = true)
		{
			var t = Add<GUITexture>(name, parent, new Vector3(x, y, 1));
			t.transform.localScale = Vector3.zero;
			t.texture = Blank(name, (int)w, (int)h);
			t.pixelInset = new Rect(-w / 2, -h / 2, w, h);
			t.enabled = enabled;
			return t;
		}

		public static GUIText Text(string name, string text, float x, float y, int fontSize = 24, Transform parent = null, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			var t = Add<GUIText>(name, parent, new Vector3(x, y, 2));
			t.text = text; t.fontSize = fontSize; t.anchor = anchor;
			return t;
		}

		/// <summary>A blank placeholder material.</summary>
		public static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

		public static Texture2D Blank(string name, int w = 64, int h = 64)
		{
			return new Texture2D(Math.Max(1, w), Math.Max(1, h)) { name = name };
		}

		/// <summary>A tone whose loudness beats <paramref name="beats"/> times a second, so its loudness can be measured.</summary>
		public static AudioClip Tone(string name, float seconds, float frequency = 220f, float beats = 2f)
		{
			const int rate = 22050;
			int n = (int)(seconds * rate);
			var clip = AudioClip.Create(name, n, 1, rate, false);
			var data = new float[n];
			for (int i = 0; i < n; i++)
			{
				float t = (float)i / rate;
				data[i] = 0.5f * (0.5f + 0.5f * Mathf.Sin(2 * Mathf.PI * beats * t)) * Mathf.Sin(2 * Mathf.PI * frequency * t);
			}
			clip.SetData(data, 0);
			return clip;
		}

		public static AudioSource Sound(GameObject go, string clip, float seconds = 1f, bool playOnAwake = false, bool loop = false)
		{
			var a = go.AddComponent<AudioSource>();
			a.clip = Tone(clip, seconds);
			a.playOnAwake = playOnAwake; a.loop = loop;
			return a;
		}

		/// <summary>Resources that every scene may load: fonts, blank textures and materials.</summary>
		public static void RegisterCommonAssets()
		{
			Engine.RegisterAssets("Fonts", (path, type) => new Font(path.Substring(6)) { fontSize = 24 });
			foreach (var folder in new[] { "Interface", "Textures", "UI", "UI/Global" })
				Engine.RegisterAssets(folder, (path, type) => type == typeof(Font) ? (UnityEngine.Object)new Font(path) : Blank(path.Substring(path.LastIndexOf('/') + 1)));
			Engine.RegisterAssets("Materials", (path, type) => Mat(path.Substring(10)));
			Engine.RegisterAssets("Prefabs/Gui", (path, type) => Prefabs.TryGetValue(path.Substring(12), out var build) ? build() : null);
		}
	}
}
