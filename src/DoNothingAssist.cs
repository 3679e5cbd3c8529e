/*
 * An assist that ends as soon as it begins and only contributes a serialized cooldown.
 */
using UnityEngine;

public class DoNothingAssist : Assist {
	public override bool CanBlockPlayFinish { get { return false; } }

	[SerializeField]
	private float cooldownDuration;

	public override float CooldownDuration {
		get { return cooldownDuration; }
	}

	protected override void OnBegin () {
		End();
	}
}
