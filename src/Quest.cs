using UnityEngine;

/** A task to do for player benefit. */
public abstract class Quest : ScriptableObject {

	/// <summary>
	/// Save keys take the form "Quest.{instanceId}." followed by a suffix, for example
	/// "Quest.daily0.Progress".
	/// </summary>
	public const string KeyPrefix = "Quest.{0}.";
	public const string PrefabNameFormat = "PrefabName";
	public const string ProgressKeyFormat = "Progress";
	public const string IsRewardClaimedKeyFormat = "IsRewardClaimed";

	/** A name that identifies this quest instance from other quest instances. */
	private string instanceId;

	/** How much progress has the player made towards completing this quest? */
	private int progress;

	/** Has the player claimed a reward for completing this quest? */
	private bool isRewardClaimed;

	/** A message displayed to the player when this quest is completed. */
    [SerializeField]
	private Letter completionLetter;

	/** The reward that the player gets for completing this quest. */
    [SerializeField]
	private EconomyAmount reward;

	/** As progress on this quest approaches this number the quest is considered complete. */
    [SerializeField]
	private int targetAmount;

	/** Does progress accumulate across plays instead of being replaced? */
    [SerializeField]
	private bool isIncremental;

	/** What can the player do to progress towards this quest? */
	public abstract string GetDescription();

	/** A delegate type that defines how progress gained events work. */
	public delegate void ProgressGainedDelegate(int progress);

	/** A delegate type that defines how progress gained events work. */
	public event ProgressGainedDelegate ProgressGained;

	/** A delegate type that defines how reward claimed events work. */
	public delegate void RewardClaimedDelegate();

	/** A delegate type that defines how reward claimed events work. */
	public event RewardClaimedDelegate RewardClaimed;

	/** A name that identifies this quest instance from other quest instances. */
	public string InstanceId {
		get {
			return instanceId;
		}
	}

	/** How much progress has the player made towards completing this quest? */
	public int Progress {
		get {
			return progress;
		}
	}

	/** Has the player claimed a reward for completing this quest? */
	public bool IsRewardClaimed {
		get {
			return isRewardClaimed;
		}
	}

	/** The reward that the player gets for completing this quest. */
	public EconomyAmount Reward {
		get {
			return reward;
		}
	}

	/** The current progress and reward state of this quest. */
	public QuestStatus Status {
		get {
			return new QuestStatus {
				Progress = progress,
				RewardClaimed = isRewardClaimed
			};
		}
	}

	/** As progress on this quest approaches this number the quest is considered complete. */
	public int TargetAmount {
		get {
			return targetAmount;
		}
	}

	/** Does progress accumulate across plays instead of being replaced? */
	public bool IsIncremental {
		get {
			return isIncremental;
		}
	}

	protected string TimelineSuffix {
		get {
			return isIncremental ? "" : " in a game";
		}
	}

	/** Create a copy of this Quest Prefab for a certain Ledger index. */
	public Quest Create(string instanceId) {
		// Instantiate appends "(Clone)" to the name, so the prefab name is restored because
		// lookups match quests by name.
		Quest instance = Instantiate(this);
		instance.name = name;
		instance.instanceId = instanceId;

		return instance;
	}

	/** Load saved state of a quest from a save file. */
	public virtual void Load(Persistence.ISave save) {
		// A stored negative value is clamped to 0. Calling CheckRewards here pays any reward that
		// was earned but not yet marked claimed.
		progress = Mathf.Max(Persistence.GetInt(GetKey(ProgressKeyFormat), 0), 0);
		isRewardClaimed = Persistence.GetBool(GetKey(IsRewardClaimedKeyFormat), false);
		CheckRewards(save);
	}

	/** Save current state of a quest to a save file. */
	public virtual void Save(Persistence.ISave save) {
		save.SetInt(GetKey(ProgressKeyFormat), progress);
		save.SetBool(GetKey(IsRewardClaimedKeyFormat), isRewardClaimed);
	}

	protected string GetKey(string keyFormat, params object[] parameters) {
		return string.Format(KeyPrefix, instanceId) + string.Format(keyFormat, parameters);
	}

	public static string GetKeyForInstanceId(string keyFormat, string instanceId, params object[] parameters) {
		return string.Format(KeyPrefix, instanceId) + string.Format(keyFormat, parameters);
	}

	/** Respond to results from a play by advancing towards completion of this quest. */
	public QuestResult ConsumePlayResult(PlayRecord playRecord, PlayResult playResult, Persistence.ISave save) {
		return ProcessProgress(GetProgressByPlay(playRecord, playResult), save);
	}

	/** Respond to results from an unjar by advancing towards completion of this quest. */
	public QuestResult ConsumeUnjarResult(Market.JarBuyResult unjarResult, Persistence.ISave save) {
		return ProcessProgress(GetProgressByUnjar(unjarResult), save);
	}

	/** Respond to a level cap increase by advancing towards completion of this quest. */
	public QuestResult ConsumeLevelCapIncreaseResult(CharacterRecord characterRecord, Persistence.ISave save) {
		return ProcessProgress(GetProgressByLevelCapIncrease(characterRecord), save);
	}

	/// <summary>
	/// A null or non-positive gain leaves progress unchanged. An incremental quest adds the gain;
	/// any other quest replaces progress with it, even when the new value is lower.
	/// </summary>
	QuestResult ProcessProgress(int? progressGained, Persistence.ISave save) {
		if (progressGained.HasValue && progressGained.Value > 0) {
			if (isIncremental) {
				progress += progressGained.Value;
			} else {
				progress = progressGained.Value;
			}
			// Progress is written right away so a later crash cannot lose it.
			save.SetInt(GetKey(ProgressKeyFormat), progress);
			Debug.LogFormat(this, "Gained {0} progress towards {1}({2})", progressGained, this, instanceId);

            if (ProgressGained != null) {
                ProgressGained(progress);
            }
        }

		return new QuestResult {
			Rewards = CheckRewards(save)
		};
    }
    /// <summary>
    /// Pays the reward at most once. The reward is paid before the claimed flag is saved, so a
    /// failure between these steps could pay it again on the next load.
    /// </summary>
    QuestRewardsResult CheckRewards(Persistence.ISave save) {
		bool rewardClaimed = false;

		// This quest just finished
		if (!isRewardClaimed && progress >= targetAmount) {
			Debug.LogFormat(this, "Claiming reward for {0} ({1})", this, instanceId);
			rewardClaimed = true;

			if (reward.Count > 0) {
				Player.Shared.Gain(reward, Player.EconomyEvents.QuestReward, save);
			}

			isRewardClaimed = true;
			save.SetBool(GetKey(IsRewardClaimedKeyFormat), isRewardClaimed);

			if (RewardClaimed != null) {
				RewardClaimed();
			}

			Analytics.ReportQuestCompleted(this);
		}

		// Mail content is built on every call, whether or not a reward was claimed. The caller
		// should check RewardClaimed.
		return new QuestRewardsResult {
			RewardMailContent = MailContent.Create(reward, completionLetter),
			RewardClaimed = rewardClaimed
		};
	}

	/** A delta to apply to this quest based on the player's initial game data. */
	protected virtual int GetInitialProgress() {
		return 0;
	}

	/** A delta to apply to this quest based on the activities the player did in a play. */
	protected virtual int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		return 0;
	}

	/** A delta to apply to this quest based on the results of a Sweepstakes unjar. */
	protected virtual int? GetProgressByUnjar(Market.JarBuyResult unjarResult) {
		return 0;
	}

	/** A delta to apply to this quest based on a character's level cap increase. */
	protected virtual int? GetProgressByLevelCapIncrease(CharacterRecord characterRecord) {
		return 0;
	}
}
