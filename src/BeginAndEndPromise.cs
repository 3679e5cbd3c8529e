using System;
using UnityEngine;

/// <summary>
/// Queued work that begins later and then ends; yielding it in a coroutine waits for the end.
/// </summary>
public class BeginAndEndPromise : CustomYieldInstruction {
	private bool isBegun;
	private bool isEnded;
	private Action didBegin;
	private Action didEnd;

	public override bool keepWaiting {
		get { return !isEnded; }
	}

	/// <summary>
	/// Called when the work begins, at once if it already has.
	/// </summary>
	public BeginAndEndPromise DidBegin(Action callback) {
		if (isBegun) {
			callback();
		} else {
			didBegin += callback;
		}
		return this;
	}

	/// <summary>
	/// Called when the work ends, at once if it already has.
	/// </summary>
	public BeginAndEndPromise DidEnd(Action callback) {
		if (isEnded) {
			callback();
		} else {
			didEnd += callback;
		}
		return this;
	}

	public class Invokable : BeginAndEndPromise {
		public void RaiseDidBegin() {
			if (isBegun) {
				return;
			}
			isBegun = true;
			var callbacks = didBegin;
			didBegin = null;
			if (callbacks != null) {
				callbacks();
			}
		}

		public void RaiseDidEnd() {
			if (isEnded) {
				return;
			}
			RaiseDidBegin();
			isEnded = true;
			var callbacks = didEnd;
			didEnd = null;
			if (callbacks != null) {
				callbacks();
			}
		}
	}
}
