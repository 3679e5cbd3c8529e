using UnityEngine;

/// <summary>
/// Plays a character's assist splash. The splash animation's events (through
/// AssistPivotAnimationResponder, or straight to this object's Animator) are passed on to the running
/// assist; when the splash is over the assist is ended if no EndAssist event did it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AssistPivot : MonoBehaviour {
	[SerializeField]
	private Transform dollPivot;
	[SerializeField]
	private string splashState = "AssistSplash";

	private Animator animator;
	private Character character;
	private Doll doll;
	private Assist assist;

	public Character Character { get { return character; } }
	public bool IsRunning { get { return assist != null; } }

	protected void Awake() {
		animator = GetComponent<Animator>();
	}

	public void ChangeCharacter(Character character) {
		this.character = character;
		doll = Instantiate(character.LoadDoll());
		Hierarchy.ChangeParent(doll, dollPivot);
		doll.MakeUI();
	}

	public void Begin(Assist assist) {
		this.assist = assist;
		gameObject.SetActive(true);
		AnimatorUtils.PlayAnimation(animator, 0, Animator.StringToHash(splashState));
	}

	protected void LateUpdate() {
		if (assist != null && AnimatorUtils.IsDone(animator, 0, Animator.StringToHash(splashState)))
			EndAssist();
	}

	public void PlayDollAnimation(string animationName) {
		doll.PlayAnimation(animationName);
	}

	public void TriggerDrop() {
		IAssistSpawn spawn = assist as IAssistSpawn;
		if (spawn != null)
			spawn.Spawn(transform);
	}

	public void BeginMarking() {
		IAssistMarking marking = assist as IAssistMarking;
		if (marking != null)
			marking.BeginMarking(transform);
	}

	public void EndMarking() {
		IAssistMarking marking = assist as IAssistMarking;
		if (marking != null)
			marking.EndMarking(transform);
	}

	public void FlushMarked() {
		IAssistMarking marking = assist as IAssistMarking;
		if (marking != null)
			marking.FlushMarked();
	}

	public void TriggerAction() {
		IAssistTrigger trigger = assist as IAssistTrigger;
		if (trigger != null)
			trigger.Trigger(transform);
	}

	/// <summary>
	/// Ends the splash and tells the assist; the pivot hides until its next Begin.
	/// </summary>
	public void EndAssist() {
		IAssistManaged managed = assist as IAssistManaged;
		assist = null;
		if (managed != null)
			managed.End();
		gameObject.SetActive(false);
	}
}
