/*
 * On begin, selects random drops up to the level's DropCount, consumes them at once and ends
 * immediately; when a pop effect prefab is set, the drops are kept unreleased and handed to that
 * effect.
 */
using UnityEngine;

public class ConsumeSomeAssist : BasicAssist<ConsumeSomeAssist.Level> {
	[SerializeField]
	private AssistPop dropPopEffectPrefab;

	public override bool CanBlockPlayFinish { get { return true; } }

	protected override void OnBegin () {
		Play play = Play.Shared;
		Drop[] drops = Assist.SelectRandomDrops(CurrentLevel.DropCount);

		play.ConsumeDrops(drops, new Play.ConsumeDropsInfo { IsAssisted = true, DontReleaseDrops = dropPopEffectPrefab != null });

		if (dropPopEffectPrefab != null && drops.Length > 0) {
			AssistPop dropPopEffect = Instantiate(dropPopEffectPrefab);
			dropPopEffect.Initialise(drops);
		}

		End();
	}

	[System.Serializable]
	public class Level : BasicAssistLevel {
		public int DropCount;
	}
}
