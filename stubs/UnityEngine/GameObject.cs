// Stand-in for the engine (no rendering, physics or assets): game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new();
		internal bool self = true, inScene = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			this.components.Add(transform);
			Engine.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf => self;
		internal bool ActiveChain => self && (transform.parent == null || transform.parent.gameObject.ActiveChain);
		public bool activeInHierarchy => inScene && !_destroyed && ActiveChain;
		// Unity 3.5 name: reads as activeInHierarchy, sets as SetActive.
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Engine.Refresh(this);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (var t in GetComponentsInChildren<Transform>(true)) t.gameObject.self = state;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.Sync(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public T[] GetComponents<T>() => Array.ConvertAll(components.FindAll(c => c is T).ToArray(), c => (T)(object)c);
		public T GetComponentInChildren<T>() { var l = GetComponentsInChildren<T>(); return l.Length > 0 ? l[0] : default; }
		// Depth first, this object first; objects inactive in the hierarchy only when includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(includeInactive, l);
			return l.ToArray();
		}
		void Collect<T>(bool inactive, List<T> into)
		{
			if (!inactive && !ActiveChain) return;
			foreach (var c in components) if (c is T x) into.Add(x);
			foreach (var t in transform.children) t.gameObject.Collect(inactive, into);
		}

		public void SendMessage(string methodName) => Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Send(methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, true, options);
		void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			// Inactive objects receive no messages, as in the engine.
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var c in components.ToArray()) received |= Engine.Message(c, methodName, hasValue, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		// An active object with that name; a name with '/' is a path from a root object.
		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/', 2);
			foreach (var g in Engine.objects.ToArray()) {
				if (g.name != path[0] || !g.activeInHierarchy) continue;
				if (path.Length == 1 && name[0] != '/') return g;
				if (g.transform.parent != null) continue;
				Transform t = path.Length == 1 ? g.transform : g.transform.Find(path[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject?.name ?? base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
		public Transform transform => gameObject.transform;
		public AudioSource audio => GetComponent<AudioSource>();
		public Collider collider => GetComponent<Collider>();

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
	}

	// Rotation is kept as Euler angles and does not turn positions.
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 position {
			get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
			set => localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale);
		}
		public Quaternion rotation => _parent == null ? localRotation : _parent.rotation * localRotation;
		static Vector3 Divide(Vector3 a, Vector3 b) => new(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

		// Setting the parent keeps the world position and scale, as the engine does.
		public Transform parent { get => _parent; set => SetParent(value); }
		/// <summary>
		/// World rotation is not kept; the local rotation stays as it was. Unity's SetParent with
		/// worldPositionStays also keeps the world rotation.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			for (var x = p; x != null; x = x._parent) if (x == this) return;
			Vector3 pos = position, scale = lossyScale;
			Attach(p);
			if (worldPositionStays) { position = pos; localScale = p == null ? scale : Divide(scale, p.lossyScale); }
			Engine.Refresh(gameObject);
		}
		internal void Attach(Transform p)
		{
			_parent?.children.RemoveAll(x => ReferenceEquals(x, this));
			_parent = p;
			p?.children.Add(this);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		// A direct child by name, or a path "a/b"; inactive children too.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/')) if ((t = t.children.Find(c => c.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string n) => Find(n);
		/// <summary>
		/// Adds the angles to the Euler angles. Unity by default turns the object about its own
		/// local axes by quaternion multiplication, so results can differ once turns about several
		/// axes combine.
		/// </summary>
		public void Rotate(Vector3 eulerAngles) => localEulerAngles += eulerAngles;
		/// <summary>
		/// Moves along the world axes. Unity's Translate by default moves along the object's own
		/// rotated axes.
		/// </summary>
		public void Translate(Vector3 translation) => position += translation;
	}
}
