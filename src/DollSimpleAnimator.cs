using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blends the tint of dolls over time; a new push for a doll replaces its running blend.
/// </summary>
public class DollSimpleAnimator : MonoBehaviour {
	[Serializable]
	public struct State {
		public Color Tint;
	}

	private class Tween {
		public Doll Doll;
		public Color From;
		public Color To;
		public float StartTime;
		public float Duration;
	}

	[SerializeField]
	private State defaultState = new State { Tint = Color.white };
	public State DefaultState { get { return defaultState; } }

	private List<Tween> tweens = new List<Tween>();

	/// <summary>
	/// Blends from the doll's current tint; a zero duration applies at once.
	/// </summary>
	public void Push_Tint(Doll doll, Color tint, float duration) {
		tweens.RemoveAll(t => t.Doll == doll);
		if (duration <= 0f) {
			doll.Tint = tint;
			return;
		}
		tweens.Add(new Tween { Doll = doll, From = doll.Tint, To = tint, StartTime = Time.time, Duration = duration });
	}

	public void RestoreDefaults(Doll doll) {
		Push_Tint(doll, defaultState.Tint, 0f);
	}

	public void Discard() {
		tweens.Clear();
	}

	protected void LateUpdate() {
		for (int i = 0; i < tweens.Count; i++) {
			Tween tween = tweens[i];
			if (!tween.Doll) {
				tweens.RemoveAt(i--);
				continue;
			}
			float t = Mathf.Clamp01((Time.time - tween.StartTime) / tween.Duration);
			tween.Doll.Tint = Color.Lerp(tween.From, tween.To, t);
			if (t >= 1f)
				tweens.RemoveAt(i--);
		}
	}
}
