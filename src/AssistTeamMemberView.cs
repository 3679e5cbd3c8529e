using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team member's assist button during a run: shows the character's doll, greys out while its assist
/// runs or cools down, and asks Play to activate the assist when pressed.
/// </summary>
public class AssistTeamMemberView : MonoBehaviour, BasicButton.IClickHandler {
	[SerializeField]
	private TeamMemberView teamMemberView;
	[SerializeField]
	private BasicButton button;
	[SerializeField]
	private Image cooldownOverlay;

	private int index;
	private Assist assist;

	public Doll Doll { get { return teamMemberView.Doll; } }

	public void ChangeCharacter(int index, Character character, Assist assist) {
		this.index = index;
		this.assist = assist;
		teamMemberView.ChangeCharacter(character);
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source != button)
			return false;
		Singleton<Play>.Shared.OnAssistButtonPressed(index);
		return true;
	}

	protected void Update() {
		cooldownOverlay.enabled = assist != null && !assist.IsReady;
	}
}
