// Stand-in for the engine (no rendering, physics or assets): behaviours, coroutines, Invoke and script attributes.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled {
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (gameObject != null) Engine.Sync(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// _awoken: Awake called; _live: OnEnable called and OnDisable not since; _started: Start called.
		internal bool _awoken, _started, _live;

		// Runs the routine at once up to its first yield; refused while the object is inactive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			if (gameObject == null || !gameObject.activeInHierarchy) {
				Debug.LogWarning("Coroutine couldn't be started because " + name + " is inactive");
				co.done = true;
				return co;
			}
			Engine.routines.Add(co);
			co.Advance();
			return co;
		}
		public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == this) c.done = true; }

		public void Invoke(string methodName, float time) =>
			Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, at = Engine.time + time });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine; yielding it waits until it ends. Yielding null or anything else waits a frame.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;

		internal bool Ready => frame < Engine.frame && wait switch {
			WaitForSeconds => Engine.time + 1e-5 >= until,
			Coroutine c => c.done,
			WWW w => w.WaitDone(),
			_ => true
		};

		internal void Advance()
		{
			try {
				if (!routine.MoveNext()) { done = true; return; }
			} catch (Exception e) {
				done = true;
				Engine.Report(e);
				return;
			}
			frame = Engine.frame;
			wait = routine.Current;
			if (wait is WaitForSeconds s) until = Engine.time + s.seconds;
			else if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
