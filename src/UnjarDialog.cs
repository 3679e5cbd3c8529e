/*
 * Presents the result of opening a jar: the jar animation, then a panel describing the character
 * and any coin or gem reward. ChangeResult fills the panel, starts the jar, keeps the panel hidden
 * and fades a dark background in. The jar calls NotifyPopped when its opening finishes, which
 * holds briefly, fades the background out, plays the menu's enter animation and shows the panel.
 * Closing by button or back runs Finish, which flies gems and then coins to their counters before
 * hiding the menu, and IsAnimationRunning blocks a second close meanwhile.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Menu))]
public class UnjarDialog : Singleton<UnjarDialog>, BasicButton.IClickHandler, IMenuListener {
    private Menu menu;
    [SerializeField] private Jar jar;
    [SerializeField] private MeshRenderer backgroundRenderer;

    [SerializeField] private RectTransform panel;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI assistDescriptionText;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private Image messageIcon;
    [SerializeField] private BasicButton closeButton;
    [SerializeField] private Image rarityBadge;

    [SerializeField] private Image scannedCheckbox;
    [SerializeField] private RectTransform scannedBadge;

    [SerializeField] private Image portraitEdge;

    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    [SerializeField] private string newMessage;
    [SerializeField] private string duplicateMessage;

    [SerializeField] private ParticleStorm coinStorm;
    [SerializeField] private ParticleStorm gemStorm;
    [SerializeField] private AudioClip coinSound;

    private CancelablePromise coinPromise;
    private CancelablePromise gemPromise;

    private Character character;

    private int gemCount;
    private int coinCount;
    /// <summary>
    /// Set by Finish and cleared only by ChangeResult, so input stays blocked after closing until
    /// the next result is shown.
    /// </summary>
    private bool isFinishing;

    void IMenuListener.OnBegan() {}

    void IMenuListener.OnEnded() {
        // Ending the menu stops the fades and any finish sequence part way.
        StopAllCoroutines();
    }

    void IMenuListener.OnSuspended() {}

    void IMenuListener.OnResumed() {}

    void IMenuListener.OnBackClicked() {
        // Closing is blocked while the close sequence runs, coins or gems flying or waiting to
        // hide, so it cannot start twice.
        if (IsAnimationRunning) {
            return;
        }

        // Counts the tutorial step as the close button does.
        Singleton<Tutorial>.Shared.IncrementFTUProgress();
        Finish();
    }

    bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
        if (IsAnimationRunning) {
            // While busy every click returns true, as a close does; only a non-close button
            // outside that time returns false.
            return true;
        }

        if (source == closeButton) {
            Singleton<Tutorial>.Shared.IncrementFTUProgress();
            Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);

            Finish();
            return true;
        }

        return false;
    }

    public bool IsAnimationRunning => isFinishing
                                      || CancelablePromise.IsRunning(coinPromise)
                                      || CancelablePromise.IsRunning(gemPromise);

    protected void Awake() {
        Register();
        menu = GetComponent<Menu>();
    }

    protected void OnEnable() {
        jar.gameObject.SetActive(true);
    }

    protected void OnDisable() {
        if (jar != null) {
            jar.gameObject.SetActive(false);
        }

        // character is null until the first ChangeResult; the last shown character's doll is
        // unloaded whenever the dialog is disabled.
        if (character != null) {
            character.UnloadDoll();
        }
    }

    public void ChangeResult(Market.JarBuyResult result, Market.JarBuyOption option) {
        character = result.Character;
        var record = Singleton<Player>.Shared.GetRecord(result.Character);
        jar.Begin(result.Character, option);
        nameText.text = result.Character.DisplayName;
        nameText.fontSharedMaterial = result.Character.Rarity.NameFontMaterial;
        assistDescriptionText.text = record.Description;
        messageText.text = result.WasDuplicate ? duplicateMessage : newMessage;
        messageIcon.gameObject.SetActive(result.WasDuplicate);

        // Stays hidden until PoppedRoutine finishes its fade.
        panel.gameObject.SetActive(false);

        rarityBadge.sprite = result.Character.Rarity.BadgeSprite;

        scannedBadge.gameObject.SetActive(record.IsScanned);

        portraitEdge.color = result.Character.Rarity.RarityColor;

        scannedCheckbox.sprite = record.IsScanned ? onSprite : offSprite;

        gemCount = 0;
        // At most one count is nonzero: 50 gems received gives gemCount 50 and coinCount 0, and
        // any other currency leaves both 0 so Finish flies nothing.
        if (result.Received.Currency == Currencies.Gems) {
            gemCount = result.Received.Count;
        }

        coinCount = 0;
        if (result.Received.Currency == Currencies.Coins) {
            coinCount = result.Received.Count;
        }
        isFinishing = false;

        // Coroutines started by name must be stopped by name; stopping a pending PoppedRoutine
        // keeps an earlier jar's reveal from showing this result's panel early.
        StopCoroutine(nameof(PoppedRoutine));
        StartCoroutine(nameof(PrepareRoutine));
    }

    public void NotifyPopped() {
        // Stops the fade-in so the two routines never both write the background alpha.
        StopCoroutine(nameof(PrepareRoutine));
        StartCoroutine(nameof(PoppedRoutine));
    }

    protected IEnumerator PrepareRoutine() {
        backgroundRenderer.enabled = true;
        {
            var timer = 0f;
            while (timer < 0.5f) {
                // Unscaled time keeps the fade running when the time scale is zero; at 0.25
                // seconds the alpha is 0.5.
                var lerp = Mathf.Clamp01(timer / 0.5f);
                backgroundRenderer.material.color = new Color(0, 0, 0, lerp);

                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }
        // The loop exits before drawing alpha 1, so full opacity is set here.
        backgroundRenderer.material.color = new Color(0, 0, 0, 1);
    }

    protected IEnumerator PoppedRoutine() {
        {
            var timer = 0f;
            // Holds the opaque background for 1.25 seconds before fading out.
            while (timer < 1.25f) {
                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }

        {
            var timer = 0f;
            while (timer < 0.5f) {
                var lerp = Mathf.Clamp01(timer / 0.5f);
                backgroundRenderer.material.color = new Color(0, 0, 0, 1f - lerp);

                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }

        backgroundRenderer.enabled = false;

        // show the UI with animation
        menu.Animator.Play(Menu.EnterStateId, Menu.BaseLayerIndex, 0);
        var sharedElements = menu.SharedElements;
        sharedElements.BackButton = true;
        sharedElements.BackViaDialogFade = true;
        Singleton<MenuController>.Shared.ChangeSharedElements(sharedElements);

        panel.gameObject.SetActive(true);
    }

    private void Finish() {
        // Set before the coroutine starts so IsAnimationRunning is already true for any click in
        // the same frame.
        isFinishing = true;
        StartCoroutine(FinishIE());
    }

    private IEnumerator FinishIE() {
        // Gems fly first and coins second, each followed by a two-second wait; with no reward Hide
        // is called inside Finish itself, since a coroutine runs synchronously until its first
        // yield.
        if (gemCount > 0) {
            gemPromise = gemStorm.CreateAndPlay(
                closeButton.transform,
                Singleton<MenuController>.Shared.GemCounter.CenterPivot,
                ParticleStorm.StandardDuration,
                gemCount
            );
            SoundPlayer.Play(coinSound, 1.0f, 1.0f);
            Singleton<MenuController>.Shared.AnimateEconomyUpdate();
            yield return new WaitForRealSeconds(2f);
        }

        if (coinCount > 0) {
            coinPromise = coinStorm.CreateAndPlay(
                closeButton.transform,
                Singleton<MenuController>.Shared.CoinCounter.CenterPivot,
                ParticleStorm.StandardDuration,
                coinCount
            );
            SoundPlayer.Play(coinSound, 1.0f, 1.0f);
            Singleton<MenuController>.Shared.AnimateEconomyUpdate();
            yield return new WaitForRealSeconds(2f);
        }

        Singleton<MenuController>.Shared.Hide(this);
    }
}
