/*
 * Shows a mail's date as day/month and its subject as a list entry; clicking its open button asks
 * IMailOpenHandler targets to open the mail and returns their result.
 */
using UnityEngine;
using TMPro;

public class MailPreview
: MonoBehaviour
, BasicButton.IClickHandler {
	public interface IMailOpenHandler {
		bool OnMailOpened(Mail mail);
	}

	#region Inspector

	[SerializeField]
	private TextMeshProUGUI dateText;

	[SerializeField]
	private TextMeshProUGUI subjectText;
	
	[SerializeField]
	private BasicButton openButton;
	
	#endregion

	private Mail mail;

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if(source == openButton) {
			return Hierarchy.HandleEvent<IMailOpenHandler>(this, x => x.OnMailOpened(mail));
		}
		return false;
	}

	public Mail Mail { get { return mail; } }

	public void Show(Mail mail) {
		this.mail = mail;
		if(mail) {
			// The numbers are not padded, so day 5 of month 3 shows as 5/3.
			dateText.text = mail.Content.DateDay + "/" + mail.Content.DateMonth;
			subjectText.text = mail.Content.Subject;
		}
	}
}
