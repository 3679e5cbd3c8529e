/*
 * Holds a shoppie's image and name as an asset; its id is the asset name.
 */
using UnityEngine;

[CreateAssetMenu(fileName="MailShoppie", menuName="Chef Club/MailShoppie", order=1262)]
public class MailShoppie : ScriptableObject {
	public string ShoppieId {
		get {
			return name;
		}
	}

	public Sprite shoppieImage;
	public string shoppieName;
}
