/*
 * Shows a character's regular portrait on the sibling Image and swaps in the material assigned to
 * the chosen presentation.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class CharacterPortraitImage : MonoBehaviour
{
    public enum PortraitPresentations
    {
        Available,
        Locked,
        SpecialLocked,
    }
    
    Image image;
    [NamedArrayElements(typeof(PortraitPresentations))]
    [SerializeField] Material[] presentationMaterials;

    protected void Awake()
    {
        image = GetComponent<Image>();
    }
    
    public void ChangeCharacter(Character character, PortraitPresentations presentation)
    {
        image.sprite = character.LoadRegularPortrait();
        // The enum value indexes the array, so it needs one material per PortraitPresentations
        // value in order: 0 Available, 1 Locked, 2 SpecialLocked.
        image.material = presentationMaterials[(int)presentation];
    }
}
