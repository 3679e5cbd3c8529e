/**
 * A gain or loss in a player's economy.
 */
[System.Serializable]
public struct EconomyAmount {

	/// <summary>
	/// Count may be negative for a loss; nothing here checks its sign.
	/// </summary>
	public EconomyAmount(Currencies currency, int count) {
		Currency = currency;
		Count = count;
	}

	public override string ToString() {
		return Count + GetCurrencySymbol(Currency);
	}

	/// <summary>
	/// Unknown currencies get no symbol, so ToString then shows only the number.
	/// </summary>
	public static string GetCurrencySymbol(Currencies currency) {
		switch (currency) {
			case Currencies.Coins:
				return "C";
			case Currencies.Gems:
				return "G";
			case Currencies.Lives:
				return "L";
			default:
				return string.Empty;
		}
	}

	/** What is being gained or lost? */
	public Currencies Currency;

	/** How many points of the currency are being gained or lost? */
	public int Count;
}
