/*
 * Detail screen for one character. Show opens the dialog through MenuController and subscribes to
 * the record's BecameOwned event. It fills in the rarity, name and description, then calls
 * UpdateStatus. UpdateStatus picks the checkboxes, level widgets and layout from ownership, scan
 * state, level and availability, and in AnimatedScan mode starts AnimateScan. That coroutine
 * flashes the screen, slams the scanned badge, then restores the shared menu elements and close
 * button that Show hid. At the level cap, the raise-cap button asks Market to raise the cap.
 * OnEnded stops the animation and drops the record subscription.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Menu))]
public class ProfileDialog : Singleton<ProfileDialog>, BasicButton.IClickHandler, IMenuListener
{
    public enum ShowModes
    {
        Basic,
        AnimatedScan,
        DuplicateScan,
    }
    
    Menu menu;
    [SerializeField] TeamMemberView teamMemberView;
    [SerializeField] Image portraitEdge;
    [SerializeField] ExperienceBar experienceBar;
    [SerializeField] Image ownedCheckbox;
    [SerializeField] Image scannedCheckbox;
    [SerializeField] Sprite yesSprite;
    [SerializeField] Sprite noSprite;
    [SerializeField] TextMeshProUGUI nameLabel;
    [SerializeField] TextMeshProUGUI assistDescriptionBody;
    [SerializeField] Image rarityBadge;
    [SerializeField] TextMeshProUGUI rarityLabel;
    [SerializeField] BadgeSlam scannedBadge;
    [SerializeField] RectTransform levelBadge;
    [SerializeField] BasicButton closeButton;
    [SerializeField] RectTransform ownedContainer;
    [SerializeField] RectTransform scannedContainer;
    [SerializeField] RectTransform levelContainer;
    [SerializeField] Image scanFlashImage;
    [SerializeField] AnimationCurve scanFlashCurve;
    [SerializeField] float scanFlashDuration;
    [SerializeField] float scanPauseDuration;
    [SerializeField] RectTransform uncappedStatus;
    [SerializeField] TextMeshProUGUI uncappedLevelProgress;
    [SerializeField] BasicButton raiseLevelCapButton;
    [SerializeField] TextMeshProUGUI raiseLevelCapCostNumber;
    [SerializeField] Material specialLockedMaterial;
    [SerializeField] ParticleStorm coinStormPrefab;
    [SerializeField] AudioClip badgeSlamAudio;

    /// <summary>
    /// Extra offsets for the scanned and owned rows when a character is scanned but not owned; in
    /// that layout both rows are also scaled 1.5x.
    /// </summary>
    Vector3 scannedOffsetForLocked = new Vector3(-95,50,0);
    Vector3 unlockedOffsetForLocked = new Vector3(-45,50,0);
    /// <summary>
    /// Captured in Awake from the authored layout, so UpdateStatus can put the rows back after
    /// using the offset layout.
    /// </summary>
    Vector3 scannedStartPos;
    Vector3 unlockedStartPos;

    #region IMenuListener implementations
    void IMenuListener.OnBegan()
    {
        
    }

    void IMenuListener.OnEnded()
    {
        // The string form of StopCoroutine matches the string form of StartCoroutine used in
        // UpdateStatus.
        StopCoroutine("AnimateScan");
        
        
        // Dropping the handler keeps a closed dialog from reacting to ownership changes; Show
        // subscribes again on each call.
        if (record != null)
        {
            record.BecameOwned -= DidBecomeOwned;
            record = null;
        }
    }

    void IMenuListener.OnSuspended()
    {
        
    }

    void IMenuListener.OnResumed()
    {
        
    }

    void IMenuListener.OnBackClicked()
    {
        Singleton<MenuController>.Shared.Hide(this);
    }
    #endregion

    #region BasicButton.IClickHandler implementation
    bool BasicButton.IClickHandler.OnClicked(BasicButton source)
    {
        if (source == raiseLevelCapButton)
        {
            // The button only acts at the level cap; below it the click is swallowed.
            if (record.LevelIndex >= record.LevelIndexMax)
            {
                var result = Singleton<Market>.Shared.AttemptRaiseLevelCap(record.Character);
                if (result.WasSuccessful)
                {
                    // On success, coins fly from the coin counter to the level number, numbering
                    // the rarity's coin cost, before the status and economy counters refresh.
                    coinStormPrefab.CreateAndPlay(
                        Singleton<MenuController>.Shared.CoinCounter.CenterPivot,
                        experienceBar.LevelNumberPivot,
                        ParticleStorm.StandardDuration,
                        record.Character.Rarity.LevelCapRaiseCoinCost);
                    UpdateStatus(record, ShowModes.Basic);
                    Singleton<MenuController>.Shared.AnimateEconomyUpdate();
                }
                else
                {
                    // A failed attempt sends the player to the coin store.
                    Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Coins);
                }
            }
            return true;
        }

        return false;
    }
    #endregion
    
    protected void Awake()
    {
        Register();

        menu = GetComponent<Menu>();

        scannedStartPos = scannedContainer.transform.localPosition;
        unlockedStartPos = ownedContainer.transform.localPosition;
    }

    protected void Start()
    {
        
    }

    protected void OnDisable()
    {
        // The doll is unloaded only if the character is not on the team; the null check covers
        // Team.Shared being absent.
        if (record != null && Team.Shared != null && 
            !Team.Shared.Contains(record.Character))
        {
            record.Character.UnloadDoll();      
        }
    }

    /// <summary>
    /// Record of the character on show, set by Show and cleared in OnEnded.
    /// </summary>
    CharacterRecord record;
    public void Show(Character character, ShowModes showMode)
    {
        Singleton<MenuController>.Shared.Show(this);

        // Hides the back button and the counters for the animation; AnimateScan turns them back on
        // at its end.
        if (showMode == ShowModes.AnimatedScan)
        {
            // Move away the shared elements.
            var sharedElements = menu.SharedElements;
            sharedElements.BackButton = false;
            sharedElements.AccountExperienceCounter = false;
            sharedElements.CoinCounter = ElementModes.NotVisible;
            sharedElements.GemCounter = ElementModes.NotVisible;
            menu.SharedElements = sharedElements;
            Singleton<MenuController>.Shared.UpdateSharedElements();
        }

        // In AnimatedScan mode the close button stays hidden until AnimateScan finishes.
        closeButton.gameObject.SetActive(showMode == ShowModes.Basic || showMode == ShowModes.DuplicateScan);
        
        raiseLevelCapCostNumber.text = character.Rarity.LevelCapRaiseCoinCost.ToString();
        teamMemberView.ChangeCharacter(character);
        
        portraitEdge.color = character.Rarity.RarityColor;

        nameLabel.fontSharedMaterial = character.Rarity.NameFontMaterial;

        rarityBadge.color = character.Rarity.RarityColor;
        rarityLabel.text = character.Rarity.DisplayName;
        
        record = Player.Shared.GetRecord(character);
        record.BecameOwned += DidBecomeOwned;

        // UpdateStatus may still replace this text with the unlock hint for a scanned but unowned
        // character.
        if (showMode == ShowModes.DuplicateScan)
        {
            assistDescriptionBody.text = "You've already scanned this Shopkin";
        }
        else
        {
            assistDescriptionBody.text = record.Description;
        }
        
        UpdateStatus(record, showMode);
    }

    void DidBecomeOwned()
    {
        ownedCheckbox.sprite = yesSprite;

        nameLabel.text = record.Character.DisplayName;
    }

    void UpdateStatus(CharacterRecord record,  ShowModes showMode)
    {        
        // A recipe-only character that isn't owned is masked with a placeholder name and the
        // special locked material; passing null restores the doll's default material.
        if (record.Character.Availability == CharacterAvailabilities.RecipeOnly && !record.IsOwned)
        {
            nameLabel.text = "???";

            teamMemberView.Doll.ChangeUIMaterial(specialLockedMaterial);
        }
        else
        {
            nameLabel.text = record.Character.DisplayName;
            teamMemberView.Doll.ChangeUIMaterial(null);
        }


        // Update experience bar
        if (record.LevelIndex < record.LevelIndexMax)
        {
            // Below the cap the bar shows experience toward the next level, with the threshold for
            // the current level index taken from Player.
            experienceBar.Snap(record.LevelIndex, record.Experience, Player.Shared.GetExperienceToLevelUpCharacter(record.LevelIndex));
        }
        else
        {
            experienceBar.SnapToMax(record.LevelIndex);
        }

        ownedCheckbox.sprite = record.IsOwned ? yesSprite : noSprite;
        scannedBadge.ResetPos();

        bool isMaxLevel = record.LevelIndex >= record.LevelIndexMax;
        uncappedStatus.gameObject.SetActive(!isMaxLevel);
        if (!isMaxLevel)
        {
            // Level indices start at zero, so index 2 of max 4 shows "3/5".
            uncappedLevelProgress.text = (record.LevelIndex + 1) + "/" + (record.LevelIndexMax + 1);
        }
        // The level progress and the raise-cap button are shown in turn, never both.
        raiseLevelCapButton.gameObject.SetActive(isMaxLevel);

        if (showMode == ShowModes.AnimatedScan)
        {
            // In the animated mode the scanned row starts unchecked with its badge hidden, so
            // AnimateScan can reveal it.
            scannedContainer.gameObject.SetActive(true);
            scannedCheckbox.sprite = noSprite;
            scannedBadge.gameObject.SetActive(false);
        }
        else if (record.Character.Availability == CharacterAvailabilities.RecipeOnly)
        {
            scannedContainer.gameObject.SetActive(false);
            scannedBadge.gameObject.SetActive(false);
        }
        else
        {
            scannedContainer.gameObject.SetActive(true);
            scannedCheckbox.sprite = record.IsScanned ? yesSprite : noSprite;
            scannedBadge.gameObject.SetActive(record.IsScanned);
        }
        
        // Layout for scanned but unowned characters: hides the level widgets and experience,
        // replaces the description, and moves and enlarges both checkbox rows.
        if (!record.IsOwned && record.IsScanned)
        {
            levelContainer.gameObject.SetActive(false);
            assistDescriptionBody.text = "When you unlock this Shopkin and add it to your helper team, you'll earn extra experience!";
            experienceBar.gameObject.SetActive(false);
            levelBadge.gameObject.SetActive(false);

            scannedContainer.transform.localPosition = scannedStartPos + scannedOffsetForLocked;
            scannedContainer.transform.localScale = new Vector3(1.5f,1.5f,1.5f);

            ownedContainer.transform.localPosition = unlockedStartPos + unlockedOffsetForLocked;
            ownedContainer.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
        }
        else
        {
            // The level row shows only while the raise-cap button is not active in the hierarchy.
            levelContainer.gameObject.SetActive(!raiseLevelCapButton.gameObject.activeInHierarchy);
            experienceBar.gameObject.SetActive(true);
            levelBadge.gameObject.SetActive(true);

            scannedContainer.transform.localPosition = scannedStartPos;
            scannedContainer.transform.localScale = Vector3.one;

            ownedContainer.transform.localPosition = unlockedStartPos;
            ownedContainer.transform.localScale = Vector3.one;

        }
        
        // Stopping first means a repeated call never runs two scan animations at once.
        StopCoroutine("AnimateScan");
        if (showMode == ShowModes.AnimatedScan)
        {           
            StartCoroutine("AnimateScan");
        }
        else
        {
            scanFlashImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Times every step with unscaled delta time, so it keeps running when Time.timeScale is zero.
    /// The steps are a flash, a pause, the badge slam, a half-length pause, then restoring the
    /// shared elements.
    /// </summary>
    protected IEnumerator AnimateScan()
    {
        scanFlashImage.gameObject.SetActive(true);
        {
            float timer = 0f;
            while (timer < scanFlashDuration)
            {
                // The normalized time is mapped through the curve to the flash's alpha. For
                // example, a 0.5s flash at timer 0.25 evaluates the curve at 0.5.
                float lerp = Mathf.Clamp01(timer / scanFlashDuration);
                float value = scanFlashCurve.Evaluate(lerp);
                scanFlashImage.color = new Color(1f, 1f, 1f, value);

                yield return null;
                // The timer advances after the yield, so the first frame uses time zero.
                timer += Time.unscaledDeltaTime;
            }
        }
        scanFlashImage.gameObject.SetActive(false);

        // Wait for a beat.
        {
            float timer = 0f;
            while (timer < scanPauseDuration)
            {
                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }

        scannedCheckbox.sprite = noSprite;
        bool badgeDone = false;
        scannedBadge.gameObject.SetActive(true);
        // The DidEnd callback sets a flag that the loop polls each frame, so the sound and
        // checkmark wait for the slam to finish.
        scannedBadge.Play().DidEnd((_) => badgeDone = true);
        while (!badgeDone)
        {
            yield return null;
        }
        SoundPlayer.Play(badgeSlamAudio);
        scannedCheckbox.sprite = yesSprite;

        // Wait for a beat.
        {
            float timer = 0f;
            while (timer < scanPauseDuration * 0.5f)
            {
                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }

        // Bring back the elements we moved away.
        var sharedElements = menu.SharedElements;
        sharedElements.BackButton = true;
        sharedElements.AccountExperienceCounter = true;
        sharedElements.CoinCounter = ElementModes.Interactable;
        sharedElements.GemCounter = ElementModes.Interactable;
        menu.SharedElements = sharedElements;
        Singleton<MenuController>.Shared.UpdateSharedElements();

        // In AnimatedScan mode this is the first point where the dialog can be closed by button.
        closeButton.gameObject.SetActive(true);
    }
}
