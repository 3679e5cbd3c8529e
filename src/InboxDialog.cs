/*
 * Lists the player's mail as preview objects under a container while this menu is active, showing
 * an empty message when there are none. Beginning the menu rebuilds every preview and subscribes
 * to the player's static mail events, and ending it unsubscribes. New mail triggers a full
 * rebuild, while consumed mail removes only the previews holding that mail.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class InboxDialog : Singleton<InboxDialog>, MailPreview.IMailOpenHandler, IMenuListener {

	[SerializeField]
	private MailPreview previewPrefab;

	[SerializeField]
	private RectTransform container;

	[SerializeField]
	private TextMeshProUGUI emptyMessage;

    bool MailPreview.IMailOpenHandler.OnMailOpened(Mail mail) {
		MailDialog.Shared.Show(mail);
        return false;
    }

	void IMenuListener.OnBackClicked() {
		MenuController.Shared.Hide(this);
	}

	void IMenuListener.OnBegan() {
		GeneratePreviews();
		UpdateUIForPreviews();
		
		Player.ReceivedMail += OnReceivedMail;
		Player.ConsumedMail += OnConsumedMail;
	}

	void IMenuListener.OnEnded() {
		Player.ReceivedMail -= OnReceivedMail;
		Player.ConsumedMail -= OnConsumedMail;
	}

	void IMenuListener.OnResumed() {}

	void IMenuListener.OnSuspended() {}

	private List<MailPreview> previews;

	/// <summary>
	/// The list must exist before GeneratePreviews or OnConsumedMail run, since both read it
	/// without a null check.
	/// </summary>
	protected void Awake() {
		Register();

		previews = new List<MailPreview>();
	}

	private void GeneratePreviews() {
		for (int index = 0; index < previews.Count; index++) {
			// DestroyImmediate removes the old previews at once, so the container holds only the
			// previews built below in this same call.
			DestroyImmediate(previews[index].gameObject);
		}
		previews.Clear();

        Player player = Player.Shared;
		int previewCount = player.MailCount;
		for (int index = 0; index < previewCount; index++) {
			var mail = player.GetMail(index);
			var preview = GameObject.Instantiate(previewPrefab);
			Hierarchy.ChangeParent(preview, container, false);
			preview.Show(mail);
			previews.Add(preview);
		}
	}

	private void UpdateUIForPreviews() {
		emptyMessage.gameObject.SetActive(previews.Count == 0);
	}

	private void OnReceivedMail() {
		GeneratePreviews();
		UpdateUIForPreviews();
	}

	private void OnConsumedMail(Mail mail) {
		for (int index = 0; index < previews.Count; index++) {
			MailPreview preview = previews[index];
			if (preview.Mail == mail) {
				Destroy(preview.gameObject);
				// Decrementing the index after removal re-checks the element that shifted into
				// this slot, so adjacent matches are not skipped.
				previews.RemoveAt(index--);
			}
		}

		UpdateUIForPreviews();
	}
}
