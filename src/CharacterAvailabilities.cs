/// <summary>
/// How a character can be obtained: normally (jars and scans), or only by completing a recipe.
/// </summary>
public enum CharacterAvailabilities {
	Normal,
	RecipeOnly
}
