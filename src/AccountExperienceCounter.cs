using UnityEngine;

/// <summary>
/// The shared account level and experience toward the next level.
/// </summary>
public class AccountExperienceCounter : MonoBehaviour {
	[SerializeField] ExperienceBar experienceBar;

	protected void Start() {
		var player = Singleton<Player>.Shared;
		player.ExperienceChanged += delegate { Refresh(); };
		player.LeveledUp += delegate { Refresh(); };
		Refresh();
	}

	/// <summary>
	/// Nothing on the counter takes taps, so only active applies.
	/// </summary>
	public void SetActivation(bool active, bool interactable) {
		gameObject.SetActive(active);
	}

	void Refresh() {
		var player = Singleton<Player>.Shared;
		experienceBar.Snap(player.AccountLevelIndex, player.AccountExperience, player.GetExperienceToLevelUpAccount());
	}
}
