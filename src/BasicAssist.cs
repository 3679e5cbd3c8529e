/*
 * Assists keep one serialized settings entry per level; the inherited LevelIndex picks the entry,
 * which also supplies the cooldown.
 */
using UnityEngine;

public abstract class BasicAssist<LevelDataTy> : Assist where LevelDataTy : BasicAssistLevel {
    [SerializeField]
	private LevelDataTy[] levelDatas;
	
	public LevelDataTy GetLevelData (int levelIndex) {
		// Indices are clamped: with three entries, index 5 reads entry 2 and -1 reads entry 0.
		return levelDatas[Mathf.Clamp(levelIndex, 0, levelDatas.Length - 1)];
	}

	public LevelDataTy CurrentLevel {
        get { return GetLevelData(LevelIndex); }
	}

	public override float CooldownDuration {
		get {
			return GetLevelData(LevelIndex).CooldownDuration;
		}
	}
}

[System.Serializable]
public class BasicAssistLevel {
	public float CooldownDuration;
}
