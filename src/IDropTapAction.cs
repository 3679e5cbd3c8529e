/// <summary>
/// A drop that acts when tapped; true means the tap was used and starts no chain.
/// </summary>
public interface IDropTapAction {
	bool AttemptInvoke();
}
