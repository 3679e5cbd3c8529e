/*
 * Styles a Tab for one recipe group. Start copies the group's colours, display name and iconic
 * character's portrait onto the tab and sets the tab's base border colour. A tab with no group
 * keeps its authored look, and CollectionDialog treats it as the all-groups tab.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Tab))]
public class RecipeGroupTab : MonoBehaviour
{
    Tab tab;
    
    [SerializeField] RecipeGroup recipeGroup;
    [SerializeField] Image background;
    [SerializeField] Image border;
    [SerializeField] Image image;
    [SerializeField] TextMeshProUGUI nameText;
    
    public RecipeGroup RecipeGroup { get { return recipeGroup; } }    
        
    protected void Awake()
    {
        // Fetched in Awake so Start can set the tab's border colour.
        tab = GetComponent<Tab>();
    }
    
    protected void Start()
    {
        if (recipeGroup != null)
        {
            background.color = recipeGroup.IconicColor;
            border.color = recipeGroup.IconicBorderColor;        
            image.sprite = recipeGroup.IconicCharacter.LoadRegularPortrait();
            nameText.text = recipeGroup.DisplayName;
            tab.BaseBorderColor = recipeGroup.IconicBorderColor;
        }
    }
}
