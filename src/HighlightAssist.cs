/*
 * Starts the chain highlighter's search on begin and ends the assist on the first update in which
 * the highlighter reports itself inactive.
 */
using UnityEngine;

public class HighlightAssist : BasicAssist<HighlightAssist.Level> {
	public override bool CanBlockPlayFinish { get { return true; } }

	[SerializeField]
	private ChainHighlighter highlighter;

	protected override void OnBegin () {
		base.OnBegin();
		highlighter.BeginSearching(null, -1f);
	}
	protected override void OnUpdate () {
		base.OnUpdate();

		if (!highlighter.IsActive) {
			End();
		}
	}

	[System.Serializable]
	public class Level : BasicAssistLevel {
	}
}
