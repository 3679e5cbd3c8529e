using UnityEngine;

/// <summary>
/// An assist that marks the drops its shape sweeps over between BeginMarking and EndMarking, and
/// consumes them on FlushMarked.
/// </summary>
public interface IAssistMarking {
	void BeginMarking(Transform pivot, Collider2D colliderOverride = null);
	void EndMarking(Transform pivot);
	int FlushMarked();
}
