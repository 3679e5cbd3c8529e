using System;
using System.Collections.Generic;
using UnityEngine;

public static class Hierarchy {
	/// <summary>
	/// Offers the event to every T on source's own object, then on each parent in turn; stops at the
	/// first handler that returns true.
	/// </summary>
	public static bool HandleEvent<T>(Component source, Func<T, bool> emit) where T : class {
		for (Transform node = source.transform; node != null; node = node.parent) {
			if (HandleEvent(node.GetComponents<T>(), emit)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Calls the handlers in order and stops at the first that returns true.
	/// </summary>
	public static bool HandleEvent<T>(IEnumerable<T> handlers, Func<T, bool> emit) {
		foreach (T handler in handlers) {
			if (emit(handler)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// By default the child keeps its local pose under the new parent.
	/// </summary>
	public static void ChangeParent(Component child, Component parent, bool worldPositionStays = false) {
		child.transform.SetParent(parent.transform, worldPositionStays);
	}
}
