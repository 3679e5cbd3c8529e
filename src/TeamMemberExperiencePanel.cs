/*
 * Shows one team member's experience on the results screen. Begin or BeginCapped set the portrait,
 * name, rarity styling, description and a snapped experience bar. AnimateTo later drives the bar
 * to end values and refreshes the description on each level-up. The description is a format string
 * captured from the text in Awake, so Awake must run before Begin.
 */
#pragma warning disable 0649

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TeamMemberView))]
public class TeamMemberExperiencePanel : MonoBehaviour {
  TeamMemberView teamMemberView;

  [SerializeField] ExperienceBar experienceBar = default;
  [SerializeField] TextMeshProUGUI descriptionText = default;
  [SerializeField] Graphic portraitBorder = default;
  [SerializeField] BadgeSlam scannedBadge = default;
  [SerializeField] TextMeshProUGUI characterName = default;

  Character character;

  /// <summary>
  /// Last level and experience applied; AnimateTo sets them to the end values before animating.
  /// </summary>
  int experience;
  int levelIndex;
  string descriptionFormat;

  protected void Awake() {
    teamMemberView = GetComponent<TeamMemberView>();

    descriptionFormat = descriptionText.text;
  }

  public void Begin(Character character, int levelIndex, int experience) {
    this.character = character;

    teamMemberView.ChangeCharacter(character);

    experienceBar.Snap(levelIndex, experience, Singleton<Player>.Shared.GetExperienceToLevelUpCharacter(levelIndex));

    this.experience = experience;
    this.levelIndex = levelIndex;

    // Fills the captured format with the character's score per 100 at this level.
    descriptionText.text = string.Format(descriptionFormat, Formatting.ScorePer100Format(character.GetScorePer100(levelIndex)));

    portraitBorder.color = character.Rarity.RarityColor;

    scannedBadge.gameObject.SetActive(false);

    characterName.text = character.DisplayName;
    characterName.fontSharedMaterial = character.Rarity.NameFontMaterial;
  }

  /// <summary>
  /// For a level at its maximum: the same setup without an experience value, with the bar snapped
  /// to its max at that level.
  /// </summary>
  public void BeginCapped(Character character, int levelIndex) {
    Begin(character, levelIndex);
    experienceBar.SnapToMax(levelIndex);
  }

  void Begin(Character character, int levelIndex) {
    this.character = character;

    teamMemberView.ChangeCharacter(character);

    this.levelIndex = levelIndex;

    descriptionText.text = string.Format(descriptionFormat, Formatting.ScorePer100Format(character.GetScorePer100(levelIndex)));

    portraitBorder.color = character.Rarity.RarityColor;

    scannedBadge.gameObject.SetActive(false);

    characterName.text = character.DisplayName;
    characterName.fontSharedMaterial = character.Rarity.NameFontMaterial;
  }

  public IEnumerator AnimateTo(ExperienceGainResult result, int endLevel, int endExperience, bool isScanned, ExperienceBar.GetExperienceRequiredDelegate getExperienceRequired) {
    experience = endExperience;
    this.levelIndex = endLevel;

    var yields = new List<YieldInstruction>();

    // On each level-up the doll is marked ready to assist and the description shows the new
    // level's score.
    yields.Add(StartCoroutine(experienceBar.AnimateTo(result, endLevel, endExperience, getExperienceRequired, levelUpCallback: delegate (int levelIndex) {
      teamMemberView.Doll.ChangeIsReadyToAssist(true);

      descriptionText.text = string.Format(descriptionFormat, Formatting.ScorePer100Format(character.GetScorePer100(levelIndex)));
    })));

    for (var i = 0; i < yields.Count; ++i) {
      yield return yields[i];
    }
  }

  /// <summary>
  /// Shows the badge and waits until its slam reports the end.
  /// </summary>
  public IEnumerator AnimateBadgeSlam() {
    var isPlaying = true;

    scannedBadge.gameObject.SetActive(true);

    scannedBadge.Play().DidEnd(delegate { isPlaying = false; });

    while (isPlaying) {
      yield return null;
    }
  }
}
