/*
 * Serializable data asset describing characters, recipe groups and drop groups, each exposed
 * through read-only getters. Recipe groups pair a name and display name with an iconic character,
 * two colors and a list of recipes; each recipe holds ingredient strings and one result string;
 * drop groups hold member strings. Only the top-level asset is a ScriptableObject.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopdexPrototype", menuName = "Chef Club/Shopdex Prototype")]
public class ShopdexPrototype : ScriptableObject {

	[SerializeField]
	string[] characters;

	[SerializeField]
	RecipeGroupPrototype[] recipeGroups;

	[SerializeField]
	DropGroupPrototype[] dropGroups;

	public string[] Characters {
		get {
			return characters;
		}
	}

	public RecipeGroupPrototype[] RecipeGroups {
		get {
			return recipeGroups;
		}
	}

	public DropGroupPrototype[] DropGroups {
		get {
			return dropGroups;
		}
	}
}

/// <summary>
/// Marked Serializable and not a UnityEngine.Object, so Unity stores each group inline inside the
/// owning asset rather than as its own asset.
/// </summary>
[Serializable]
public class RecipeGroupPrototype {

	[SerializeField]
	string name;

	[SerializeField]
	string displayName;

	[SerializeField]
	string iconicCharacter;

	[SerializeField]
	Color iconicColor;

	[SerializeField]
	Color iconicBorderColor;

	[SerializeField]
	RecipePrototype[] recipes;

	public string Name {
		get {
			return name;
		}
	}

	public string DisplayName {
		get {
			return displayName;
		}
	}

	public string IconicCharacter {
		get {
			return iconicCharacter;
		}
	}

	public Color IconicColor {
		get {
			return iconicColor;
		}
	}

	public Color IconicBorderColor {
		get {
			return iconicBorderColor;
		}
	}

	public RecipePrototype[] Recipes {
		get {
			return recipes;
		}
	}
}

/// <summary>
/// Stored inline within its recipe group in the same way, with ingredients and result kept as plain
/// strings.
/// </summary>
[Serializable]
public class RecipePrototype {
	
	[SerializeField]
	string name;

	[SerializeField]
	string displayName;

	[SerializeField]
	string[] ingredients;

	[SerializeField]
	string result;

	public string Name {
		get {
			return name;
		}
	}

	public string DisplayName {
		get {
			return displayName;
		}
	}

	public string[] Ingredients {
		get {
			return ingredients;
		}
	}

	public string Result {
		get {
			return result;
		}
	}
}

[Serializable]
public class DropGroupPrototype {

	[SerializeField]
	string[] members;

	public string[] Members {
		get {
			return members;
		}
	}
}
