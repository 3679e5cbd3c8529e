/*
 * Shows a character's doll under characterPivot. ChangeCharacter destroys any previous instance
 * and instantiates a fresh copy, and a null character leaves the slot empty.
 */
using UnityEngine;


public class TeamMemberButton : MonoBehaviour
{
    [SerializeField] private Transform characterPivot;

    private Doll doll;

    public void ChangeCharacter(Character character)
    {
        if (this.doll)
        {
            Destroy(this.doll.gameObject);
            this.doll = null;
        }
        if (character)
        {
            this.doll = Instantiate(character.LoadDoll());
            Hierarchy.ChangeParent(this.doll, this.characterPivot);
        }
    }

    public void OnClicked()
    {
    }
}
