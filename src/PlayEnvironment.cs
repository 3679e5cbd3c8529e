using UnityEngine;

/// <summary>
/// The scenery of the board, shown for a run and hidden after it.
/// </summary>
public class PlayEnvironment : MonoBehaviour {
	[SerializeField]
	private GameObject[] elements;
	[SerializeField]
	private Animator animator;

	public void ChangeElementVisibility(bool visible) {
		for (int i = 0; i < elements.Length; i++)
			elements[i].SetActive(visible);
		animator.SetBool(EnvironmentAnimatorIDs.BowlDropId, visible);
		animator.SetBool(EnvironmentAnimatorIDs.ClearId, !visible);
	}
}
