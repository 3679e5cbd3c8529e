using UnityEngine;

/**
 * Messages to the player.
 *
 * These are created when something is sent and consumed when read.
 */
[CreateAssetMenu(fileName = "Mail", menuName = "Chef Club/Mail", order = 1000)]
public class Mail : ScriptableObject {

	/// <summary>
	/// Holds the serialized content. Every copy made by Create gets its time set to now.
	/// </summary>
	[SerializeField]
	private MailContent content;

	public MailContent Content {
		get {
			return content;
		}
	}

	public Mail Create() {
		Mail instance = Instantiate(this);
		instance.content.SetToNow();
		return instance;
	}

    public string GetSerialized() {
		return content.GetSerialized();
    }

    public bool LoadSerialized(string serialized) {
		// Starts with fresh content. On failure, the returned false leaves the content partly
		// loaded.
		content = new MailContent();
		return content.LoadSerialized(serialized);
    }
}
