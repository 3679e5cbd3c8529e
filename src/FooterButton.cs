/*
 * Footer button that shows one of four content panels and switches between them with pop-in,
 * pop-out and spin animations. Change records the new state and picks the animation. Only a first
 * showing swaps the content at once. On a spin, the old panel stays until OnFlipTrigger runs,
 * which then shows whichever panel is current at that moment. Popping out leaves the last panel
 * active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Animator))]
public class FooterButton : MonoBehaviour {

	/*
	 * Animation
	 */

	// Events
	// None

	// State
	private Animator animator;
	private static readonly int EnterId = Animator.StringToHash("ButtonPopIn");
	private static readonly int ExitId = Animator.StringToHash("ButtonPopOut");
	private static readonly int FlipId = Animator.StringToHash("FooterButtonSpin");

	public enum Names
	{
		None,
		Title,
		Scan,
		Collection,
		BuyJars
	}

	[SerializeField] RectTransform titleContent;
	[SerializeField] RectTransform scanContent;
	[SerializeField] RectTransform collectionContent;
	[SerializeField] RectTransform buyJarsContent;
	[SerializeField] BuyJarsJostler buyJarsJostler;

	// Properties
	public Names Current {
		get { return current; }
	}

	private Names current;

	/*
	 * Unity Interface
	 */

	protected void Awake() {
		animator = GetComponent<Animator>();
	}

	/*
	 * Public
	 */

	public void Change(Names next) {
		// This runs before the same-state check, so the jostler updates even when BuyJars is
		// already showing.
		if(next == Names.BuyJars) {
			buyJarsJostler.UpdateBuyJarsJostle();
		}

		// Case: Already showing
		if (current == next) {return;}

		// Remember
		var last = current;
		current = next;

		// Case: First showing
		if (last == Names.None) {
			ChangeContent(next);
			AnimatorUtils.PlayAnimation(animator, Menu.BaseLayerIndex, EnterId, 0);
		}
		// Case: No more
		else if (next == Names.None) {
			// Content is left as is, so the old panel stays visible while popping out.
			AnimatorUtils.PlayAnimation(animator, Menu.BaseLayerIndex, ExitId, 0);
		}
		// Case: Some new kind
		else {
			AnimatorUtils.PlayAnimation(animator, Menu.BaseLayerIndex, FlipId, 0);
		}
	}

	/*
	 * Private
	 */

	private void ChangeContent (Names next) {
		// Enabling
		titleContent.gameObject.SetActive(next == Names.Title);
		scanContent.gameObject.SetActive(next == Names.Scan);
		collectionContent.gameObject.SetActive(next == Names.Collection);
		buyJarsContent.gameObject.SetActive(next == Names.BuyJars);
	}

	/// <summary>
	/// Reads current at call time, so a Change made during the spin shows its latest target.
	/// </summary>
	public void OnFlipTrigger() {
		ChangeContent(current);
	}
}
