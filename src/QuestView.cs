using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// One quest: what to do, progress toward its target, its reward and whether that was claimed.
/// </summary>
public class QuestView : MonoBehaviour {
	[SerializeField] TextMeshProUGUI titleText;
	[SerializeField] TextMeshProUGUI descriptionText;
	[SerializeField] ProgressBar progressBar;
	[SerializeField] EconomyAmountStatus reward;
	[SerializeField] GameObject claimedMark;
	[SerializeField] float progressRate = 1f;

	/// <summary>
	/// A null status shows the quest as it stands now.
	/// </summary>
	public void Change(Quest quest, QuestStatus status, bool isMainline) {
		status = status ?? quest.Status;
		titleText.text = isMainline ? "Quest" : "Daily Quest";
		descriptionText.text = quest.GetDescription();
		progressBar.Snap(status.Progress, quest.TargetAmount);
		reward.Change(quest.Reward);
		claimedMark.SetActive(status.RewardClaimed);
	}

	public IEnumerator AnimateTo(QuestStatus target) {
		yield return StartCoroutine(progressBar.AnimateTo(target.Progress, progressRate));
		claimedMark.SetActive(target.RewardClaimed);
	}
}
