using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue the game runs on: every character, the recipe groups the collection tabs show,
/// and the drop groups that fill a run. Built from a ShopdexPrototype, whose names it resolves to
/// the character assets.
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

	/// <summary>
	/// Resolves the prototype's character and recipe names through the map; an unknown name
	/// throws.
	/// </summary>
	public static Shopdex Create(ShopdexPrototype prototype, Dictionary<string, Character> charactersByName) {
		var shopdex = CreateInstance<Shopdex>();
		shopdex.name = prototype.name;
		shopdex.prototype = prototype;
		shopdex.characters = new Character[prototype.Characters.Length];
		for (int i = 0; i < shopdex.characters.Length; i++) {
			shopdex.characters[i] = charactersByName[prototype.Characters[i]];
		}
		shopdex.recipeGroups = new RecipeGroup[prototype.RecipeGroups.Length];
		for (int i = 0; i < shopdex.recipeGroups.Length; i++) {
			shopdex.recipeGroups[i] = RecipeGroup.Create(prototype.RecipeGroups[i], charactersByName);
		}
		return shopdex;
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

	public Character[] GetCharactersWithRarity(Rarity rarity) {
		var found = new List<Character>();
		for (int i = 0; i < characters.Length; i++) {
			if (characters[i].Rarity == rarity) found.Add(characters[i]);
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
