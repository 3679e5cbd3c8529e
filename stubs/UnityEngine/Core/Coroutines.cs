// Stand-in for the engine's coroutine and yield types: Coroutine, YieldInstruction, WaitForSeconds, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}

	/// <summary>A running routine; resumed by Engine each frame when what it waits on is over.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int frame = -1;
		object wait;
		float until;
		Coroutine waiter, inner;

		internal bool Ready => wait switch {
			WaitForSeconds _ => Time.time + 1e-5f >= until,
			Coroutine c => c.done,
			AsyncOperation a => a.isDone,
			_ => true
		};

		internal void Stop() { done = true; inner?.Stop(); }

		internal void Step() {
			frame = Engine.frame;
			while (!done) {
				bool more;
				try { more = routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (!more) {
					done = true;
					if (waiter != null && !waiter.done && waiter.wait == this) waiter.Step();
					return;
				}
				wait = routine.Current;
				switch (wait) {
					case WaitForSeconds w: until = Time.time + w.seconds; return;
					case Coroutine c: if (c.done) continue; c.waiter = this; return;
					case AsyncOperation a: if (a.isDone) continue; return;
					case IEnumerator e:
						inner = Engine.StartRoutine(owner, e, null);
						if (inner == null || inner.done) continue;
						wait = inner; inner.waiter = this; return;
					default: wait = null; return;
				}
			}
		}
	}
}
