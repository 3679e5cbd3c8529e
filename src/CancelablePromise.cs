using System;
using UnityEngine;

/// <summary>
/// Work that ends once, either finished or cancelled. Cancel only asks: the work notices
/// IsCancelling (or overrides DidBeginCancelling) and raises the end itself. Yielding it in a
/// coroutine waits for the end.
/// </summary>
public class CancelablePromise : CustomYieldInstruction {
	private bool isEnded;
	private bool wasCancelled;
	private bool isCancelling;
	private Action<bool> didEnd;

	public bool IsCancelling {
		get { return isCancelling; }
	}

	public override bool keepWaiting {
		get { return !isEnded; }
	}

	public static bool IsRunning(CancelablePromise promise) {
		return promise != null && !promise.isEnded;
	}

	/// <summary>
	/// Cancels the promise held in the slot, then keeps and returns the new one.
	/// </summary>
	public static T UseSlot<T>(ref T slot, T promise) where T : CancelablePromise {
		if (slot != null) {
			slot.Cancel();
		}
		slot = promise;
		return promise;
	}

	/// <summary>
	/// Called with wasCancelled when the promise ends, at once if it already has.
	/// </summary>
	public CancelablePromise DidEnd(Action<bool> callback) {
		if (isEnded) {
			callback(wasCancelled);
		} else {
			didEnd += callback;
		}
		return this;
	}

	public void Cancel() {
		if (isEnded || isCancelling) {
			return;
		}
		isCancelling = true;
		DidBeginCancelling();
	}

	protected virtual void DidBeginCancelling() {
	}

	public class Invokable : CancelablePromise {
		public void RaiseDidEnd(bool wasCancelled) {
			if (isEnded) {
				return;
			}
			isEnded = true;
			this.wasCancelled = wasCancelled;
			var callbacks = didEnd;
			didEnd = null;
			if (callbacks != null) {
				callbacks(wasCancelled);
			}
		}
	}
}
