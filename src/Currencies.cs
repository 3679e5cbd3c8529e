/// <summary>
/// The kinds of economy amount. The values are saved in assets and mail, so the order is fixed.
/// </summary>
public enum Currencies {
	Coins,
	Gems,
	Lives
}
