/*
 * List of recipes for one recipe group. Init stores the group and creates one RecipeView per
 * recipe under the container. A null group produces a single RecipeView initialised with null;
 * CollectionDialog builds exactly one such view, after the group views.
 */
using UnityEngine;

public class RecipeGroupView : MonoBehaviour
{
    [SerializeField] RectTransform container;
    [SerializeField] RecipeView recipeViewPrefab;
    [SerializeField] UnityEngine.UI.ScrollRect scrollRect;
    
    RecipeGroup recipeGroup;
    public RecipeGroup RecipeGroup { get { return recipeGroup; } }

    public void Init(RecipeGroup recipeGroup)
    {
        this.recipeGroup = recipeGroup;
        // CollectionDialog calls Init once per view, right after instantiating it.
        if (recipeGroup != null)
        {
            for (int i = 0; i < recipeGroup.Recipes.Length; ++i)
            {
                var recipe = recipeGroup.Recipes[i];
                var recipeView = Instantiate(recipeViewPrefab);
                recipeView.Init(recipe);
                Hierarchy.ChangeParent(recipeView, container, false);
            }
        }
        else
        {
            var recipeView = Instantiate(recipeViewPrefab);
            recipeView.Init(null);
            Hierarchy.ChangeParent(recipeView, container, false);
        }
    }
}
