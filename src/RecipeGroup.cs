/*
 * Groups recipes under a display name, an iconic character and two colors. It is built from a
 * prototype whose recipes and icon name are resolved through a shared character dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RecipeGroup : ScriptableObject
{
        [SerializeField]
        string displayName;
        [SerializeField]
        Character iconicCharacter;
        [SerializeField]
        Color iconicColor;
        [SerializeField]
        Color iconicBorderColor;
        [SerializeField]
        Recipe[] recipes;

        public string DisplayName { get { return displayName; } }
        public Character IconicCharacter { get { return iconicCharacter; } }
        public Color IconicColor { get { return iconicColor; } }
        public Color IconicBorderColor { get { return iconicBorderColor; } }
        public Recipe[] Recipes { get { return recipes; } }

        public bool Contains(Recipe recipe)
        {
                // Uses Unity's object equality, so only the same Recipe instance matches; a recipe
                // created separately with the same contents does not.
                for (int i = 0; i < recipes.Length; ++i)
                {
                        if (recipes[i] == recipe) return true;
                }
                return false;
        }

        public static RecipeGroup Create(RecipeGroupPrototype prototype, Dictionary<string, Character> charactersByName)
        {
                List<Recipe> recipes = new List<Recipe>();
                // Each call creates new Recipe instances, so two groups built from the same
                // prototype never share a recipe for Contains.
                for (int i = 0; i < prototype.Recipes.Length; ++i) recipes.Add(Recipe.Create(prototype.Recipes[i], charactersByName));

                // Unlike a recipe's result, the iconic character name must be in the dictionary,
                // or the indexer throws.
                return new RecipeGroup()
                {
                        name = prototype.Name,
                        displayName = prototype.DisplayName,
                        iconicCharacter = charactersByName[prototype.IconicCharacter],
                        iconicColor = prototype.IconicColor,
                        iconicBorderColor = prototype.IconicBorderColor,
                        recipes = recipes.ToArray(),
                };
        }
}
