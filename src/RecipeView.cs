/*
 * Fills the title and container from a recipe; each character gets a new RecipePartView, which is
 * initialised before it is parented under the container.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// One recipe's characters; a null recipe lists every character.
/// </summary>
public class RecipeView : MonoBehaviour {
	[SerializeField] TextMeshProUGUI titleText;
	[SerializeField] RectTransform container;
	[SerializeField] RecipePartView partViewPrefab;

	public void Init(Recipe recipe) {
		// A null recipe leaves the title empty, and the list falls back to every character in
		// Shopdex.Main.
		titleText.text = recipe != null ? recipe.DisplayName : string.Empty;
		var characters = recipe != null ? recipe.GetCharacters() : Shopdex.Main.Characters;
		foreach (var character in characters) {
			var partView = Instantiate(partViewPrefab);
			partView.Init(character);
			Hierarchy.ChangeParent(partView, container, false);
		}
	}
}
