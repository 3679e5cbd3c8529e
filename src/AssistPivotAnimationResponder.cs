/*
 * Passes each of its seven public calls unchanged to the AssistPivot set in the inspector,
 * exposing them as methods that take no argument or one string.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class AssistPivotAnimationResponder : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector, because every method dereferences it without a check.
    /// </summary>
    [UnityEngine.SerializeField]
    private AssistPivot assistPivot;

    public void PlayDollAnimation(string animationName)
    {
        this.assistPivot.PlayDollAnimation(animationName);
    }

    public void TriggerDrop()
    {
        this.assistPivot.TriggerDrop();
    }

    public void BeginMarking()
    {
        this.assistPivot.BeginMarking();
    }

    public void EndMarking()
    {
        this.assistPivot.EndMarking();
    }

    public void FlushMarked()
    {
        this.assistPivot.FlushMarked();
    }

    public void TriggerAction()
    {
        this.assistPivot.TriggerAction();
    }

    public void EndAssist()
    {
        this.assistPivot.EndAssist();
    }
}
