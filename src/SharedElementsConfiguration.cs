using System;

/// <summary>
/// Which shared elements a menu shows while it is key. A struct, so a copy can be changed and
/// assigned back without touching the menu's own value.
/// </summary>
[Serializable]
public struct SharedElementsConfiguration {
	public bool BackButton;
	public bool BackViaDialogFade;
	public bool AccountExperienceCounter;
	public ElementModes CoinCounter;
	public ElementModes GemCounter;
	public FooterButton.Names LeftFooterButton;
	public FooterButton.Names RightFooterButton;
}
