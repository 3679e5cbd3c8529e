/*
 * Tracks whether a menu is begun and suspended and ties CanvasGroup interactivity to those states.
 * Each IMenuListener on the same object hears every lifecycle event. Beginning activates the menu
 * and plays Enter. Ending runs the AnimateOut coroutine, which plays Exit, waits for it to finish,
 * then deactivates. Suspending hides the menu at once, and resuming shows it again with Enter.
 * With customEnterExitAnimations set, none of these play the animator, and visibility is the only
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Menu : MonoBehaviour {

	/*
	 * Animation
	 */

	private const string AnimateOutName = "AnimateOut";

	public static readonly int EnterStateId = Animator.StringToHash("Enter");
	public static readonly int ExitStateId = Animator.StringToHash("Exit");
	public const int BaseLayerIndex = 0;

	/*
	 * Unity Interface
	 */

	// Properties
	public Animator Animator {
		get { return animator; }
	}
	public bool IsTopLevel {
		get { return isTopLevel; }
	}
	public bool IsDialog {
		get { return isDialog; }
	}
	public bool UsesStandardBackground {
		get { return usesStandardBackground; }
	}
	public SharedElementsConfiguration SharedElements {
		get {
			return sharedElements;
		}
		set {
			sharedElements = value;
		}
	}

	public bool PlayPanel {
		get { return playPanel; }
		set { playPanel = value; }
	}
	public bool IsBegun {
		get { return isBegun; }
	}
	public bool IsSuspended {
		get { return isSuspended; }
	}
	/// <summary>
	/// True only between NotifyBegan and NotifyEnded, while not suspended.
	/// </summary>
	public bool IsKey {
		get { return isBegun && !isSuspended; }
	}

	// State
	private Animator animator;
	private CanvasGroup canvasGroup;

	[SerializeField] bool isTopLevel;
	[SerializeField] bool isDialog;
	[SerializeField] bool usesStandardBackground;
	[SerializeField] SharedElementsConfiguration sharedElements;
	[SerializeField] bool playPanel;
	[SerializeField] bool customEnterExitAnimations;

	private IMenuListener[] menuListeners;

	private bool isBegun;
	private bool isSuspended;

	/*
	 * Unity Interface
	 */
	protected void Awake() {
		animator = GetComponent<Animator>();
		canvasGroup = GetComponent<CanvasGroup>();
		// Stays non-interactive until NotifyBegan.
		canvasGroup.interactable = false;

		// Listeners are collected once, so components added after Awake are never notified.
		menuListeners = GetComponents<IMenuListener>();
	}

	/*
	 * Menu Control
	 */

	public void NotifyBegan()
	{
		// Cancels a pending exit, so beginning again during the Exit animation isn't followed by
		// deactivation.
		StopCoroutine(AnimateOutName);

		isBegun = true;
		canvasGroup.interactable = true;
		// Listeners hear OnBegan before the object is activated.
		foreach(IMenuListener listener in menuListeners) {
			listener.OnBegan();
		}

		// Visibility
		gameObject.SetActive(true);

		if(!customEnterExitAnimations) {
			if(animator != null) {
				AnimatorUtils.PlayAnimation(animator, BaseLayerIndex, EnterStateId, 0);
			}
		}
	}

	public void NotifyEnded()
	{
		isBegun = false;
		canvasGroup.interactable = false;
		foreach (IMenuListener listener in menuListeners) {
			listener.OnEnded();
		}

		// AnimateOut & gameObject.SetActive(false)
		StopCoroutine(AnimateOutName);
		// Started by name so both Notify methods can stop it by name. Stopping first keeps only
		// one exit running.
		StartCoroutine(AnimateOutName);
	}

	protected IEnumerator AnimateOut () {
		if (!customEnterExitAnimations) {
			if(animator != null) {
				AnimatorUtils.PlayAnimation(animator, BaseLayerIndex, ExitStateId, 0);

				// Polls each frame until the Exit state reports done.
				while(!AnimatorUtils.IsDone(animator, BaseLayerIndex, ExitStateId)) {
					yield return null;
				}
			}
		}

		// Done
		gameObject.SetActive(false);
	}

	public void NotifySuspended()
	{
		isSuspended = true;
		canvasGroup.interactable = false;

		if (!customEnterExitAnimations) {
			if(animator != null) {
				// Advances the animator by 1000 seconds so any running state or transition
				// finishes before the object is hidden.
				animator.Update(1000);
			}
		}
		// Visibility
		gameObject.SetActive(false);

		// Listeners hear OnSuspended after the object is already inactive.
		foreach (IMenuListener listener in menuListeners) {
			listener.OnSuspended();
		}
	}

	public void NotifyResumed()
	{
		isSuspended = false;
		canvasGroup.interactable = true;
		
		// Visibility
		gameObject.SetActive(true);


		if(!customEnterExitAnimations) {
			if(animator != null) {
				AnimatorUtils.PlayAnimation(animator, BaseLayerIndex, EnterStateId, 1);
			}
		}

		foreach (IMenuListener listener in menuListeners) {
			listener.OnResumed();
		}
	}

	public void NotifyBackClicked ()
	{
		foreach (IMenuListener listener in menuListeners) {
			listener.OnBackClicked();
		}
	}
}
