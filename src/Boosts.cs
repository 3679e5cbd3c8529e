/*
 * A singleton that stores each boost's description, coin cost and on/off flag in the serialized
 * records array, indexed by casting a BoostNames value to int, along with fixed tuning amounts.
 * ChangeState is the only place a flag changes. It recomputes TotalCost and raises
 * BoostDidChangeState only when the flag actually flips. The event starts with an empty delegate,
 * so Invoke is safe with no subscribers.
 */
using UnityEngine;

public class Boosts : Singleton<Boosts>
{
    public delegate void BoostDidChangeStateDelegate(
        BoostNames name, bool state);
    public event BoostDidChangeStateDelegate BoostDidChangeState = delegate {};

    /// <summary>
    /// Clear iterates 0 to 5 with this count, so records needs an entry for each of those indices.
    /// </summary>
    public const int BoostNameCount = 6;
    [SerializeField] private int moreScorePer100;
    public int MoreScorePer100 { get { return this.moreScorePer100; } }

    [SerializeField] private int moreCoinsPer100;
    public int MoreCoinsPer100 { get { return this.moreCoinsPer100; } }

    [SerializeField] private int moreExperiencePer100;
    public int MoreExperiencePer100 { get { return this.moreExperiencePer100; } }

    [SerializeField] private int moreTimeAmount;
    public int MoreTimeAmount { get { return this.moreTimeAmount; } }

    [SerializeField] private int moreHatsChainLengthModifier;
    public int MoreHatsChainLengthModifier { get { return this.moreHatsChainLengthModifier; } }

    [SerializeField] private int moreAssistsPer100;
    public int MoreAssistsPer100 { get { return this.moreAssistsPer100; } }

    [System.Serializable]
    public class BoostRecord
    {
        [SerializeField] private string description;
        public string Description { get { return this.description; } }
        [SerializeField] private int coinCost;
        public int CoinCost { get { return this.coinCost; } }
        /// <summary>
        /// Private and without SerializeField, so Unity does not save it: every boost starts off
        /// each run.
        /// </summary>
        private bool state;
        public bool State { get { return this.state; } set { this.state = value; } }
    }
    [SerializeField] private BoostRecord[] records;

    private int totalCost;

    protected void Awake()
    {
        this.Register();
    }

    public string GetDescription(BoostNames name)
    {
        return this.records[(int)name].Description;
    }

    public int GetCoinCost(BoostNames name)
    {
        return this.records[(int)name].CoinCost;
    }

    public bool GetState(BoostNames name)
    {
        return this.records[(int)name].State;
    }

    public void ChangeState(BoostNames name, bool state)
    {
        BoostRecord record = this.records[(int)name];
        if (record.State != state)
        {
            record.State = state;
            this.RecalculateCost();
            this.BoostDidChangeState.Invoke(name, state);
        }
    }

    public int TotalCost { get { return this.totalCost; } }

    private void RecalculateCost()
    {
        this.totalCost = 0;
        for (int i = 0; i < this.records.Length; i++)
        {
            BoostRecord record = this.records[i];
            if (record.State)
                this.totalCost += record.CoinCost;
        }
    }

    public void Clear()
    {
        for (int i = 0; i < BoostNameCount; i++)
            this.ChangeState((BoostNames)i, false);
    }
}
