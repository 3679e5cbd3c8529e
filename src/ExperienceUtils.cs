using System;
using System.Collections.Generic;

public static class ExperienceUtils {

	/// <summary>
	/// Adds experience and turns every full requirement into a level, up to levelIndexMax. At the
	/// maximum level experience is dropped. Gaining 0 applies experience stored earlier.
	/// </summary>
	public static ExperienceGainResult GainExperience(int amount, ref int experience, ref int levelIndex, int levelIndexMax, Func<int, int> getExperienceToLevelUp) {
		int exp = experience + Math.Max(amount, 0);
		int level = levelIndex;
		var perLevel = new List<int>();
		int required;
		// A requirement of 0 or less would never run out, so it stops levelling.
		while (level < levelIndexMax && (required = getExperienceToLevelUp(level)) > 0 && exp >= required) {
			perLevel.Add(required - (perLevel.Count == 0 ? experience : 0));
			exp -= required;
			level++;
		}
		if (level >= levelIndexMax) {
			exp = 0;
		}
		perLevel.Add(perLevel.Count == 0 ? exp - experience : exp);

		int gained = 0;
		foreach (int segment in perLevel) {
			gained += segment;
		}
		var result = new ExperienceGainResult {
			DidChange = exp != experience || level != levelIndex,
			LevelsGained = level - levelIndex,
			ExperienceGained = gained,
			ExperienceGainedPerLevel = perLevel.ToArray(),
			DidHitCap = level >= levelIndexMax
		};
		experience = exp;
		levelIndex = level;
		return result;
	}
}
