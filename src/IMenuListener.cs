/// <summary>
/// Told by Menu of its lifecycle; OnBegan runs before the menu's object is activated.
/// </summary>
public interface IMenuListener {
	void OnBegan();
	void OnEnded();
	void OnSuspended();
	void OnResumed();
	void OnBackClicked();
}
