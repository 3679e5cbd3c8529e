/*
 * Adds a name label and an owned or not-owned look to a TeamMemberView for one character.
 * ChangeCharacter moves the BecameOwned subscription to the new character's record and passes the
 * character on to the TeamMemberView. It then refreshes the name and material. When the record
 * later becomes owned, the view refreshes and plays the doll's selected animation. OnDestroy
 * removes the subscription.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TeamMemberView))]
public class CharacterShortProfileView : MonoBehaviour
{    
    TeamMemberView teamMemberView;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] Material regularMaterial;
    [SerializeField] Material notOwnedMaterial;
    [SerializeField] string unknownDisplayName;
    
    protected void Awake()
    {
        teamMemberView = GetComponent<TeamMemberView>();
    }

    protected void OnDestroy()
    {
        // The record outlives this view, so the handler leaves with it.
        if (this.record)
        {
            this.record.BecameOwned -= OnBecameOwned;
        }
    }
    
    CharacterRecord record = null;
    public void ChangeCharacter(Character character)
    {
        CharacterRecord newRecord = null;
        if (character)
        {
            newRecord = Player.Shared.GetRecord(character);
        }

        // The handler is only moved when the record changes, so repeating a call with the same
        // character doesn't subscribe twice.
        if (this.record != newRecord)
        {
            if (this.record)
            {
                this.record.BecameOwned -= OnBecameOwned;
            }
            this.record = newRecord;
            if (this.record)
            {
                this.record.BecameOwned += OnBecameOwned;
            }
        }

        teamMemberView.ChangeCharacter(character);

        // A null character has no record, so the name and material keep whatever they showed
        // before.
        if (newRecord)
        {
            OnRecordStateChanged();
        }
    }

    void OnBecameOwned()
    {
        OnRecordStateChanged();
        teamMemberView.Doll.PlaySelectedForTeam();
    }

    void OnRecordStateChanged()
    {        
        // Unowned characters show unknownDisplayName instead of their real name, and get
        // notOwnedMaterial.
        nameText.text = record.IsOwned ? record.Character.DisplayName : unknownDisplayName;
        teamMemberView.ChangeMaterial(record.IsOwned ? regularMaterial : notOwnedMaterial);
    }
}
