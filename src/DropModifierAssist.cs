/*
 * A timed assist that asks Play for a drop type override on begin and removes it on end. It ends
 * itself once the serialized duration has counted down by frame time, and it does not pause time.
 */
using UnityEngine;

public class DropModifierAssist : BasicAssist<HighlightAssist.Level>, IAssistManaged, IAssistTrigger {
	public override bool CanBlockPlayFinish { get { return true; } }
	public override bool PausesTime { get { return false; } }

	float durationRemaining;

	[SerializeField]
	private int overrideTypeId = -1;
	[SerializeField]
	private float duration = 10f;
	[SerializeField]
	private Color tintColor = Color.red;

	[SerializeField]
	private float tintInDuration = 0.5f;
	[SerializeField]
	private float tintOutDuration = 0.5f;

	int typeId = -1;
	ColorStack.Instance tintInstance;

	protected override void OnBegin () {
		typeId = Play.Shared.CreateDropTypeOverride(overrideTypeId);

		durationRemaining = duration;
		
		base.OnBegin();
	}
	protected override void OnUpdate () {
		durationRemaining -= Time.deltaTime;
		if (durationRemaining <= 0f) {
			End();
		}
		
		base.OnUpdate();
	}
	protected override void OnEnd () {
		Play.Shared.RemoveDropTypeOverride(ref typeId);
		tintInstance = null;

		base.OnEnd();
	}
	void IAssistManaged.End () {
	}

	public void Trigger (Transform pivot) {
		// Shows a buff timer for the full serialized duration, regardless of the time left; the
		// pivot is not used.
		PlayMenu.Shared.ShowBuffTimer(duration, TimerViewBuff.BuffIcon.rainbow);
	}

	[System.Serializable]
	public class Level : BasicAssistLevel {}
}
