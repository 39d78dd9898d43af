// Stand-in for the engine (no rendering, physics or assets): the base object, destroying and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool _destroyed;

		public virtual string name { get => _name; set => _name = value; }

		// A destroyed object compares equal to null and is false as a bool.
		static bool IsNull(Object o) => o is null || o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && _destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// Gives the bare name. Unity adds the type in parentheses after the name, such as
		/// (UnityEngine.GameObject).
		/// </summary>
		public override string ToString() => name;

		// Destroyed at the end of the current frame.
		public static void Destroy(Object obj) { if (obj is not null) Engine.doomed.Add(obj); }
		public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var g in Engine.objects.ToArray())
				if (g.activeInHierarchy) foreach (var c in g.components) if (c is T t) return t;
			return null;
		}

		public static Object Instantiate(Object original) => Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

		static readonly MethodInfo Copier = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Clones a GameObject's whole hierarchy (or a component's GameObject); references into the
		// original hierarchy are pointed at the clones. The clone is a root object.
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				// A shallow copy, so reference fields such as lists and arrays stay shared with
				// the original. Unity copies serialized data into new objects.
				var copy = (Object)Copier.Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var made = new List<Component>();
			GameObject root = CloneTree(src, map, made);
			root.name = src.name + "(Clone)";
			foreach (var c in made) Remap(c, map, 0);
			if (position != null) root.transform.localPosition = position.Value;
			if (rotation != null) root.transform.localRotation = rotation.Value;
			Engine.Refresh(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<Component> made)
		{
			var g = new GameObject(s.name);
			g.self = s.self;
			Transform t = g.transform, st = s.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[s] = g; map[st] = t;
			foreach (var c in s.components) {
				if (c is Transform) continue;
				// Copies every field, private and non-serialized ones too. Unity copies only
				// serialized fields and leaves the rest at their initial values.
				var k = (Component)c.MemberwiseClone();
				k.gameObject = g; k._destroyed = false;
				if (k is MonoBehaviour m) m._awoken = m._started = m._live = false;
				g.components.Add(k); map[c] = k; made.Add(k);
			}
			foreach (var child in st.children) CloneTree(child.gameObject, map, made).transform.Attach(t);
			return g;
		}

		// Points every field (and List/array element) that refers into the original at its clone;
		// lists, arrays and [Serializable] data objects are copied so the clone owns its own.
		static void Remap(object obj, Dictionary<object, object> map, int depth)
		{
			for (var t = obj.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields)) {
					object v = f.GetValue(obj), n = Copy(v, map, depth);
					if (!ReferenceEquals(v, n)) f.SetValue(obj, n);
				}
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v is Delegate) return v;
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
			Type t = v.GetType();
			if (v is Array a) {
				Type et = t.GetElementType();
				if (a.Rank > 1 || et.IsValueType || et == typeof(string)) return a.Clone();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(Copy(x, map, depth));
				return nl;
			}
			if (depth < 8 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) {
				object n = Copier.Invoke(v, null);
				Remap(n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
