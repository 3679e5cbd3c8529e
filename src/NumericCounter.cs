/*
 * Shows an integer on a TextMeshPro label and plays queued animations on it one at a time: a
 * number roll with a gain or loss flash, or warning pulses. The public methods update Value or
 * enqueue work immediately and return promises, while the Start coroutine drains the queue in
 * order. Subclasses supply LiveValue, which the display snaps to at start and on MakeLive.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Color = UnityEngine.Color;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Mathf = UnityEngine.Mathf;
using Time = UnityEngine.Time;
using SerializeField = UnityEngine.SerializeField;
using YieldInstruction = UnityEngine.YieldInstruction;

public abstract class NumericCounter : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI numberText;

    [SerializeField]
    float changeFlashDuration;

    [SerializeField]
    Color gainFlashColor;

    [SerializeField]
    Color lossFlashColor;

    [SerializeField]
    int warnPulses;

    [SerializeField]
    float warnFlashDuration;

    [SerializeField]
    Color warnFlashColor;

    private int value;
    private bool isStarted;
    /// <summary>
    /// Holds factories rather than started coroutines, so each animation begins only after the
    /// previous one has finished.
    /// </summary>
    private Queue<System.Func<System.Collections.IEnumerator>> queue = new Queue<System.Func<IEnumerator>>();
    private UnityEngine.Color baseColor;
    private int warnIndex;

    public int Value { get { return value; } }

    protected abstract int LiveValue { get; }

    protected IEnumerator Start()
    {
        // baseColor is captured once here, and Flash always returns the label to it.
        baseColor = numberText.color;
        SnapTo(LiveValue);

        while (true)
        {
            if (queue.Count > 0)
            {
                // Waits for the dequeued animation to finish before checking the queue again. An
                // empty queue is polled once per frame.
                yield return StartCoroutine(queue.Dequeue()());
            }
            else
            {
                yield return null;
            }
        }
    }

    public void MakeLive()
    {
        SnapTo(LiveValue);
    }

    public void SnapTo(int value)
    {
        this.value = value;
        // The format groups thousands with the culture's separator and always shows at least one
        // digit, so 1234567 shows as 1,234,567 and 0 as 0.
        numberText.text = string.Format("{0:#,###0}", value);
    }

    public BeginAndEndPromise AnimateTo(int targetValue, float duration)
    {
        BeginAndEndPromise.Invokable promise = new BeginAndEndPromise.Invokable();

        // Value jumps to the target at once while the label catches up later, so chained calls
        // animate from the last target. For example, 10 to 50 and then to 30 queues 10→50 followed
        // by 50→30.
        int startValue = value;
        value = targetValue;

        queue.Enqueue(() => AnimateTo(promise, startValue, targetValue, duration));

        return promise;
    }

    public IEnumerator AnimateTo(BeginAndEndPromise.Invokable promise, int startValue, int targetValue, float duration)
    {
        promise.RaiseDidBegin();

        YieldInstruction rollYield = StartCoroutine(RollNumberTo(startValue, targetValue, duration));
        YieldInstruction flashYield = StartCoroutine(Flash(targetValue > startValue ? gainFlashColor : lossFlashColor, changeFlashDuration));
        // Roll and flash run together, and the promise ends only after both have finished.
        yield return rollYield;
        yield return flashYield;

        promise.RaiseDidEnd();
    }

    public EndPromise Warn()
    {
        EndPromise.Invokable promise = new EndPromise.Invokable();

        // Each call takes a newer index, so when several warnings wait in the queue only the
        // latest pulses. Older ones end their promise immediately.
        int index = ++warnIndex;
        queue.Enqueue(() => Warn(promise, index));

        return promise;
    }

    private IEnumerator Warn(EndPromise.Invokable promise, int index)
    {
        if (warnIndex != index)
        {
            promise.RaiseDidEnd();
            yield break;
        }

        for (int i = 0; i < warnPulses; i++)
        {
            yield return StartCoroutine(Flash(warnFlashColor, warnFlashDuration));
        }

        promise.RaiseDidEnd();
    }

    IEnumerator RollNumberTo(int startValue, int targetValue, float duration)
    {
        float timer = 0;
        while (timer < duration)
        {
            float lerp = Mathf.Clamp01(timer / duration);
            // Clamping keeps the rounded value within the start–target range. The exact target is
            // written after the loop, even when duration is zero.
            numberText.text = string.Format("{0:#,###0}", Mathf.Clamp(Mathf.RoundToInt(Mathf.Lerp(startValue, targetValue, lerp)), Mathf.Min(startValue, targetValue), Mathf.Max(startValue, targetValue)));
            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        numberText.text = string.Format("{0:#,###0}", targetValue);
    }

    IEnumerator Flash(UnityEngine.Color color, float duration)
    {
        float timer = 0;
        while (timer < duration)
        {
            float lerp = Mathf.Clamp01(timer / duration);
            // Starts at the flash color and fades linearly back to baseColor. Unscaled time keeps
            // it moving even when Time.timeScale is zero.
            numberText.color = UnityEngine.Color.Lerp(color, baseColor, lerp);
            yield return null;
            timer += Time.unscaledDeltaTime;
        }

        numberText.color = baseColor;
    }
}
