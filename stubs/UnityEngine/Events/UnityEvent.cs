// Stand-in for UnityEngine.Events: callbacks that code and the host attach with AddListener and fire with Invoke.
using System;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Serializable so a cloned object gets its own event, without the runtime listeners.
	[Serializable]
	public class UnityEvent {
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}

	[Serializable]
	public class UnityEvent<T0> {
		UnityAction<T0> calls;
		public void AddListener(UnityAction<T0> call) => calls += call;
		public void Invoke(T0 arg0) => calls?.Invoke(arg0);
	}
}
