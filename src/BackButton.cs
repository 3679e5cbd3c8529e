/*
 * Handles only clicks from itself, passing them to MenuController's back action and reporting them
 * handled.
 */
using UnityEngine;


public class BackButton
: BasicButton
, BasicButton.IClickHandler {
	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if(source == this) {
			MenuController.Shared.OnBackClicked();
			return true;
		}
		return false;
	}
}
