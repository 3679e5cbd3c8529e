using UnityEngine;

/// <summary>
/// An assist that acts on the TriggerAction event of its splash.
/// </summary>
public interface IAssistTrigger {
	void Trigger(Transform pivot);
}
