/*
 * Drives the main camera background's alpha from this animator state's transition progress.
 */
using UnityEngine;


public class BackgroundDim : StateMachineBehaviour {
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var position = 0.0f;
		var transitionInfo = animator.GetAnimatorTransitionInfo(layerIndex);

		if(animator.GetCurrentAnimatorStateInfo(layerIndex).fullPathHash == stateInfo.fullPathHash) {
			position = transitionInfo.normalizedTime;
		}
		else {
			position = 1.0f - transitionInfo.normalizedTime;
		}

		// Moves halfway toward 1, so 0 maps to 0.5 and 1 stays 1.
		position = Mathf.Lerp(position, 1.0f, 0.5f);

		// Dividing by the current alpha makes the new alpha equal position, and RGB is scaled by
		// the same factor.
		Camera.main.backgroundColor *= position / Camera.main.backgroundColor.a;

		base.OnStateUpdate(animator, stateInfo, layerIndex);
	}
}
