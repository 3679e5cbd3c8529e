using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue the game runs on: every character, the recipe groups the collection tabs show,
/// and the drop groups (named in its ShopdexPrototype) that fill a run.
/// </summary>
[CreateAssetMenu(fileName = "Shopdex", menuName = "Chef Club/Shopdex")]
public class Shopdex : ScriptableObject {

	[SerializeField]
	Character[] characters;

	[SerializeField]
	RecipeGroup[] recipeGroups;

	[SerializeField]
	ShopdexPrototype prototype;

	static Shopdex main;

	public static Shopdex Main {
		get {
			return main;
		}
	}

	public Character[] Characters {
		get {
			return characters;
		}
	}

	/** The very RecipeGroup objects the collection tabs hold, compared by reference. */
	public RecipeGroup[] RecipeGroups {
		get {
			return recipeGroups;
		}
	}

	public static void Register(Shopdex shopdex) {
		main = shopdex;
	}

	/** By asset name; null if unknown. */
	public Character GetCharacter(string name) {
		for (int i = 0; i < characters.Length; i++) {
			if (characters[i].CharacterId == name) return characters[i];
		}
		return null;
	}

	public Character GetCharacterWithScanString(string scanString) {
		for (int i = 0; i < characters.Length; i++) {
			if (characters[i].MatchesScanString(scanString)) return characters[i];
		}
		return null;
	}

	/** The characters of that rarity a jar can give: recipe-only ones come only from their recipes. */
	public Character[] GetCharactersWithRarity(Rarity rarity) {
		var found = new List<Character>();
		for (int i = 0; i < characters.Length; i++) {
			if (characters[i].Rarity == rarity && characters[i].Availability != CharacterAvailabilities.RecipeOnly) found.Add(characters[i]);
		}
		return found.ToArray();
	}

	/// <summary>
	/// Exactly count characters: the distinct team members first, then members of one random drop
	/// group, then any other characters, in random order.
	/// </summary>
	public Character[] GetRandomCharactersForDrops(int count, Character[] team) {
		var chosen = new List<Character>();
		AddDistinct(chosen, team, count);
		var dropGroups = prototype != null ? prototype.DropGroups : null;
		if (dropGroups != null && dropGroups.Length > 0) {
			string[] members = dropGroups[Random.Range(0, dropGroups.Length)].Members;
			var groupCharacters = new List<Character>();
			for (int i = 0; i < members.Length; i++) {
				var character = GetCharacter(members[i]);
				if (character != null) groupCharacters.Add(character);
			}
			AddDistinct(chosen, Shuffled(groupCharacters), count);
		}
		AddDistinct(chosen, Shuffled(new List<Character>(characters)), count);
		return chosen.ToArray();
	}

	static void AddDistinct(List<Character> chosen, IList<Character> candidates, int count) {
		for (int i = 0; i < candidates.Count && chosen.Count < count; i++) {
			if (candidates[i] != null && !chosen.Contains(candidates[i])) chosen.Add(candidates[i]);
		}
	}

	static List<Character> Shuffled(List<Character> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			var swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
		return list;
	}
}
