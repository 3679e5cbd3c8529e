using System;
using UnityEngine;

/// <summary>
/// An outcome that resolves once, as success or failure; later raises are ignored. Yielding it in
/// a coroutine waits for the outcome.
/// </summary>
public class ResolvePromise : CustomYieldInstruction {
	private bool isResolved;
	private bool isSuccess;
	private Action<bool> didResolve;

	public override bool keepWaiting {
		get { return !isResolved; }
	}

	/// <summary>
	/// Called with isSuccess when the promise resolves, at once if it already has.
	/// </summary>
	public ResolvePromise DidResolve(Action<bool> callback) {
		if (isResolved) {
			callback(isSuccess);
		} else {
			didResolve += callback;
		}
		return this;
	}

	public class Invokable : ResolvePromise {
		public void RaiseDidResolve(bool isSuccess) {
			if (isResolved) {
				return;
			}
			isResolved = true;
			this.isSuccess = isSuccess;
			var callbacks = didResolve;
			didResolve = null;
			if (callbacks != null) {
				callbacks(isSuccess);
			}
		}
	}
}
