/*
 * Describes a recipe as an ordered list of ingredient characters plus an optional result
 * character. At runtime it is built from a prototype by resolving character names through a
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Recipe : ScriptableObject
{
        [SerializeField]
        string displayName;
        [SerializeField]
        Character[] ingredients;
        [SerializeField]
        Character result;

        public string DisplayName { get { return displayName; } }
        public Character[] Ingredients { get { return ingredients; } }
        public Character Result { get { return result; } }

        public Character[] GetCharacters()
        {
                // The array holds the ingredients in order and, when a result exists, the result
                // in the last slot; e.g. three ingredients and a result give four entries.
                Character[] characters = new Character[ingredients.Length + (result ? 1 : 0)];
                for (int i = 0; i < ingredients.Length; ++i) characters[i] = ingredients[i];
                if (result) characters[ingredients.Length] = result;
                return characters;
        }

        public static Recipe Create(RecipePrototype prototype, Dictionary<string, Character> charactersByName)
        {
                List<Character> ingredients = new List<Character>();
                // Every ingredient name must be a key in the dictionary, or the indexer throws
                // KeyNotFoundException. An unknown result name just leaves the result null.
                for (int i = 0; i < prototype.Ingredients.Length; ++i) ingredients.Add(charactersByName[prototype.Ingredients[i]]);
                Character result;
                charactersByName.TryGetValue(prototype.Result, out result);

                return new Recipe()
                {
                        name = prototype.Name,
                        displayName = prototype.DisplayName,
                        ingredients = ingredients.ToArray(),
                        result = result,
                };
        }
}
