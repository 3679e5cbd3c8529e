using System;
using UnityEngine;

/// <summary>
/// Work that ends once; yielding it in a coroutine waits for the end.
/// </summary>
public class EndPromise : CustomYieldInstruction {
	private bool isEnded;
	private Action didEnd;

	public override bool keepWaiting {
		get { return !isEnded; }
	}

	/// <summary>
	/// Called when the promise ends, at once if it already has.
	/// </summary>
	public EndPromise DidEnd(Action callback) {
		if (isEnded) {
			callback();
		} else {
			didEnd += callback;
		}
		return this;
	}

	public class Invokable : EndPromise {
		public void RaiseDidEnd() {
			if (isEnded) {
				return;
			}
			isEnded = true;
			var callbacks = didEnd;
			didEnd = null;
			if (callbacks != null) {
				callbacks();
			}
		}
	}
}
