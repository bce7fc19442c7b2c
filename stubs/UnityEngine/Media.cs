// Stand-in for the engine's audio, rendering and web parts: AudioSource/AudioClip with a play position that
// advances with the loop, Renderer, Light, Camera, Animation, ParticleSystem and lightmaps that keep what
// is set on them (nothing is drawn), and WWW doing a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float[] data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// The stream argument is ignored in this stub; in Unity it makes a clip whose data is
		/// streamed rather than held whole.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}
		public bool SetData(float[] values, int offsetSamples) { Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels)); return true; }
		internal float Sample(int index, int channel) { return index >= 0 && index < samples ? data[index * channels + Math.Min(channel, channels - 1)] : 0f; }
	}

	/// <summary>Plays in real (unscaled) loop time: the play position follows Time.realtimeSinceStartup.</summary>
	public sealed class AudioSource : Behaviour
	{
		AudioClip current;
		float startedAt, pausedPosition = -1;
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;

		public bool isPlaying
		{
			get
			{
				if (!playing || current == null) return false;
				if (!loop && Elapsed() >= current.length) playing = false;
				return playing;
			}
		}
		float Elapsed() { return (Time.realtimeSinceStartup - startedAt) * Math.Abs(pitch); }
		public float time
		{
			get { if (current == null) return 0f; if (!isPlaying) return pausedPosition > 0 ? pausedPosition : 0f; float e = Elapsed(); return loop && current.length > 0 ? e % current.length : e; }
			set { startedAt = Time.realtimeSinceStartup - value / Math.Max(0.0001f, Math.Abs(pitch)); }
		}
		public int timeSamples { get { return current == null ? 0 : (int)(time * current.frequency); } }

		public void Play() { current = clip; playing = current != null; startedAt = Time.realtimeSinceStartup; pausedPosition = -1; }
		public void Stop() { playing = false; pausedPosition = -1; }
		public void Pause() { if (isPlaying) { pausedPosition = time; playing = false; } }

		/// <summary>The samples being played now, the newest last, scaled by volume and the listener.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			bool on = isPlaying && !mute;
			int pos = timeSamples;
			for (int i = 0; i < samples.Length; i++)
			{
				int idx = pos - samples.Length + 1 + i;
				if (on && loop && current.samples > 0) idx = ((idx % current.samples) + current.samples) % current.samples;
				samples[i] = on ? current.Sample(idx, channel) * volume * AudioListener.volume : 0f;
			}
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool own;
		public bool enabled = true;
		public int lightmapIndex = -1;
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; own = false; } }
		/// <summary>Like the engine, the first access gives this renderer its own copies of the materials.</summary>
		public Material material { get { return materials.Length > 0 ? mats[0] : null; } set { sharedMaterial = value; own = true; } }
		public Material[] materials
		{
			get { if (!own) { mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); own = true; } return mats; }
			set { mats = value ?? new Material[0]; own = true; }
		}
	}
	public class MeshRenderer : Renderer { }

	/// <summary>
	/// Empty in this stub, unlike Unity's Light, which has members such as color, intensity and
	/// range.
	/// </summary>
	public sealed class Light : Behaviour { }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Color backgroundColor = Color.black;
		/// <summary>The camera being drawn; here the first enabled camera of the scene.</summary>
		public static Camera current { get { return Engine.Objects.Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled); } }
	}

	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public sealed class AnimationState
	{
		internal float startedAt;
		internal bool playing;
		public AnimationClip clip;
		public string name { get { return clip.name; } }
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		public float time { get { return playing ? (Time.time - startedAt) * speed : 0f; } set { startedAt = Time.time - value / (speed == 0 ? 1 : speed); } }
		internal bool Running(WrapMode owner)
		{
			var mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner;
			if (playing && (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)) return true;
			if (playing && Math.Abs(time) >= length) playing = false;
			return playing;
		}
	}

	/// <summary>Play marks a clip playing for its length (looped clips until stopped); nothing moves.</summary>
	public sealed class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public bool playAutomatically = true;

		public void AddClip(AnimationClip c, string newName) { c.name = newName; if (this[newName] == null) states.Add(new AnimationState { clip = c }); if (clip == null) clip = c; }
		public AnimationState this[string n] { get { return states.FirstOrDefault(s => s.name == n) ?? (clip != null && clip.name == n ? Add(clip) : null); } }
		AnimationState Add(AnimationClip c) { var s = new AnimationState { clip = c }; states.Add(s); return s; }
		public bool isPlaying { get { return states.Any(s => s.Running(wrapMode)); } }
		public bool IsPlaying(string n) { var s = this[n]; return s != null && s.Running(wrapMode); }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string n)
		{
			var s = this[n];
			if (s == null) { Debug.LogWarning("Animation '" + n + "' is not on " + name); return false; }
			foreach (var o in states) o.playing = false;
			s.playing = true; s.startedAt = Time.time;
			return true;
		}
		public void Stop() { foreach (var s in states) s.playing = false; }
		public System.Collections.IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
	}

	public sealed class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool enableEmission = true;
	}

	/// <summary>
	/// Empty in this stub; Unity's Particle carries fields such as position and velocity.
	/// </summary>
	public struct Particle { }

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	/// <summary>A real HTTP GET on a background task; coroutines that yield it wait until it is done.</summary>
	public sealed class WWW : IDone, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task<byte[]> task;
		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			task = Task.Run(async () =>
			{
				using (var resp = await client.GetAsync(url))
				{
					resp.EnsureSuccessStatusCode();
					return await resp.Content.ReadAsByteArrayAsync();
				}
			});
		}

		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>A coroutine that yields the request resumes on the next frame with it done, so runs repeat.</summary>
		internal void Wait() { try { task.Wait(); } catch (AggregateException) { } }
		public string error { get { return !isDone ? null : task.IsFaulted ? (task.Exception.InnerException?.Message ?? "failed") : task.IsCanceled ? "timed out" : null; } }
		public byte[] bytes { get { return isDone && error == null ? task.Result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2) { name = url }; t.LoadImage(bytes); return t; } }
		public void Dispose() { }
	}
}
