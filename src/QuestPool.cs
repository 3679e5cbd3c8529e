using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/** Stores all the possible Quests and creates or loads quest instances from them. */
[CreateAssetMenu(fileName = "ScoreQuest", menuName = "Chef Club/Quest Pool", order = 1000)]
public class QuestPool : ScriptableObject {

	[System.Serializable]
	public class DailyQuestSeason {

		/** Daily quests available to send to player. */
		public Quest[] Pool;

		/** The last day of the game during which this pool of quests will appear. */
		public int EndDay;
	}

	[SerializeField]
	private DailyQuestSeason[] dailyQuestSeasons;

	/** Mainline quests followed by mainline quests that loop for players that finish them all. */
    [SerializeField]
	private Quest[] mainlineQuests;

	/** How many of the last mainline quests loop for players that finish them all. */
    [SerializeField]
	private int mainlineQuestTailLength;

	/** Initialize a Quest by loading its state from storage. */
	private static Quest LoadQuest(string instanceId, Quest questPrefab, Persistence.ISave save) {
		Quest quest = questPrefab.Create(instanceId);
		quest.Load(save);
		return quest;
	}

	/** Initialize a Quest by saving a reference to it to storage. */
	private static Quest SaveNewQuest(string instanceId, Quest questPrefab, Persistence.ISave save) {
		save.SetString(Quest.GetKeyForInstanceId(Quest.PrefabNameFormat, instanceId), questPrefab.name);
		Quest quest = questPrefab.Create(instanceId);
		quest.Save(save);
		return quest;
	} 

	/// <summary>
	/// Searches every season, not only the current one. The first quest whose name matches wins.
	/// Returns null when nothing matches.
	/// </summary>
	public Quest GetDailyQuestPrefab(string name) {
		for (int index = 0; index < dailyQuestSeasons.Length; index++) {
			var pool = dailyQuestSeasons[index];
			for (int subIndex = 0; subIndex < pool.Pool.Length; subIndex++) {
				var quest = pool.Pool[subIndex];
				if (quest.name == name) {
					return quest;
				}
			}
		}

		return null;
	}

	/**
	 * Make a random new quest to replace the existing daily quest.
	 */
	private Quest GetRandomDailyQuestPrefab(Quest current, int currentDay) {
		// Chooses the first season whose EndDay is 0 or below, or currentDay or later. When none
		// qualifies, it falls back to the last season.
		int poolIndex = 0;
		for (; poolIndex < dailyQuestSeasons.Length - 1; poolIndex++) {
			var pool = dailyQuestSeasons[poolIndex];
			if (pool.EndDay <= 0 || pool.EndDay >= currentDay) {
				break;
			}
		}

		var allowablePool = dailyQuestSeasons[poolIndex];

		List<Quest> available = new List<Quest>();
		for (int index = 0; index < allowablePool.Pool.Length; index++) {
			Quest candidate = allowablePool.Pool[index];

			// Don't give the same quest twice
			if (current && candidate.name == current.name) {
				continue;
			}

			available.Add(candidate);
		}
	
		// When the only candidate was the current quest, the current quest is allowed again rather
		// than leaving the list empty.
		if (available.Count == 0) {
			available.AddRange(allowablePool.Pool);
		}

		// Unity's integer Range excludes its maximum, so the index always falls inside the list.
		int suggested = UnityEngine.Random.Range(0, available.Count);
		return available[suggested];
	}

	/**
	 * Load an existing daily quest.
	 */
	public Quest LoadDailyQuest(string instanceId, Persistence.ISave save) {
		// Returns null when the saved name is missing or no longer matches any pool quest, so the
		// caller must create a new quest.
		var questName = Persistence.GetString(Quest.GetKeyForInstanceId(Quest.PrefabNameFormat, instanceId), string.Empty);
		if (string.IsNullOrEmpty(questName)) {
			return null;
		}

		var questPrefab = GetDailyQuestPrefab(questName);
		if (!questPrefab) {
			return null;
		}

		return LoadQuest(instanceId, questPrefab, save);
	}

	/**
	 * Make a new daily quest.
	 */
	public Quest CreateNewDailyQuest(string instanceId, bool avoidSameType, int currentDay, Persistence.ISave save) {
		Quest currentQuest = null;
		if (avoidSameType) {
			// The previous quest's name is read before SaveNewQuest overwrites it.
			var currentQuestName = Persistence.GetString(Quest.GetKeyForInstanceId(Quest.PrefabNameFormat, instanceId), string.Empty);
			if (!string.IsNullOrEmpty(currentQuestName)) {
				currentQuest = GetDailyQuestPrefab(currentQuestName);
			}
		}
		Quest newDailyQuest = GetRandomDailyQuestPrefab(
			currentQuest,
			currentDay);
		return SaveNewQuest(instanceId, newDailyQuest, save);
	}

	/**
	 * Get the quest for the nth index support with iteration for quests between the last quest and the end of the mainline quests.
	 */
	private Quest GetMainlineQuestPrefab(int campaignProgress) {
		int index;
		if (campaignProgress < mainlineQuests.Length) {
			index = campaignProgress;
		} else {
			int iteration = campaignProgress - mainlineQuests.Length;
			// Loops over the last mainlineQuestTailLength quests. Example: 10 quests and a tail of
			// 3 make progress 12 map to index 7 + 2 = 9. A tail of 0 would divide by zero.
			index = mainlineQuests.Length - mainlineQuestTailLength + iteration % mainlineQuestTailLength;
		}
		return mainlineQuests[index];
	}

	/**
	 * Load existing mainline quest.
	 */
	public Quest LoadMainlineQuest(string instanceId, int campaignProgress, Persistence.ISave save) {
		var expectedName = Persistence.GetString(Quest.GetKeyForInstanceId(Quest.PrefabNameFormat, instanceId), string.Empty);
		var correctQuest = GetMainlineQuestPrefab(campaignProgress);
		// A mismatch between the saved name and the prefab expected for campaignProgress gives
		// null, so a stale save is discarded.
		if (correctQuest.name != expectedName) {
			return null;
		}

		return LoadQuest(instanceId, correctQuest, save);
	}

	/**
	 * Make new mainline quest.
	 */
	public Quest CreateNewMainlineQuest(string instanceId, int campaignProgress, Persistence.ISave save) {
		Quest newMainlineQuest = GetMainlineQuestPrefab(campaignProgress);
		return SaveNewQuest(instanceId, newMainlineQuest, save);
	}
}
