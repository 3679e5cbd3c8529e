/// <summary>
/// How a shared counter shows under a menu.
/// </summary>
public enum ElementModes {
	NotVisible,
	NotInteractable,
	Interactable,
}
