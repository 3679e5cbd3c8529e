/*
 * Shows one piece of mail as a modal dialog and pays out its reward. Show(Mail) displays a stored
 * mail that is consumed on completion, while Show(MailContent, ...) displays loose content with
 * optional callbacks for the economy update and for completion. Completing from the button or from
 * back runs the Complete coroutine once: it consumes the mail, updates the economy, plays the
 * reward storm, optionally waits, calls back and hides.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MailDialog
: Singleton<MailDialog>
, BasicButton.IClickHandler
, IMenuListener {
	#region Inspector

	[SerializeField]
	private TextMeshProUGUI subjectText;

	[SerializeField]
	private TextMeshProUGUI bodyText;

	[SerializeField]
	private TextMeshProUGUI byLineText;

	[SerializeField]
	private EconomyAmountStatus rewardStatus;
	
	[SerializeField]
	private BasicButton completeButton;
	
	[SerializeField]
	private TextMeshProUGUI completeButtonLabel;

	[SerializeField]
	private Image shoppieImage;

	[SerializeField]
	private string completionRewardedLabel;

	[SerializeField]
	private string completionNotRewardedLabel;
	
	
	// Rewarded.

	[SerializeField]
	private EconomyStorm economyStorm;

	[SerializeField]
	private float economyStormWaitDuration;

	/// <summary>
	/// Looked up by ShoppieId to pick the sender's name and image.
	/// </summary>
	[SerializeField]
	private MailShoppie[] mailShoppies;

	#endregion

	/// <summary>
	/// Set when Complete starts and cleared by Show; it stops a second click or back press from
	/// running completion twice.
	/// </summary>
	private bool isCompleting = false;
	private Mail mail;
	private Action economyUpdateCallback;
	private Action completionCallback;
	private EconomyAmount economyAmount;

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if(isCompleting) {
			return false;
		}
		
		if(source == completeButton) {
			Tutorial.Shared.IncrementFTUProgress();
			Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);
			// Started by name, so renaming Complete breaks this call without a compile error.
			StartCoroutine("Complete");
			return true;
		}

		return false;
	}

	protected void Awake() {
		Register();
	}

	protected void Start() {
	}

	public void Show(Mail mail) {
		isCompleting = false;

		this.mail = mail;

		economyAmount = mail.Content.Reward;
		economyUpdateCallback = null;
		completionCallback = null;

		ChangeContent(mail.Content);

		MenuController.Shared.Show(this);
	}

	public void Show(MailContent mailContent, Action economyUpdateCallback, Action completionCallback) {
		isCompleting = false;

		// Clearing mail means Complete will not consume anything for this content.
		mail = null;

		economyAmount = mailContent.Reward;
		this.economyUpdateCallback = economyUpdateCallback;
		this.completionCallback = completionCallback;
		
		ChangeContent(mailContent);

		MenuController.Shared.Show(this);
	}

	private void ChangeContent(MailContent mailContent) {
		MailShoppie mailShoppie = null;
		// Matches ShoppieId ignoring case; if nothing matches, the loop ends with the last entry
		// selected.
		for(int i = 0; i < mailShoppies.Length; i++) {
			mailShoppie = mailShoppies[i];
			if(string.Equals(mailShoppie.ShoppieId, mailContent.ShoppieId, StringComparison.InvariantCultureIgnoreCase)) {
				break;
			}
		}

		subjectText.text = mailContent.Subject;
		bodyText.text = mailContent.Body;
		// ByLine is a format string whose {0} receives the shoppie name.
		byLineText.text = System.String.Format(mailContent.ByLine, mailShoppie.shoppieName);
		
		shoppieImage.sprite = mailShoppie.shoppieImage;
		// A positive reward count shows the reward and the rewarded label; a count of zero or less
		// hides it.
		if(mailContent.Reward.Count > 0) {
			rewardStatus.gameObject.SetActive(true);
			rewardStatus.Change(mailContent.Reward);
			completeButtonLabel.text = completionRewardedLabel;
		}
		else {
			rewardStatus.gameObject.SetActive(false);
			completeButtonLabel.text = completionNotRewardedLabel;
		}
	}

	private IEnumerator Complete() {
		isCompleting = true;

		if(mail != null) {
			Player.Shared.ConsumeMail(mail);
			mail = null;
		}

		// Without a caller-supplied callback the menu's default economy animation plays; a
		// supplied one is cleared after its single call.
		if(economyUpdateCallback == null) {
			MenuController.Shared.AnimateEconomyUpdate();
		}
		else {
			economyUpdateCallback();
			economyUpdateCallback = null;
		}

		var promise = economyStorm.CreateAndPlay(economyAmount, completeButton.transform, ParticleStorm.StandardDuration);
		// The wait only happens when the storm produced a promise.
		if(promise != null) {
			yield return new WaitForRealSeconds(economyStormWaitDuration);
		}

		if(completionCallback != null) {
			completionCallback();
			completionCallback = null;
		}

		MenuController.Shared.Hide(this);
	}

	public void OnBegan() {
	}

	public void OnEnded() {
	}

	public void OnSuspended() {
	}

	public void OnResumed() {
	}

	/// <summary>
	/// Back behaves like pressing complete, so leaving the dialog still pays the reward and counts
	/// the tutorial step.
	/// </summary>
	public void OnBackClicked() {
		if(isCompleting) {
			return;
		}
		Tutorial.Shared.IncrementFTUProgress();
		StartCoroutine("Complete");
	}
}
