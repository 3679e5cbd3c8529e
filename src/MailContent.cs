/*
 * Holds serializable mail data: reward, subject, body, by-line, shoppie id and a day and month
 * stamp. Both Create methods build a fresh instance, one from a Letter and one from this
 * instance's fields, and stamp it with the current local day and month. JSON conversion goes
 * through JsonUtility.
 */
using System;
using UnityEngine;

[Serializable]
public class MailContent {
	#region Inspector

	[SerializeField]
	private EconomyAmount reward;

	[SerializeField][TextArea]
	private string subject;

	[TextArea]
	[SerializeField]
	private string body;

	[SerializeField]
	private string byLine;

	[SerializeField]
	private int dateDay;

	[SerializeField]
	private int dateMonth;

	[SerializeField]
	private string shoppieId;

	#endregion

	public EconomyAmount Reward { get { return reward; } set { reward = value; } }
	public string Subject { get { return subject; } }
	public string Body { get { return body; } }
	public string ByLine { get { return byLine; } }
	public int DateDay { get { return dateDay; } }
	public int DateMonth { get { return dateMonth; } }
	public string ShoppieId { get { return shoppieId; } }

	public static MailContent Create(EconomyAmount reward, Letter letter) {
		var content = new MailContent{
			reward = reward,
			subject = letter.Subject,
			body = letter.Body,
			byLine = letter.ByLine,
			shoppieId = letter.ShoppieId
		};

		content.SetToNow();

		return content;
	}

	/// <summary>
	/// Only the day and month are stored; the year is dropped.
	/// </summary>
	public void SetToNow() {
		var now = DateTime.Now;
		dateDay = now.Day;
		dateMonth = now.Month;
	}
	
	public string GetSerialized() {
		return JsonUtility.ToJson(this, prettyPrint: false);
	}

	public bool LoadSerialized(string serialized) {
		// Fields absent from the JSON keep their current values, and the method returns true in
		// every case.
		JsonUtility.FromJsonOverwrite(serialized, this);
		return true;
	}

	public MailContent Create() {
		var content = new MailContent{
      reward = reward,
      subject = subject,
			body = body,
			byLine = byLine,
			shoppieId = shoppieId
	 };
		
		content.SetToNow();

		return content;
	}
}
