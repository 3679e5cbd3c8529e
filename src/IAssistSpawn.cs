using UnityEngine;

/// <summary>
/// An assist that launches a drop on each TriggerDrop event of its splash.
/// </summary>
public interface IAssistSpawn {
	void Spawn(Transform pivot);
}
