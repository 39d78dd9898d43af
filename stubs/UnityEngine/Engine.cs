// Stand-in for the engine (no rendering, physics or assets): the frame loop the host calls, scenes and messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		// Exceptions thrown by scripts: printed, and the frame goes on, as in the engine.
		public static readonly List<Exception> Errors = new();

		internal class Invocation { internal MonoBehaviour owner; internal string name; internal double at; }

		static readonly List<(string name, Action build)> scenes = new();
		internal static readonly List<GameObject> objects = new();
		internal static readonly List<Object> doomed = new();
		internal static readonly List<Coroutine> routines = new();
		internal static readonly List<Invocation> invokes = new();
		internal static bool building;
		internal static int pendingLevel = -1, frame;
		internal static double time, levelStart;

		// The index of a scene is its order of registration (0 = first).
		public static void RegisterScene(string name, Action build)
		{
			int i = SceneIndex(name);
			if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
		}
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
		internal static int SceneCount => scenes.Count;

		// Destroys every root object, runs the builder, then wakes (Awake, OnEnable) what it made.
		public static void LoadScene(string name)
		{
			int i = SceneIndex(name);
			if (i < 0) throw new ArgumentException("No scene registered as " + name);
			Load(i);
		}
		static void Load(int index)
		{
			foreach (var g in objects.Where(o => o.transform.parent == null).ToList()) Kill(g);
			levelStart = time;
			Application.loadedLevelName = scenes[index].name;
			building = true;
			try { scenes[index].build(); } finally { building = false; }
			foreach (var g in objects.ToArray()) foreach (var c in g.components.ToArray()) Sync(c);
		}

		// Makes an object a template outside the scene, like an asset: it does not run, is not
		// found and outlives scene loads; Instantiate makes live copies of it.
		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.Attach(null);
			foreach (var t in go.GetComponentsInChildren<Transform>(true)) { t.gameObject.inScene = false; objects.Remove(t.gameObject); }
			Refresh(go);
			return go;
		}

		// One frame: Start, Update, FixedUpdate, coroutines, Invoke timers, time, then
		// destroyed objects removed and a pending level loaded.
		public static void Step()
		{
			frame++;
			Input.BeginFrame();
			for (int pass = 0; pass < 100; pass++) {
				var fresh = Behaviours().Where(m => m._live && !m._started).ToList();
				if (fresh.Count == 0) break;
				foreach (var m in fresh) if (m._live && !m._started) { m._started = true; Message(m, "Start", false, null); }
			}
			var running = Behaviours().Where(m => m._started).ToList();
			foreach (var m in running) if (m._live) Message(m, "Update", false, null);
			foreach (var m in running) if (m._live) Message(m, "FixedUpdate", false, null);
			foreach (var co in routines.ToArray()) if (!co.done && co.Ready) co.Advance();
			routines.RemoveAll(c => c.done);
			foreach (var inv in invokes.ToArray()) {
				if (time + 1e-5 < inv.at || !invokes.Remove(inv)) continue;
				Message(inv.owner, inv.name, false, null);
			}
			time += FrameTime;
			for (int pass = 0; pass < 10 && doomed.Count > 0; pass++) {
				var d = doomed.ToArray();
				doomed.Clear();
				foreach (var o in d) Kill(o);
			}
			if (pendingLevel >= 0) { int l = pendingLevel; pendingLevel = -1; Load(l); }
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); i < n; i++) Step();
		}

		// Forgets all objects, scenes, pending work, time and input.
		public static void Reset()
		{
			foreach (var g in objects) { g._destroyed = true; g.components.ForEach(c => c._destroyed = true); }
			objects.Clear(); scenes.Clear(); doomed.Clear(); routines.Clear(); invokes.Clear(); Errors.Clear();
			Resources.cache.Clear();
			building = false; pendingLevel = -1; frame = 0; time = levelStart = 0;
			Input.Clear();
			Application.isQuitting = false;
			Application.loadedLevelName = null;
			Social.Active = null;
		}

		static IEnumerable<MonoBehaviour> Behaviours() => objects.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Debug.LogError(e);
		}

		// Brings a component in line with its object: Awake when first active (after the builder
		// while a scene is built), then OnEnable/OnDisable as it turns on and off; an inactive
		// object's coroutines stop.
		internal static void Sync(Component c)
		{
			if (c is not MonoBehaviour m || c._destroyed) return;
			if (!c.gameObject.activeInHierarchy) {
				if (m._live) { m._live = false; Message(m, "OnDisable", false, null); }
				m.StopAllCoroutines();
				return;
			}
			if (building) return;
			if (!m._awoken) { m._awoken = true; Message(m, "Awake", false, null); }
			bool on = m.enabled && c.gameObject.activeInHierarchy && !c._destroyed;
			if (on != m._live) { m._live = on; Message(m, on ? "OnEnable" : "OnDisable", false, null); }
		}

		internal static void Refresh(GameObject g)
		{
			foreach (var c in g.components.ToArray()) Sync(c);
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Kill(Object o)
		{
			if (o is null || o._destroyed) return;
			if (o is GameObject g) { g.transform.Attach(null); KillTree(g); }
			else if (o is Transform) Debug.LogWarning("Can't destroy the Transform of " + o.name + "; destroy its GameObject");
			else if (o is Component c) { KillComponent(c); c.gameObject?.components.RemoveAll(x => ReferenceEquals(x, c)); }
			else o._destroyed = true;
		}
		static void KillTree(GameObject g)
		{
			foreach (var t in g.transform.children.ToArray()) KillTree(t.gameObject);
			foreach (var c in g.components.ToArray()) KillComponent(c);
			objects.RemoveAll(x => ReferenceEquals(x, g));
			g._destroyed = true;
		}
		static void KillComponent(Component c)
		{
			if (c is MonoBehaviour m) {
				if (m._live) { m._live = false; Message(m, "OnDisable", false, null); }
				if (m._awoken) Message(m, "OnDestroy", false, null);
				m.StopAllCoroutines();
				m.CancelInvoke();
			}
			c._destroyed = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new();

		// Methods of that name with at most one parameter, private ones too, most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out var found)) {
				var l = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					l.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1));
				methods[(type, name)] = found = l.ToArray();
			}
			return found;
		}

		// With an argument a one-parameter method that takes it comes first; without, one with none.
		static MethodInfo Find(Type type, string name, bool hasArg, object arg)
		{
			MethodInfo none = null, one = null, exact = null;
			foreach (var mi in Methods(type, name)) {
				var ps = mi.GetParameters();
				if (ps.Length == 0) none ??= mi;
				else if (!hasArg || Fits(ps[0].ParameterType, arg)) {
					one ??= mi;
					if (hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) exact ??= mi;
				}
			}
			// As the engine: an argument of another type goes to the overload without one (an int
			// sent to Stash()/Stash(bool) calls Stash()); it is converted only when there is none.
			return hasArg ? exact ?? none ?? one : none ?? one;
		}
		static bool Fits(Type p, object v) => v == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null
			: p.IsInstanceOfType(v) || (p.IsPrimitive && v is IConvertible && v is not string);

		// Calls the method by name; a missing argument is the parameter's default. A returned
		// IEnumerator runs as a coroutine. False when the component is no script or has no such method.
		internal static bool Message(Component c, string name, bool hasArg, object arg)
		{
			var mi = c is MonoBehaviour ? Find(c.GetType(), name, hasArg, arg) : null;
			if (mi == null) return false;
			object[] args = null;
			var ps = mi.GetParameters();
			if (ps.Length == 1) {
				Type p = ps[0].ParameterType;
				object v = hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : p.IsValueType ? Activator.CreateInstance(p) : null;
				args = new[] { v == null || p.IsInstanceOfType(v) ? v : Convert.ChangeType(v, p) };
			}
			try {
				if (mi.Invoke(c, args) is IEnumerator e && c is MonoBehaviour m) m.StartCoroutine(e);
			} catch (Exception e) {
				Report(e);
			}
			return true;
		}
	}
}
