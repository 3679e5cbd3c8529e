using UnityEngine;

/**
 * A personalized text to be displayed to convey information to the player.
 */
[CreateAssetMenu(fileName = "Letter", menuName = "Chef Club/Letter", order = 1262)]
public class Letter : ScriptableObject {

	/** Brief text used as a title for a piece of Mail. */
	[SerializeField]
	private string subject;

	/** Sometimes longer text shown with or instead of pictures. */
	[TextArea]
	[SerializeField]
	private string body;

	/// <summary>
	/// Text naming who the letter is from, set as an asset field.
	/// </summary>
	[SerializeField]
	private string byLine;

	/** Id for the shoppie that this letter is From */
	[SerializeField]
	private string shoppieId;

	public string Subject {
		get {
			return subject;
		}
	}

	public string Body {
		get {
			return body;
		}
	}

	public string ByLine {
		get {
			return byLine;
		}
	}

	/** Id for the shoppie that this letter is from. */
	public string ShoppieId {
		get {
			return shoppieId;
		}
	}
}
