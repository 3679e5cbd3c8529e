using System;
using UnityEngine;

public static class MobileOS {
	public static string VersionString {
		get { return Application.version; }
	}

	/// <summary>
	/// The engine here has no native alert, so the dialog is logged and answered at once with its
	/// only (first) option.
	/// </summary>
	public static void ShowNativeDialog(string title, string message, string button, Action onDismiss) {
		Debug.LogFormat("Native dialog: {0}: {1} [{2}]", title, message, button);
		onDismiss();
	}
}
