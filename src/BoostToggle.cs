/*
 * Drives one boost's toggle button in the menu. Awake records the scene's starting sprite,
 * description color and cost material as the off look, and Start fills in the texts and subscribes
 * to Boosts.Shared.BoostDidChangeState, so the visuals follow any state change, including ones
 * made elsewhere. A click turns the boost off, or turns it on when the player's coins cover every
 * enabled boost plus this one. A successful enable plays a coin particle storm; a failed one is
 * passed up the hierarchy to an IBoostEnableFailedHandler. Warn flashes the cost text, and a
 * visual change or disabling stops it.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class BoostToggle : 
    MonoBehaviour,
    BasicButton.IClickHandler
{
    public interface IBoostEnableFailedHandler
    {
        bool OnBoostEnableFailed(BoostNames boostName);
    }

    [SerializeField] private BoostNames boostName;
    [SerializeField] private BasicButton button;
    [SerializeField] private Image backgroundImage;
    private Sprite offSprite;
    [SerializeField] private Sprite onSprite;

    [SerializeField] private TextMeshProUGUI descriptionText;
    private Color offDescriptionColor;
    [SerializeField] private Color onDescriptionColor;

    [SerializeField] private TextMeshProUGUI costText;
    private Material offCostMaterial;
    [SerializeField] private Material onCostMaterial;
    private Color costBaseColor;

    [SerializeField] private int warnPulses;
    [SerializeField] private float warnFlashDuration;
    [SerializeField] private Color warnFlashColor;

    [SerializeField] private ParticleStorm coinStormPrefab;
    [SerializeField] private float coinStormDuration;
    /// <summary>
    /// Holds the most recent coin storm, so a new enable or OnDisable can cancel it and only one
    /// storm plays at a time.
    /// </summary>
    private CancelablePromise coinStorm;

    protected void Awake()
    {
        this.offSprite = this.backgroundImage.sprite;
        this.offDescriptionColor = this.descriptionText.color;
        this.offCostMaterial = this.costText.fontMaterial;
        this.costBaseColor = this.costText.color;
    }

    protected void OnDisable()
    {
        this.costText.color = this.costBaseColor;
        this.StopCoroutine("WarnRoutine");

        if (this.coinStorm != null)
            this.coinStorm.Cancel();
    }

    protected void Start()
    {
        this.descriptionText.text =
            Boosts.Shared.GetDescription(this.boostName);

        this.costText.text =
            Boosts.Shared.GetCoinCost(this.boostName).ToString();

        this.ChangeVisuals(Boosts.Shared.GetState(this.boostName));
        Boosts.Shared.BoostDidChangeState += this.OnBoostDidChangeState;
    }

    private void OnBoostDidChangeState(BoostNames name, bool state)
    {
        if (name == this.boostName)
            this.ChangeVisuals(state);
    }

    /// <summary>
    /// Reads the state back from Boosts and applies the matching sprite, description color and cost
    /// material. It also stops any warning flash, which would otherwise keep overwriting the reset
    /// cost color.
    /// </summary>
    private void ChangeVisuals(bool visualState)
    {
        bool state = Boosts.Shared.GetState(this.boostName);

        this.backgroundImage.sprite = state ? this.onSprite : this.offSprite;
        this.descriptionText.color = state ? this.onDescriptionColor : this.offDescriptionColor;
        this.costText.fontMaterial = 
            state ? this.onCostMaterial : this.offCostMaterial;
        this.costText.color = this.costBaseColor;

        // The string form only stops coroutines started by name, which matches how Warn starts
        // WarnRoutine.
        this.StopCoroutine("WarnRoutine");
    }

    public bool OnClicked(BasicButton source)
    {
        // Returns true for this toggle's own button even when the tutorial mode blocks the action,
        // so the click is still consumed. Other buttons get false, so they are left to other
        // handlers.
        if (source == this.button)
        {
            if (Tutorial.State.NavigationMode ==
                Tutorial.NavigationModes.Free)
            {
                bool state = Boosts.Shared.GetState(this.boostName);
                if (state)
                {
                    Boosts.Shared.ChangeState(this.boostName, false);
                    MenuController.Shared.CoinCounter.MakeLive();
                }
                else
                {
                    int coinCost = Boosts.Shared.GetCoinCost(this.boostName);

                    // Coins are compared against a running reservation rather than deducted here.
                    // For example, with 100 coins, 60 already committed and a cost of 50, the sum
                    // of 110 fails and the failure handler runs instead.
                    if (Player.Shared.Coins >=
                        Boosts.Shared.TotalCost + coinCost)
                    {
                        Boosts.Shared.ChangeState(this.boostName, true);

                        if (this.coinStorm != null)
                            this.coinStorm.Cancel();
                        this.coinStorm = this.coinStormPrefab.CreateAndPlay(
                            MenuController.Shared.CoinCounter.CenterPivot,
                            this.transform,
                            this.coinStormDuration,
                            coinCost);
                        MenuController.Shared.CoinCounter.MakeLive();
                    }
                    else
                    {
                        Hierarchy.HandleEvent
                            <BoostToggle.IBoostEnableFailedHandler>
                            (
                                this,
                                x =>
                                {
                                    return x.OnBoostEnableFailed(this.boostName);
                                }
                            );
                    }
                }
            }
            return true;
        }
        return false;
    }

    public void Warn()
    {
        this.StartCoroutine("WarnRoutine");
    }

    protected System.Collections.IEnumerator WarnRoutine()
    {
        for (int i = 0; i < this.warnPulses; i++)
        {
            // Steps Flash by hand so its yields pass through this coroutine. Stopping WarnRoutine
            // by name therefore stops the nested flash too; three pulses of 0.5 seconds take about
            // 1.5 seconds.
            var iterator = this.Flash(
                this.warnFlashColor, this.warnFlashDuration);
            while (iterator.MoveNext())
                yield return iterator.Current;
        }

        this.costText.color = this.costBaseColor;
    }

    private System.Collections.IEnumerator Flash(Color color, float duration)
    {
        float timer = 0;
        // Uses unscaled time so the flash still runs when the time scale is zero. The color moves
        // from the flash color back to the base color, and the last line forces the base color,
        // because the loop can exit before lerp reaches 1.
        while (timer < duration)
        {
            float lerp = Mathf.Clamp01(timer / duration);
            this.costText.color = Color.Lerp(color, this.costBaseColor, lerp);

            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        this.costText.color = this.costBaseColor;
    }
}
