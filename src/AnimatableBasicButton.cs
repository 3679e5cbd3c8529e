/*
 * While a press is held, scales this transform's x and y by BumpScale every LateUpdate.
 */
using UnityEngine;

public class AnimatableBasicButton
: BasicButton {
	protected void LateUpdate() {
		if(IsPressInProgress) {
			var scale = transform.localScale;
			scale.x *= BumpScale;
			scale.y *= BumpScale;
			transform.localScale = scale;
		}
	}
}
