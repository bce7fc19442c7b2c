// Stand-in for the engine's Input (set by the host each frame: touches, mouse, keys, axes, tilt) and
// PlayerPrefs (kept in a file under Application.persistentDataPath, so they last from one run to the next).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// Only these three keys exist here, where Unity's KeyCode names every key. The numbers match
	/// Unity's values.
	/// </summary>
	public enum KeyCode
	{
		Escape = 27, Alpha1 = 49, P = 112
	}

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool GetMouseButton(int b) { return mouseHeld[b]; }
		public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
		public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		/// <summary>
		/// An axis that was never set gives 0 here, where Unity throws an ArgumentException for an
		/// axis not set up in its input settings.
		/// </summary>
		public static float GetAxis(string axis) { return axes.TryGetValue(axis, out var v) ? v : 0f; }

		// The host's side: what the player does in the coming frame.
		/// <summary>Puts a touch down, moves it or lifts it for the coming frame; the mouse follows finger 0.</summary>
		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = touchList.FindIndex(t => t.fingerId == fingerId);
			var prev = i >= 0 ? touchList[i].position : position;
			var t = new Touch { fingerId = fingerId, position = position, deltaPosition = position - prev, phase = phase };
			if (i >= 0) touchList[i] = t; else touchList.Add(t);
			if (fingerId != 0) return;
			mousePosition = new Vector3(position.x, position.y, 0);
			if (phase == TouchPhase.Began) { mouseDown[0] = true; mouseHeld[0] = true; }
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) { mouseUp[0] = true; mouseHeld[0] = false; }
		}
		public static void ReleaseKey(KeyCode k) { up.Add(k); }
		public static void SetAxis(string axis, float value) { axes[axis] = value; }

		/// <summary>After a frame: ended touches go, the others stand still, down/up flags clear.</summary>
		internal static void EndFrame()
		{
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++) { var t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
			up.Clear();
			Array.Clear(mouseDown, 0, 3); Array.Clear(mouseUp, 0, 3);
		}
		internal static void Reset() { touchList.Clear(); up.Clear(); axes.Clear(); Array.Clear(mouseHeld, 0, 3); EndFrame(); acceleration = new Vector3(0, 0, -1); mousePosition = Vector3.zero; }
	}

	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		static bool dirty;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; dirty = true; }
		public static void DeleteKey(string key) { dirty |= values.Remove(key); }

		/// <summary>All keys with their values, for the host's listing.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All { get { return values.ToList(); } }

		internal static void Flush()
		{
			if (!dirty) return;
			dirty = false;
			Directory.CreateDirectory(Application.persistentDataPath);
			var sb = new StringBuilder();
			foreach (var kv in values)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			values.Clear(); dirty = false;
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				var p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), val = Unescape(p[2]);
				if (p[0] == "int") values[key] = int.Parse(val, CultureInfo.InvariantCulture);
				else if (p[0] == "float") values[key] = float.Parse(val, CultureInfo.InvariantCulture);
				else values[key] = val;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
