using UnityEngine;

/// <summary>
/// One shared instance per type, set when the subclass calls Register from its own Awake; Shared is
/// null until then (callers test for it to defer work).
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T> {
	private static T shared;

	public static T Shared {
		get { return shared; }
	}

	protected void Register() {
		if (shared != null && shared != this) {
			Debug.LogWarningFormat(this, "Replacing the shared {0}", typeof(T).Name);
		}
		shared = (T)this;
	}

	private void OnDestroy() {
		if (shared == this) {
			shared = null;
		}
	}
}
