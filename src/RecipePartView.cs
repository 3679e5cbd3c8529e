using UnityEngine;

/// <summary>
/// A character's portrait in a recipe, locked until owned; a tap is sent up as OnClicked(character).
/// </summary>
[RequireComponent(typeof(BasicButton))]
public class RecipePartView : MonoBehaviour, BasicButton.IClickHandler {
	public interface IClickHandler {
		bool OnClicked(Character character);
	}

	[SerializeField] CharacterPortraitImage portrait;

	Character character;

	/// <summary>
	/// The object takes the character's name, so a tap path names the character.
	/// </summary>
	public void Init(Character character) {
		this.character = character;
		gameObject.name = character.name;
		Refresh();
	}

	protected void OnEnable() {
		if (character != null) {
			Refresh();
		}
	}

	void Refresh() {
		var presentation = CharacterPortraitImage.PortraitPresentations.Available;
		if (!Singleton<Player>.Shared.GetRecord(character).IsOwned) {
			presentation = character.Availability == CharacterAvailabilities.RecipeOnly
				? CharacterPortraitImage.PortraitPresentations.SpecialLocked
				: CharacterPortraitImage.PortraitPresentations.Locked;
		}
		portrait.ChangeCharacter(character, presentation);
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		return Hierarchy.HandleEvent<IClickHandler>(this, x => x.OnClicked(character));
	}
}
