/*
 * Presents one team slot in three modes. ChangeCharacter shows a filled or empty slot,
 * MakeLockedByAccountLevel shows a locked slot, and MakeBuyable shows a slot for sale. Each mode
 * sets the active state of every panel, the replace button and the background material, so
 * switching modes leaves nothing from the previous one. Clicks are forwarded to TeamSelectionMenu,
 * with the slot index when replacing. The doll itself is drawn by the TeamMemberView on the same
 * object, which Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

[RequireComponent(typeof(TeamMemberView))]
public class PendingTeamMemberView : 
    MonoBehaviour, 
    BasicButton.IClickHandler
{
    private TeamMemberView teamMemberView;

    [SerializeField] private int slotIndex;
    [SerializeField] private Image buttonBackground;
    [SerializeField] private BasicButton replaceButton;
    [SerializeField] private BasicButton buyButton;
    [SerializeField] private Image buttonVisual;
    [SerializeField] private Sprite replaceButtonSprite;
    [SerializeField] private Sprite addButtonSprite;
    [SerializeField] private RectTransform lockedByAccountLevelContent;
    [SerializeField] private RectTransform emptyContent;
    [SerializeField] private RectTransform buyContent;
    [SerializeField] private Material buyContentMaterial;
    [SerializeField] private RectTransform infoPanel;
    [SerializeField] private RectTransform badge;
    [SerializeField] private TextMeshProUGUI assistDescription;
    [SerializeField] private TextMeshProUGUI displayNameText;
    [SerializeField] private TextMeshProUGUI levelNumber;

    /// <summary>
    /// Explicit implementation, so it is reachable only through the IClickHandler interface. It
    /// returns false for buttons other than this slot's two.
    /// </summary>
    bool BasicButton.IClickHandler.OnClicked(BasicButton source)
    {
        if (source == this.replaceButton)
        {
            // First-time-user progress is incremented before it is reported and before the menu
            // reacts to the replace.
            Singleton<Tutorial>.Shared.IncrementFTUProgress();
            Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);

            Singleton<TeamSelectionMenu>.Shared.
                OnReplaceClicked(this.slotIndex);
            return true;
        }
        else if (source == this.buyButton)
        {
            Singleton<TeamSelectionMenu>.Shared.OnBuyClicked();
            return true;
        }
        return false;
    }

    protected void Awake()
    {
        this.teamMemberView = this.GetComponent<TeamMemberView>();
    }

    public void ChangeCharacter(Character character, int levelIndex)
    {
        // This common reset runs first; the branches below then only set what differs between a
        // filled and an empty slot.
        this.teamMemberView.ChangeCharacter(character);
        this.replaceButton.enabled = true;
        this.buttonVisual.gameObject.SetActive(true);
        this.lockedByAccountLevelContent.gameObject.SetActive(false);
        this.buyContent.gameObject.SetActive(false);
        this.buttonBackground.material = null;

        if (character)
        {
            CharacterRecord record = 
                Player.Shared.GetRecord(character);

            this.displayNameText.text = character.DisplayName;
            this.displayNameText.fontSharedMaterial = 
                character.Rarity.NameFontMaterial;
            // levelIndex is zero-based, so index 0 shows "1".
            this.levelNumber.text = (levelIndex + 1).ToString();

            this.teamMemberView.Doll.PlaySelectedForTeam();

            this.infoPanel.gameObject.SetActive(true);
            this.badge.gameObject.SetActive(true);
            this.displayNameText.gameObject.SetActive(true);

            this.assistDescription.text = record.Description;

            this.emptyContent.gameObject.SetActive(false);

            this.buttonVisual.sprite = this.replaceButtonSprite;
        }
        else
        {
            this.displayNameText.gameObject.SetActive(false);
            this.infoPanel.gameObject.SetActive(false);
            this.badge.gameObject.SetActive(false);
            this.emptyContent.gameObject.SetActive(true);

            this.buttonVisual.sprite = this.addButtonSprite;
        }
    }

    public void MakeLockedByAccountLevel()
    {
        this.teamMemberView.ChangeCharacter(null);
        // The replace button is disabled here and in MakeBuyable, while ChangeCharacter enables
        // it.
        this.replaceButton.enabled = false;
        this.buttonVisual.gameObject.SetActive(false);
        this.lockedByAccountLevelContent.gameObject.SetActive(true);
        this.emptyContent.gameObject.SetActive(false);
        this.buyContent.gameObject.SetActive(false);
        this.infoPanel.gameObject.SetActive(false);
        this.badge.gameObject.SetActive(false);
        this.displayNameText.gameObject.SetActive(false);

        this.buttonBackground.material = null;
    }

    public void MakeBuyable()
    {
        this.teamMemberView.ChangeCharacter(null);
        this.replaceButton.enabled = false;
        this.buttonVisual.gameObject.SetActive(false);
        this.lockedByAccountLevelContent.gameObject.SetActive(false);
        this.emptyContent.gameObject.SetActive(false);
        this.buyContent.gameObject.SetActive(true);
        this.infoPanel.gameObject.SetActive(false);
        this.badge.gameObject.SetActive(false);
        this.displayNameText.gameObject.SetActive(false);

        // Only this mode sets a background material; the other two modes clear it to null.
        this.buttonBackground.material = this.buyContentMaterial;
    }
}
