using TMPro;
using UnityEngine;

public class InboxButton : BasicButton {
	[SerializeField]
	private RectTransform badge;

	[SerializeField]
	private TextMeshProUGUI number;

	protected override void Start() {
		// The badge shows the current count on start. Handlers are added to static events and
		// removed when this object is destroyed.
		UpdateMailCount(Player.Shared.MailCount);

		Player.ReceivedMail += OnReceivedMail;
		Player.ConsumedMail += OnConsumedMail;
	}

	protected void OnDestroy() {
		Player.ReceivedMail -= OnReceivedMail;
		Player.ConsumedMail -= OnConsumedMail;
	}

	private void OnReceivedMail() {
		UpdateMailCount(Player.Shared.MailCount);
	}

	private void OnConsumedMail(Mail mail) {
		UpdateMailCount(Player.Shared.MailCount);
	}

	private void UpdateMailCount(int count) {
		badge.gameObject.SetActive(count > 0);
		// Counts from 0 to 9 show as a digit, and any larger count shows "!".
		number.text = (count >= 0 && count < 10) ? count.ToString() : "!";
	}

}
