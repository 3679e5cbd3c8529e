/*
 * Runs the shop. It configures Unity IAP with the gem packs and tracks store loading through
 * States. Completed real-money purchases become gems. Gems or coins are spent for coins, lives,
 * character jars, a premium slot, quest skips and level cap raises, each attempted inside a
 * Persistence save scope and granting rewards only when the spend succeeds. Jar picks favour
 * unowned characters through a persisted counter of jars since the last unlock. Relative value
 * figures for each option list are computed against its first entry.
 */
using System;
using System.Collections.Generic;
using AudioClip = UnityEngine.AudioClip;
using Vector3 = UnityEngine.Vector3;
using Application = UnityEngine.Application;
using RuntimePlatform = UnityEngine.RuntimePlatform;
using Debug = UnityEngine.Debug;
using Mathf = UnityEngine.Mathf;
using Purchasing = UnityEngine.Purchasing;

public class Market : Singleton<Market>, Purchasing.IStoreListener
{
    /// <summary>
    /// Awake starts at NotLoaded and Load moves to Loading. The store callbacks then move to Loaded
    /// on success, or back to NotLoaded on failure so Load can run again.
    /// </summary>
    public enum States
    {
        Deserializing,
        NotLoaded,
        Loading,
        Loaded
    }

    /// <summary>
    /// Serialized ids and gem count come from the inspector, while availability, price and
    /// localized text are filled in by the store callbacks.
    /// </summary>
    [Serializable]
    public class GemBuyOption
    {
        [UnityEngine.SerializeField]
        private string internalId;

        [UnityEngine.SerializeField]
        private string appleAppStoreSKU;

        [UnityEngine.SerializeField]
        private string googlePlayStoreSKU;

        [UnityEngine.SerializeField]
        private int gemsGained;

        private bool isAvailable;

        /// <summary>
        /// Store price times 10000, truncated to a whole number, so 0.99 becomes 9900. It is zero
        /// while the pack is unavailable.
        /// </summary>
        private long currencyCost;

        private string localizedTitle;

        private string localizedDescription;

        private string localizedCost;

        /// <summary>
        /// Gems per currency unit relative to the first available priced pack, set by
        /// CalculateGemBuyValues.
        /// </summary>
        private float value;

        public string InternalId
        {
            get { return internalId; }
        }

        public string AppleAppStoreSKU
        {
            get { return appleAppStoreSKU; }
        }

        public string GooglePlayStoreSKU
        {
            get { return googlePlayStoreSKU; }
        }

        public int GemsGained
        {
            get { return gemsGained; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
        }

        public long CurrencyCost
        {
            get { return currencyCost; }
        }

        public string LocalizedTitle
        {
            get { return localizedTitle; }
        }

        public string LocalizedDescription
        {
            get { return localizedDescription; }
        }

        public string LocalizedCost
        {
            get { return localizedCost; }
        }

        public float Value
        {
            get { return value; }
        }

        /// <summary>
        /// Called when the store fails to initialize or has no purchasable product for this pack.
        /// CalculateGemBuyValues skips options in this state.
        /// </summary>
        public void MakeUnavailable()
        {
            isAvailable = false;
            currencyCost = 0;
            localizedTitle = string.Empty;
            localizedCost = string.Empty;
        }

        public void MakeAvailable(long currencyCost, string localizedTitle, string localizedDescription, string localizedCost)
        {
            isAvailable = true;
            this.currencyCost = currencyCost;
            this.localizedTitle = localizedTitle;
            this.localizedDescription = localizedDescription;
            this.localizedCost = localizedCost;
        }

        public void ChangeValue(float value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Coins bought with gems. Value is computed in Awake relative to the first entry of the list.
    /// </summary>
    [Serializable]
    public class CoinBuyOption
    {
        [UnityEngine.SerializeField]
        private string title;

        [UnityEngine.SerializeField]
        private int gemCost;

        [UnityEngine.SerializeField]
        private int coinsGained;

        private float value;

        public string Title
        {
            get { return title; }
        }

        public int GemCost
        {
            get { return gemCost; }
        }

        public int CoinsGained
        {
            get { return coinsGained; }
        }

        public float Value
        {
            get => value;
            set => this.value = value;
        }
    }

    /// <summary>
    /// Lives bought with gems. Value is computed in Awake relative to the first entry of the list.
    /// </summary>
    [Serializable]
    public class LifeBuyOption
    {
        [UnityEngine.SerializeField]
        private int gemCost;

        [UnityEngine.SerializeField]
        private int livesGained;

        private float value;

        public int GemCost
        {
            get { return gemCost; }
        }

        public int LivesGained
        {
            get { return livesGained; }
        }

        public float Value
        {
            get => value;
            set => this.value = value;
        }
    }

    /// <summary>
    /// A jar paid with Cost that grants one random character drawn from any of the listed rarities.
    /// </summary>
    [Serializable]
    public class JarBuyOption
    {
        [UnityEngine.SerializeField]
        private string internalId;

        [UnityEngine.SerializeField]
        private EconomyAmount cost;

        [UnityEngine.SerializeField]
        private string title;

        [UnityEngine.SerializeField]
        private string description;

        [UnityEngine.SerializeField]
        private Rarity[] rarities;

        [UnityEngine.SerializeField]
        private UnityEngine.Texture jarLidTexture;

        public string InternalId
        {
            get { return internalId; }
        }

        public EconomyAmount Cost
        {
            get { return cost; }
        }

        public string Title
        {
            get { return title; }
        }

        public string Description
        {
            get { return description; }
        }

        public Rarity[] Rarities
        {
            get { return rarities; }
        }

        public UnityEngine.Texture JarLidTexture
        {
            get { return jarLidTexture; }
        }
    }

    /// <summary>
    /// Success is judged only by a positive Paid.Count.
    /// </summary>
    public class EconomyBuyResult
    {
        public EconomyAmount Paid;
        public static readonly EconomyBuyResult Fail = new EconomyBuyResult();

        public bool WasSuccessful { get { return Paid.Count > 0; } }
    }

    public class EconomyTradeResult : EconomyBuyResult
    {
        public EconomyAmount Received;
        /// <summary>
        /// new hides the inherited Fail so that each result type exposes a failure value of its own
        /// type.
        /// </summary>
        public static readonly new EconomyTradeResult Fail = new EconomyTradeResult();
    }

    [Serializable]
    public class JarBuyResult : EconomyTradeResult
    {
        public Character Character;
        public new static readonly JarBuyResult Fail = new JarBuyResult();

        /// <summary>
        /// In the jar purchase, Received is assigned only when the picked character was already
        /// owned, holding the duplicate coins.
        /// </summary>
        public bool WasDuplicate { get { return Received.Count > 0; } }
    }

    public delegate void StateChangedDelegate(States state);
    public event StateChangedDelegate StateChanged;

    /// <summary>
    /// A null reason means success. ProcessPurchase raises the event with null and OnPurchaseFailed
    /// with the error.
    /// </summary>
    public delegate void PurchaseCompletedDelegate(Purchasing.PurchaseFailureReason? failureReason);
    /// <summary>
    /// Static, so subscribers attach to the type rather than to the registered instance.
    /// </summary>
    public static event PurchaseCompletedDelegate PurchaseCompleted;

    public const string KeyPrefix = "Market.";
    public const string JarsSinceLastUnlockKey = "JarsSinceLastUnlock";
    /// <summary>
    /// The counter loaded from the save is clamped to 0 through this limit.
    /// </summary>
    public const int JarsSinceLastUnlockSafetyLimit = 100;

    [UnityEngine.SerializeField]
    GemBuyOption[] gemBuyOptions;
    [UnityEngine.SerializeField]
    CoinBuyOption[] coinBuyOptions;
    [UnityEngine.SerializeField]
    LifeBuyOption[] lifeBuyOptions;
    [UnityEngine.SerializeField]
    JarBuyOption[] jarBuyOptions;
    [UnityEngine.SerializeField]
    int premiumSlotGemCost;
    [UnityEngine.SerializeField]
    int skipMainlineQuestGemCost;

    States state;
    Purchasing.ConfigurationBuilder config;
    Purchasing.IStoreController storeController;
    Purchasing.IExtensionProvider storeExtensions;
    Purchasing.InitializationFailureReason initFailureReason;
    Purchasing.PurchaseFailureReason purchaseFailureReason;

    [UnityEngine.SerializeField]
    int baseNotOwnedUnjarWeighting;

    [UnityEngine.SerializeField]
    int incrementalNotOwnedUnjarWeighting;

    /// <summary>
    /// Number of jar purchases since the last one that unlocked a new character.
    /// </summary>
    int jarsSinceLastUnlock;

    [UnityEngine.SerializeField]
    AudioClip buySound;

    public GemBuyOption[] GemBuyOptions { get { return gemBuyOptions; } }
    public CoinBuyOption[] CoinBuyOptions { get { return coinBuyOptions; } }
    public LifeBuyOption[] LifeBuyOptions { get { return lifeBuyOptions; } }
    public JarBuyOption[] JarBuyOptions { get { return jarBuyOptions; } }
    public int PremiumSlotGemCost { get { return premiumSlotGemCost; } }
    public int SkipMainlineQuestGemCost { get { return skipMainlineQuestGemCost; } }

    public States State { get { return state; } }
    public Purchasing.InitializationFailureReason InitFailureReason { get { return initFailureReason; } }
    public Purchasing.PurchaseFailureReason PurchaseFailureReason { get { return purchaseFailureReason; } }

    /// <summary>
    /// Weight of each unowned character in a jar pick. For example, base 5 and incremental 2 after
    /// 3 duplicate jars give 5 + 3 * 2 = 11, while owned characters weigh 1.
    /// </summary>
    public int NotOwnedUnjarWeighting { get { return baseNotOwnedUnjarWeighting + jarsSinceLastUnlock * incrementalNotOwnedUnjarWeighting; } }

    protected void Awake()
    {
        Register();

        // Reads the saved counter, defaulting to 0, so a stored 250 would load as 100.
        jarsSinceLastUnlock = Mathf.Clamp(Persistence.GetInt(JarsSinceLastUnlockKey, 0), 0, JarsSinceLastUnlockSafetyLimit);
        Debug.LogFormat(this, "{0} jars since last unlock", jarsSinceLastUnlock);

        // Coin and life values need only serialized data, so they are ready before the store
        // loads. Gem values wait for OnInitialized because they need prices.
        CalculateCoinBuyValues();
        CalculateLifeBuyValues();

        state = States.NotLoaded;
        config = Purchasing.ConfigurationBuilder.Instance(Purchasing.StandardPurchasingModule.Instance());

        // Each gem pack is registered as a consumable under its internal id, mapped to its App
        // Store and Google Play SKUs, before Load hands the configuration to UnityPurchasing.
        for (int i = 0; i < gemBuyOptions.Length; i++)
        {
            var option = gemBuyOptions[i];
            config.AddProduct(option.InternalId, Purchasing.ProductType.Consumable, new Purchasing.IDs
            {
                { option.AppleAppStoreSKU, Purchasing.AppleAppStore.Name },
                { option.GooglePlayStoreSKU, Purchasing.GooglePlay.Name }
            });
        }

        Load();
    }

    /// <summary>
    /// StateChanged is raised only on an actual change, so repeated calls with the same state are
    /// silent.
    /// </summary>
    public void ChangeState(States state)
    {
        if (this.state == state) return;

        this.state = state;
        if (StateChanged != null) StateChanged(state);
    }

    /// <summary>
    /// Starts only from NotLoaded. A call while Loading or Loaded is logged and ignored.
    /// </summary>
    public void Load()
    {
        if (state != States.NotLoaded)
        {
            Debug.LogErrorFormat(this, "Ignoring store init, since the store is {0}", state);
        }
        else
        {
            Debug.LogFormat(this, "Initializing store");
            ChangeState(States.Loading);

            // Initialization is asynchronous, and the result arrives through OnInitialized or
            // OnInitializeFailed on this listener.
            Purchasing.UnityPurchasing.Initialize(this, config);
        }
    }

    void Purchasing.IStoreListener.OnInitializeFailed(Purchasing.InitializationFailureReason error)
    {
        Debug.LogErrorFormat(this, "Store initialization failed: {0}", error);

        // Drops the controller references and marks every pack unavailable. AttemptBuy and
        // RestoreTransactions also refuse to run until a later Load reaches Loaded.
        storeController = null;
        storeExtensions = null;

        for (int i = 0; i < gemBuyOptions.Length; i++)
        {
            GemBuyOption option = gemBuyOptions[i];
            option.MakeUnavailable();
        }

        initFailureReason = error;
        ChangeState(States.NotLoaded);
    }

    void Purchasing.IStoreListener.OnInitialized(Purchasing.IStoreController storeController, Purchasing.IExtensionProvider storeExtensions)
    {
        Debug.LogFormat(this, "Store initialization OK");

        this.storeController = storeController;
        this.storeExtensions = storeExtensions;

        for (int i = 0; i < gemBuyOptions.Length; i++)
        {
            GemBuyOption option = gemBuyOptions[i];
            // Products are looked up by the internal id registered in Awake, not by the store SKU.
            Purchasing.Product product = storeController.products.WithID(option.InternalId);

            if (product == null || !product.availableToPurchase)
            {
                Debug.LogFormat(this, "Gem buy option {0} has no matching purchase, or purchase is unavailable", option.InternalId);
                option.MakeUnavailable();
            }
            else
            {
                Debug.LogFormat(this, "Gem buy option {0} has matched to purchase {1}", option.InternalId, product.definition.storeSpecificId);
                var metadata = product.metadata;
                // The cast truncates anything past the fourth decimal of the price.
                option.MakeAvailable((long)(metadata.localizedPrice * 10000), metadata.localizedTitle, metadata.localizedDescription, metadata.localizedPriceString);
            }
        }

        // Runs after every pack's availability and cost are set, since each value is compared
        // against the first available priced pack.
        CalculateGemBuyValues();

        // Loaded is announced last, so StateChanged listeners see final prices and availability.
        ChangeState(States.Loaded);
    }

    void Purchasing.IStoreListener.OnPurchaseFailed(Purchasing.Product product, Purchasing.PurchaseFailureReason error)
    {
        Debug.LogErrorFormat("Purchase of {0} failed because {1}", product.definition.storeSpecificId, error);
        // Stored so the reason stays readable through PurchaseFailureReason after listeners have
        // run.
        purchaseFailureReason = error;
        if (PurchaseCompleted != null)
        {
            PurchaseCompleted(error);
        }
    }

    Purchasing.PurchaseProcessingResult Purchasing.IStoreListener.ProcessPurchase(Purchasing.PurchaseEventArgs ev)
    {
        GemBuyOption gemBuyOption = null;
        for (int i = 0; i < gemBuyOptions.Length; i++)
        {
            GemBuyOption option = gemBuyOptions[i];
            if (option.InternalId == ev.purchasedProduct.definition.id)
            {
                gemBuyOption = option;
                break;
            }
        }

        if (gemBuyOption == null)
        {
            Debug.LogErrorFormat(this, "Bought item {0} with no matching response int xaction {1}", ev.purchasedProduct.definition.storeSpecificId, ev.purchasedProduct.transactionID);
            // Pending leaves the transaction of an unknown product unconfirmed, so the store keeps
            // it rather than treating it as delivered. Listeners are not notified on this path.
            return Purchasing.PurchaseProcessingResult.Pending;
        }
        else
        {
            Debug.LogFormat(this, "Bought item {0} in xaction {1} which correspond to {2} gems", ev.purchasedProduct.definition.storeSpecificId, ev.purchasedProduct.transactionID, gemBuyOption.GemsGained);

            // Gems are granted through the save scope, together with the buy economy event.
            using (var save = Persistence.BeginSave())
            {
                Player.Shared.GainGems(gemBuyOption.GemsGained, Player.EconomyEvents.Buy, save);
            }

            Analytics.ReportPurchase(ev.purchasedProduct);
            Analytics.ReportGemsBought(gemBuyOption);
            SoundPlayer.Play(buySound);
        }

        // Listener exceptions are caught and logged, so a failing subscriber cannot prevent
        // Complete from being returned for an already granted purchase.
        try
        {
            if (PurchaseCompleted != null)
            {
                PurchaseCompleted(null);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // Complete confirms to the store that the consumable has been delivered.
        return Purchasing.PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Keeps only digit characters and parses them, so "$1.99" gives 199. TryParse fails on no
    /// digits or int overflow, leaving the result at 0.
    /// </summary>
    private int GuessCurrencyCost(string localizedPriceString)
    {
        string digits = string.Empty;
        for (int i = 0; i < localizedPriceString.Length; i++)
        {
            char c = localizedPriceString[i];
            if (char.IsDigit(c))
            {
                digits += c;
            }
        }

        int cost;
        int.TryParse(digits, out cost);
        return cost;
    }

    /// <summary>
    /// Only starts the store flow. Gems are granted later in ProcessPurchase, and success or
    /// failure arrives through PurchaseCompleted.
    /// </summary>
    public void AttemptBuy(GemBuyOption option)
    {
        if (state != States.Loaded)
        {
            Debug.LogErrorFormat(this, "Ignoring purchase initiation because store is {0}", state);
            return;
        }

        Debug.LogFormat(this, "Initiating purchase {0}", option.InternalId);
        storeController.InitiatePurchase(option.InternalId);
    }

    /// <summary>
    /// Spends GemCost gems and grants CoinsGained coins in one save scope. If the spend fails,
    /// nothing is granted and the shared Fail result is returned.
    /// </summary>
    public EconomyTradeResult AttemptBuy(CoinBuyOption option)
    {
        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpendGems(option.GemCost, save))
            {
                Player.Shared.GainCoins(option.CoinsGained, Player.EconomyEvents.Buy, save);
                SoundPlayer.Play(buySound);
                Analytics.ReportCoinsBought(option);
                return new EconomyTradeResult
                {
                    Paid = new EconomyAmount(Currencies.Gems, option.GemCost),
                    Received = new EconomyAmount(Currencies.Coins, option.CoinsGained)
                };
            }
            else
            {
                return EconomyTradeResult.Fail;
            }
        }
    }

    /// <summary>
    /// Same flow as the coin trade, but it grants lives and plays no buy sound.
    /// </summary>
    public EconomyTradeResult AttemptBuy(LifeBuyOption option)
    {
        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpendGems(option.GemCost, save))
            {
                Player.Shared.GainLives(option.LivesGained, Player.EconomyEvents.Buy, save);
                Analytics.ReportLivesBought(option);
                return new EconomyTradeResult
                {
                    Paid = new EconomyAmount(Currencies.Gems, option.GemCost),
                    Received = new EconomyAmount(Currencies.Lives, option.LivesGained)
                };
            }
            else
            {
                return EconomyTradeResult.Fail;
            }
        }
    }

    public JarBuyResult AttemptBuy(JarBuyOption option)
    {
        // Candidates are gathered before any spend, so a jar whose rarities yield no characters
        // returns Fail without charging.
        var characterRecords = new List<CharacterRecord>();
        for (int i = 0; i < option.Rarities.Length; i++)
        {
            var rarity = option.Rarities[i];
            var charactersForRarity = Shopdex.Main.GetCharactersWithRarity(rarity);
            foreach (var character in charactersForRarity)
            {
                var characterRecord = Player.Shared.GetRecord(character);
                characterRecords.Add(characterRecord);
            }
        }

        if (characterRecords.Count == 0)
        {
            return JarBuyResult.Fail;
        }

        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpend(option.Cost, save))
            {
                Debug.LogFormat(this, "Buying '{0}'", option.Title);
                // The weighting is read before the counter changes, so the pick uses the count
                // from jars bought so far.
                Debug.LogFormat(this, "Weighting toward not-owned character is {0}", NotOwnedUnjarWeighting);

                // Get a random character to give to the player from the given rarities
                var characterRecord = RandomUtils.PickRandomWeighted(characterRecords.ToArray(), record => record.IsOwned ? 1 : NotOwnedUnjarWeighting);

                // Paid is always the jar cost. Received is filled in only on the duplicate path
                // below.
                var result = new JarBuyResult { Character = characterRecord.Character, Paid = option.Cost };

                if (!characterRecord.IsOwned)
                {
                    // The player does NOT own this character right now
                    characterRecord.MakeOwned(save);
                    // An unlock resets the counter and writes it to the save, dropping the unowned
                    // weighting back to its base.
                    jarsSinceLastUnlock = 0;
                    save.SetInt(JarsSinceLastUnlockKey, jarsSinceLastUnlock);
                    Analytics.ReportJarBought(option, false);
                }
                else
                {
                    // The player already owns this character, so they get coins instead
                    int duplicateCoins = characterRecord.Character.Rarity.CoinsGainedForDuplicate;
                    Player.Shared.GainCoins(duplicateCoins, Player.EconomyEvents.DuplicateConsumed, save);
                    // A duplicate raises the counter for the next jar. It is clamped only when
                    // loaded in Awake, not here.
                    jarsSinceLastUnlock++;
                    save.SetInt(JarsSinceLastUnlockKey, jarsSinceLastUnlock);
                    Analytics.ReportJarBought(option, true);
                    result.Received = new EconomyAmount(Currencies.Coins, duplicateCoins);
                }

                // Both quest trackers see every successful jar result, duplicate or not, within
                // the same save scope.
                Player.Shared.DailyQuest.ConsumeUnjarResult(result, save);
                Player.Shared.MainlineQuest.ConsumeUnjarResult(result, save);

                return result;
            }
            else
            {
                return JarBuyResult.Fail;
            }
        }
    }

    /// <summary>
    /// Returns null, not Fail, when the slot is already unlocked, and no gems are spent in that
    /// case. Callers need to handle the null separately.
    /// </summary>
    public EconomyBuyResult AttemptBuyPremiumSlot()
    {
        if (Player.Shared.IsPremiumSlotUnlocked)
        {
            return null;
        }

        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpendGems(premiumSlotGemCost, save))
            {
                Player.Shared.RecordPremiumBonusSlotUnlocked(save);
                Analytics.ReportPremiumSlotBought(premiumSlotGemCost);
                return new EconomyBuyResult { Paid = new EconomyAmount(Currencies.Gems, premiumSlotGemCost) };
            }
        }

        // Reached when the gem spend fails, after the save scope has been disposed.
        return EconomyBuyResult.Fail;
    }

    /// <summary>
    /// Spends skipMainlineQuestGemCost gems and records the skip through Player, returning Fail
    /// when the spend fails.
    /// </summary>
    public EconomyBuyResult AttemptSkipMainlineQuest()
    {
        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpendGems(skipMainlineQuestGemCost, save))
            {
                Player.Shared.RecordMainlineQuestSkipped(save);
                Analytics.ReportMainlineQuestSkipBought(skipMainlineQuestGemCost);
                return new EconomyBuyResult { Paid = new EconomyAmount(Currencies.Gems, skipMainlineQuestGemCost) };
            }
        }

        return EconomyBuyResult.Fail;
    }

    /// <summary>
    /// Cost and raise amount come from the character's rarity. For example, a cost of 500 and an
    /// amount of 5 spend 500 coins and raise that character's cap by 5, and the quest trackers then
    /// see the updated record.
    /// </summary>
    public EconomyBuyResult AttemptRaiseLevelCap(Character character)
    {
        int cost = character.Rarity.LevelCapRaiseCoinCost;
        int amount = character.Rarity.LevelCapRaiseAmount;

        using (var save = Persistence.BeginSave())
        {
            if (Player.Shared.TrySpendCoins(cost, save))
            {
                var record = Player.Shared.GetRecord(character);
                record.RaiseLevelCap(amount, save);
                Analytics.ReportLevelCapRaised(character, amount, record.LevelIndexMax);
                Player.Shared.DailyQuest.ConsumeLevelCapIncreaseResult(record, save);
                Player.Shared.MainlineQuest.ConsumeLevelCapIncreaseResult(record, save);
                return new EconomyBuyResult { Paid = new EconomyAmount(Currencies.Coins, cost) };
            }
        }

        return EconomyBuyResult.Fail;
    }

    /// <summary>
    /// Restoring is offered only on iPhone players, matching the platform check in
    /// RestoreTransactions.
    /// </summary>
    public bool IsRestoreTransactionsFeatureAvailable { get { return (Application.platform == RuntimePlatform.IPhonePlayer); } }

    /// <summary>
    /// Requires Loaded because storeExtensions is set only by OnInitialized. On other platforms the
    /// call does nothing.
    /// </summary>
    public void RestoreTransactions()
    {
        if (state != States.Loaded)
        {
            Debug.LogErrorFormat(this, "Ignoring call to restore transactions, since store is {0}", state);
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var apple = storeExtensions.GetExtension<Purchasing.IAppleExtensions>();
            apple.RestoreTransactions(OnTransactionsRestored);
        }
    }

    /// <summary>
    /// Only logs the outcome, with no state change or event.
    /// </summary>
    void OnTransactionsRestored(bool ok)
    {
        if (ok)
        {
            Debug.LogFormat(this, "Transactions restored");
        }
        else
        {
            Debug.LogErrorFormat(this, "Transaction restoration failed");
        }
    }

    /// <summary>
    /// Each available priced pack gets its gems per currency unit divided by that of the first such
    /// pack. For example, 100 gems for 9900 first and 550 gems for 49900 later give values 1 and
    /// about 1.09. Unavailable packs keep their previous value, and zero-cost packs get 0 without
    /// becoming the base.
    /// </summary>
    void CalculateGemBuyValues()
    {
        float? baseValue = null;
        for (int i = 0; i < gemBuyOptions.Length; i++)
        {
            var option = gemBuyOptions[i];
            if (!option.IsAvailable) continue;

            if (option.CurrencyCost <= 0)
            {
                option.ChangeValue(0);
                continue;
            }

            float gemsPerCurrency = (float)option.GemsGained / option.CurrencyCost;
            if (!baseValue.HasValue)
            {
                baseValue = gemsPerCurrency;
                option.ChangeValue(1);
            }
            else
            {
                option.ChangeValue(gemsPerCurrency / baseValue.Value);
            }
        }
    }

    /// <summary>
    /// Coins per gem relative to entry 0. For example, 100 coins for 10 gems, then 600 coins for 50
    /// gems, give values 1 and 1.2.
    /// </summary>
    void CalculateCoinBuyValues()
    {
        float baseValue = 1;
        for (int i = 0; i < coinBuyOptions.Length; i++)
        {
            var option = coinBuyOptions[i];
            float coinsPerGem = (float)option.CoinsGained / option.GemCost;
            if (i == 0)
            {
                baseValue = coinsPerGem;
                option.Value = 1;
            }
            else
            {
                option.Value = coinsPerGem / baseValue;
            }
        }
    }

    /// <summary>
    /// Same calculation as the coin values, using lives per gem relative to the first life option.
    /// </summary>
    void CalculateLifeBuyValues()
    {
        float baseValue = 1;
        for (int i = 0; i < lifeBuyOptions.Length; i++)
        {
            var option = lifeBuyOptions[i];
            float livesPerGem = (float)option.LivesGained / option.GemCost;
            if (i == 0)
            {
                baseValue = livesPerGem;
                option.Value = 1;
            }
            else
            {
                option.Value = livesPerGem / baseValue;
            }
        }
    }
}
