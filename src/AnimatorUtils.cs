/*
 * Plays an Animator state at once, with a zero-time Update so its state info already reflects it,
 * and reports when that state finished or was left.
 */
using UnityEngine;

public static class AnimatorUtils {
    public static void PlayAnimation(Animator animator, int layer, int stateNameHash, float normalizedTime = 0) {
        animator.Play(stateNameHash, layer, normalizedTime);
        animator.Update(0);
    }

    public static bool IsDone(Animator animator, int layer, int stateNameHash) {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(layer);
        return stateInfo.shortNameHash != stateNameHash || stateInfo.normalizedTime > 1f - Mathf.Epsilon;
    }
}
