/*
 * Shows one jar purchase option and how much of its characters the player already owns. Change
 * stores the option, fills the title, description and cost, and adds one badge per rarity when a
 * badge container is assigned. It then computes the progress count. A buy click is passed up the
 * hierarchy to an IAttemptBuyHandler, which reads Option to learn what to buy. UpdateProgress
 * reads the stored option, so Change must run before it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuyJarPanel : MonoBehaviour, BasicButton.IClickHandler
{
    /// <summary>
    /// Implemented by an object that carries out the purchase; its return value becomes the
    /// button's click result.
    /// </summary>
    public interface IAttemptBuyHandler 
    {
        bool OnBuyAttempted(BuyJarPanel source);
    }
        
    Market.JarBuyOption option;
    
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] TextMeshProUGUI descriptionText;
    [SerializeField] EconomyAmountStatus costStatus;
    [SerializeField] RectTransform badgeContainer;
    [SerializeField] Image badgePrefab;
    [SerializeField] TextMeshProUGUI progressText;
    [SerializeField] BasicButton buyButton;

    bool BasicButton.IClickHandler.OnClicked(BasicButton source)
    {
        if (source == buyButton)
        {
            // Hierarchy.HandleEvent hands the attempt to an IAttemptBuyHandler, and its result
            // tells the button whether the click was handled.
            return Hierarchy.HandleEvent<IAttemptBuyHandler>(this, x => x.OnBuyAttempted(this));
        }
        // Clicks from any other button are reported as unhandled.
        return false;
    }

    public Market.JarBuyOption Option { get { return option; } }

    public void Change(Market.JarBuyOption option)
    {
        this.option = option;
        
        titleText.text = option.Title;
        descriptionText.text = option.Description;
        costStatus.Change(option.Cost);
        // Badges are optional; a panel without a container skips them but still updates its
        // progress.
        if (badgeContainer != null)
        {
            for (int i = 0; i < option.Rarities.Length; ++i)
            {
                var rarity = option.Rarities[i];
                var newBadge = Instantiate(badgePrefab);
                newBadge.sprite = rarity.BadgeSprite;
                Hierarchy.ChangeParent(newBadge, badgeContainer, false);
            }
        }

        UpdateProgress();
    }

    /// <summary>
    /// Counts the characters of the option's rarities that a jar can give and how many are owned,
    /// e.g. 3 of 12 shows "3/12". Call again after a purchase to refresh.
    /// </summary>
    public void UpdateProgress()
    {                
        int amountCollected = 0;
        int amountInRarities = 0;
        
        // Every character of each listed rarity adds to the total, and only those whose record is
        // owned add to the collected count.
        for (int i = 0; i < option.Rarities.Length; ++i)
        {
            var characters = Shopdex.Main.GetCharactersWithRarity(option.Rarities[i]);
            foreach (var character in characters)
            {
                amountInRarities += 1;
                var record = Player.Shared.GetRecord(character);
                if (record.IsOwned)
                {
                    amountCollected += 1;
                }
            }
        }

        progressText.text = amountCollected + "/" + amountInRarities;
    }    
}
