// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, the inspector attributes and the coroutine yield instructions. Plain C#, members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		internal bool destroyed, asset;
		readonly int id = nextId++;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).Cast<Object>().ToList();
			if (type.IsAssignableFrom(typeof(GameObject))) found.InsertRange(0, Engine.SceneObjects().Where(g => g.activeInHierarchy));
			var result = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result[i] = found[i];
			return result;
		}
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in its tag list.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept in this stub; Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer;

		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			asset = Engine.BuildingAsset;
			AddComponentInternal(typeof(Transform));
			Engine.Register(this);
			if (types != null) foreach (var t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			var before = transform.SelfAndDescendants().Select(t => t.gameObject.activeInHierarchy).ToList();
			active = value;
			var all = transform.SelfAndDescendants().ToList();
			for (int i = 0; i < all.Count; i++)
				if (before[i] != all[i].gameObject.activeInHierarchy) Engine.ActivationChanged(all[i].gameObject, !before[i]);
		}
		internal void SetActiveQuiet(bool value) { active = value; }

		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}
		public T[] GetComponents<T>() where T : class { return components.OfType<T>().ToArray(); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
				.FirstOrDefault(t => (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t));
			if (type == null) { Debug.LogError("AddComponent: no component class named " + className); return null; }
			return AddComponent(type);
		}
		/// <summary>Adds the component, after the ones its RequireComponent attributes name that are missing.</summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in r.types) if (GetComponent(t) == null) AddComponent(t);
			var c = AddComponentInternal(type);
			Engine.ComponentAdded(c);
			return c;
		}
		internal Component AddComponentInternal(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Serializer.FillDefaults(c);
			return c;
		}

		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.Trim('/').Split('/');
				foreach (var root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					var t = root.transform;
					for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		internal virtual object CloneShallow() { return Engine.ShallowCopy(this); }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return go.GetComponentsInChildren<T>(); }

		public GUIText guiText { get { return go.guiText; } }
		public GUITexture guiTexture { get { return go.guiTexture; } }
		public AudioSource audio { get { return go.audio; } }
		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Camera camera { get { return go.camera; } }
		public Animation animation { get { return go.animation; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; Engine.EnabledChanged(this, value); }
		}
		public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal List<Coroutine> routines = new List<Coroutine>();

		internal override object CloneShallow() { var c = (MonoBehaviour)base.CloneShallow(); c.routines = new List<Coroutine>(); return c; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
			var co = new Coroutine(this, routine);
			routines.Add(co);
			Engine.Coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopAllCoroutines() { foreach (var co in routines) co.done = true; routines.Clear(); }
		public void StopCoroutine(Coroutine routine) { routine.done = true; routines.Remove(routine); }
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position; Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
		}
		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public Transform Find(string n)
		{
			var parts = n.Split('/');
			Transform t = this;
			foreach (var part in parts) { t = t.children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (var c in children.ToList()) foreach (var d in c.SelfAndDescendants()) yield return d;
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// Scales by lossyScale and then rotates, which gives Unity's result only when no rotated
		/// ancestor has non-uniform scale; Unity applies the full matrix, so skew can differ.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 up) { var d = target - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, up); }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	/// <summary>
	/// The header text is dropped in this stub; Unity's HeaderAttribute keeps it in a header field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	/// <summary>
	/// min and max are dropped in this stub; Unity's RangeAttribute keeps them as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		/// <summary>
		/// Only the one-type constructor exists in this stub; Unity's RequireComponent also takes
		/// two or three types.
		/// </summary>
		public RequireComponent(Type t) { types = new[] { t }; }
	}
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: a stack of iterators stepped by the frame loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, atEndOfFrame;
		object waitOn;
		float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (atEndOfFrame != endOfFrame) return false;
			switch (waitOn)
			{
				case WaitForSeconds _: return Time.time >= resumeAt;
				case Coroutine c: return c.done;
				// Blocks the frame loop until the request ends, so no frames run meanwhile, unlike
				// Unity, which keeps running frames while a WWW is pending.
				case WWW w: w.Wait(); return true;
				case IDone d: return d.isDone;
				default: return true;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError("Coroutine of " + owner.GetType().Name + " failed: " + e); done = true; return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; return; }
					continue;
				}
				var y = top.Current;
				atEndOfFrame = y is WaitForEndOfFrame;
				waitOn = y;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				return;
			}
		}
	}

	internal interface IDone { bool isDone { get; } }

	/// <summary>Finds and calls the engine's messages (Awake, Update, OnTriggerEnter, …) by reflection.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			return cache[(type, name)] = m;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		internal static void Send(Component c, string name, object arg = null)
		{
			var m = Find(c.GetType(), name);
			if (m == null || c.destroyed) return;
			object result;
			try { result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogError(c.GetType().Name + "." + name + ": " + e.InnerException); return; }
			if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
		}
	}

	/// <summary>What the engine's serializer does to a component when a scene or prefab is built.</summary>
	internal static class Serializer
	{
		internal static void FillDefaults(object target, int depth = 0)
		{
			if (target == null || depth > 8) return;
			foreach (var f in Fields(target.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(target);
				if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
				else if (ft.IsArray) { if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); else foreach (var e in (Array)v) if (IsData(e?.GetType())) FillDefaults(e, depth + 1); }
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(target, Activator.CreateInstance(ft)); }
				else if (IsData(ft))
				{
					if (v == null && !ft.IsValueType) { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
					if (!ft.IsValueType) FillDefaults(v, depth + 1);
				}
			}
		}

		internal static bool IsData(Type t)
		{
			return t != null && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && t != typeof(string) && !t.IsArray
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly) yield return f;
		}
	}
}
