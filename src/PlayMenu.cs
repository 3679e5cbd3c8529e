/*
 * Runs the in-play HUD as a singleton menu. Begin fills one assist view per team slot, and
 * LateUpdate pulses a vignette as the timer nears its critical time. When the app is paused during
 * a running play, the pause dialog opens. Callers reach the foreground dim stack, the buff timer
 * and the time-extension view through this class rather than holding those components. When the
 * menu ends, the assist splash manager is cleaned up.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Analytics;

[RequireComponent (typeof(Menu))]
public class PlayMenu : Singleton<PlayMenu>, IMenuListener
{
	public struct ActiveTeamMember
	{
		public Character Character;
		public Assist Assist;
	}

	[SerializeField]
	private AssistTeamMemberView[] assistTeamMemberViews;

	[SerializeField]
	private AssistPivotManager assistViewManager;

	[SerializeField]
	private TimerView timerView;

	[SerializeField]
	private ColorStack foregroundDimStack;

	[SerializeField, Header ("Vignette")]
	private Image vignette;

	[SerializeField]
	private Gradient vignettePulse;

	[Header ("Buff")]
	[SerializeField]
	private TimerViewBuff buffTimer;

	[SerializeField]
	private TimeExtensionView addTimeView;

	[SerializeField]
	private float fadeInTime = 0.33f;

	// Methods

	void IMenuListener.OnBackClicked ()
	{
	}

	void IMenuListener.OnBegan ()
	{
	}

	void IMenuListener.OnEnded ()
	{
		this.assistViewManager.Cleanup ();
	}

	void IMenuListener.OnResumed ()
	{
	}

	void IMenuListener.OnSuspended ()
	{
	}

	// Properties

	public AssistTeamMemberView[] AssistTeamMemberViews {
		get {
			return this.assistTeamMemberViews;
		}
	}

	// MonoBehaviour

	protected void Awake ()
	{
		this.Register ();
	}

	/// <summary>
	/// Views past the number of team members are hidden. Team members past the number of views are
	/// ignored. Each shown doll starts as not ready to assist.
	/// </summary>
	public void Begin (ActiveTeamMember[] activeTeamMembers)
	{
		for (int i = 0; i < this.assistTeamMemberViews.Length; i++) {
			var view = this.assistTeamMemberViews [i];
			if (i < activeTeamMembers.Length) {
				var activeTeamMember = activeTeamMembers [i];
				view.gameObject.SetActive (true);
				view.ChangeCharacter (i, activeTeamMember.Character, activeTeamMember.Assist);
				view.Doll.ChangeIsReadyToAssist (false, true);
			} else {
				view.gameObject.SetActive (false);
			}
		}
	}

	public void LateUpdate ()
	{
		if (this.vignette != null) {
			// TimeUntilCritical is the remaining time minus the critical time, so it reaches 0
			// when the critical time is reached.
			float t = this.timerView.TimeUntilCritical;
			// The colour comes from how long it has been since the displayed second last changed,
			// clamped into the gradient's 0..1 range, so the pulse restarts every second.
			Color color = this.vignettePulse.Evaluate (Mathf.Clamp01 (this.timerView.TimeSinceTick));
			// InverseLerp(fadeInTime, 0, t) is 0 while t is at least fadeInTime and 1 once t is 0
			// or less. With 0.33 and t = 0.165 it gives 0.5, so the vignette fades in over the
			// last 0.33 s before the critical time and then stays at full strength.
			color.a *= Mathf.InverseLerp (this.fadeInTime, 0, t);
			this.vignette.color = color;
			// Disabling the Image at zero alpha stops it from being drawn at all.
			this.vignette.enabled = color.a > 0;
		}
	}

	public AssistPivot GetAssistPivot (Character character)
	{
		return this.assistViewManager.GetAssistPivot (character);
	}

	public bool IsPlayingAssistSplash {
		get {
			return this.assistViewManager.IsRunning;
		}
	}

	protected void OnApplicationPause (bool isPausing)
	{
		// The dialog opens only on device builds, only on pause (not resume), only while game and
		// play are both running with time left, and only when this menu is the key menu.
		if (!Application.isEditor &&
		    isPausing &&
		    Singleton<Game>.Shared.State == Game.States.Playing &&
		    Singleton<Play>.Shared.State == Play.States.Running &&
		    !Singleton<Play>.Shared.IsPlayTimeOver &&
		    Singleton<MenuController>.Shared.KeyMenu.gameObject == this.gameObject) {

			Singleton<MenuController>.Shared.Show (Singleton<PauseDialog>.Shared);
		}
	}

	// API

	public ColorStack.Instance CreateForegroundDim (Color color, float duration)
	{
		return this.foregroundDimStack.CreateInstance (color, duration);
	}

	public void RemoveForegroundDim (ColorStack.Instance instance, float duration)
	{
		this.foregroundDimStack.RemoveInstance (instance, duration);
	}

	public void ShowBuffTimer (float time, TimerViewBuff.BuffIcon icon)
	{
		this.buffTimer.RunTimer (time, icon);
	}

	public void ShowAddTimeView (int time)
	{
		this.addTimeView.Show (time);
	}
}
