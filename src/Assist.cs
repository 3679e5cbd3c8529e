using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A team member's assist. Activate runs it until End, which starts its cooldown; an assist driven by
/// the splash animation (IAssistManaged) is handed to its character's AssistPivot.
/// </summary>
public abstract class Assist : MonoBehaviour {
	private int levelIndex;
	private bool isRunning;
	private float cooldownRemaining;

	public int LevelIndex { get { return levelIndex; } }
	public bool IsRunning { get { return isRunning; } }
	public bool IsReady { get { return !isRunning && cooldownRemaining <= 0f; } }

	public abstract float CooldownDuration { get; }
	public abstract bool CanBlockPlayFinish { get; }
	public virtual bool PausesTime { get { return true; } }

	protected void Awake() {
		isRunning = false;
		cooldownRemaining = 0f;
	}

	public void Init(int levelIndex) {
		this.levelIndex = levelIndex;
	}

	/// <summary>
	/// Running is set before OnBegin, since an assist may end inside it.
	/// </summary>
	public void Activate(int teamMemberIndex) {
		isRunning = true;
		OnBegin();

		if (isRunning && this is IAssistManaged) {
			Character character = Singleton<Team>.Shared.GetMember(teamMemberIndex);
			Singleton<PlayMenu>.Shared.GetAssistPivot(character).Begin(this);
		}
	}

	/// <summary>
	/// Does nothing when not running, so it is safe to call twice.
	/// </summary>
	public void End() {
		if (!isRunning)
			return;
		isRunning = false;
		cooldownRemaining = CooldownDuration;
		OnEnd();
	}

	protected void Update() {
		if (isRunning)
			OnUpdate();
		else if (cooldownRemaining > 0f)
			cooldownRemaining -= Time.deltaTime;
	}

	protected virtual void OnBegin() {
	}

	protected virtual void OnUpdate() {
	}

	protected virtual void OnEnd() {
	}

	/// <summary>
	/// Up to count distinct drops that can still be matched, picked at random; fewer if the board has fewer.
	/// </summary>
	public static Drop[] SelectRandomDrops(int count) {
		Play play = Play.Shared;
		List<Drop> eligible = new List<Drop>();
		for (int i = 0; i < play.DropCount; i++) {
			if (play.GetDrop(i).IsEligibleForMatching)
				eligible.Add(play.GetDrop(i));
		}

		Drop[] result = new Drop[Mathf.Min(count, eligible.Count)];
		for (int i = 0; i < result.Length; i++) {
			int pick = Random.Range(i, eligible.Count);
			result[i] = eligible[pick];
			eligible[pick] = eligible[i];
		}
		return result;
	}
}
