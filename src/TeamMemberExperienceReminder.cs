/*
 * Shows a team member's current experience, read from the player's record rather than from the
 * arguments, and reveals the level-up label only when didLevelUp is true.
 */
#pragma warning disable 0649

using UnityEngine;
using TMPro;

[RequireComponent(typeof(TeamMemberView))]
public class TeamMemberExperienceReminder : MonoBehaviour {
  TeamMemberView teamMemberView;

  [SerializeField] ExperienceBar experienceBar = default;
  [SerializeField] TextMeshProUGUI levelUpText = default;

  protected void Awake() {
    teamMemberView = GetComponent<TeamMemberView>();
  }

  public void ChangeValues(Character character, int experienceGained, bool didLevelUp) {
    var record = Singleton<Player>.Shared.GetRecord(character);

    // The bar's span is the requirement at the record's current level.
    experienceBar.Snap(record.LevelIndex, record.Experience, Singleton<Player>.Shared.GetExperienceToLevelUpCharacter(record.LevelIndex));

    teamMemberView.ChangeCharacter(character);

    levelUpText.gameObject.SetActive(didLevelUp);
  }
}
