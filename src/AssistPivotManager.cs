using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one assist pivot, with its doll, per character that has used an assist this run.
/// </summary>
public class AssistPivotManager : MonoBehaviour {
	[SerializeField]
	private AssistPivot pivotPrefab;

	private List<AssistPivot> pivots = new List<AssistPivot>();

	public bool IsRunning {
		get {
			for (int i = 0; i < pivots.Count; i++) {
				if (pivots[i].IsRunning)
					return true;
			}
			return false;
		}
	}

	public AssistPivot GetAssistPivot(Character character) {
		for (int i = 0; i < pivots.Count; i++) {
			if (pivots[i].Character == character)
				return pivots[i];
		}

		AssistPivot pivot = Instantiate(pivotPrefab);
		Hierarchy.ChangeParent(pivot, this);
		pivot.ChangeCharacter(character);
		pivot.gameObject.SetActive(false);
		pivots.Add(pivot);
		return pivot;
	}

	public void Cleanup() {
		for (int i = 0; i < pivots.Count; i++)
			Destroy(pivots[i].gameObject);
		pivots.Clear();
	}
}
