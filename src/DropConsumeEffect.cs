/*
 * Base for effects that animate a group of consumed drops on a timed schedule and then give them
 * back to Play.Shared. Initialise stamps the start time, fixes the drop order and a delay spread
 * that grows with the drop count, and marks every drop as waiting to pop. LateUpdate then freezes
 * drops and disables their colliders as the configured trigger fires, releases all of them once
 * the whole schedule has elapsed, and destroys the effect. The counters only move forward, so each
 * drop is frozen and released at most once, and OnDestroy finishes both steps for anything still
 * pending.
 */
using System;
using System.Linq;

using UnityEngine;



public class DropConsumeEffect : MonoBehaviour
{
    [SerializeField]
    protected float delayBase;
    [SerializeField]
    protected ModulatedValue delayRangeCurve;
    /// <summary>
    /// Spread of pop start times across the drops, taken from delayRangeCurve for the drop count.
    /// </summary>
    protected float delayRange;
    [SerializeField]
    protected float duration = 0.5f;

    [SerializeField]
    protected bool reversePopOrder;

    [SerializeField]
    protected PopEvents impassableTrigger = PopEvents.PopComplete;
    [SerializeField]
    protected PopEvents releaseTrigger = PopEvents.ZoomComplete;

    /// <summary>
    /// passableDrops counts drops already made impassable and releasedDrops counts drops already
    /// released; both walk the drops array in order.
    /// </summary>
    protected int passableDrops;
    protected int releasedDrops;

    protected float initialiseTime;

    /// <summary>
    /// Excludes delayBase.
    /// </summary>
    public float Duration => delayRange + duration;

    protected Drop[] drops { get; private set; }
    public float TimeSinceInitialise => Time.time - initialiseTime;
    public int Length => drops.Length;

    // ----------------------

    protected void Initialise(Drop[] _drops)
    {
        initialiseTime = Time.time;
        drops = _drops;

        if (reversePopOrder)
        {
            // Reversing changes which drop pops first; every index-based delay then uses the
            // reordered array.
            drops = drops.Reverse().ToArray();
        }

        // For example, the Default curve with 4 drops gives 0.2 + 0.2 × 4^0.5 = 0.6 seconds.
        delayRange = delayRangeCurve.Evaluate(drops.Length);

        passableDrops = 0;
        releasedDrops = 0;

        for (int i = 0; i < drops.Length; i++)
        {
            drops[i].ChangeChainState(Doll.ChainStates.PopWaiting);
            drops[i].Doll.AppendSortModifier(Doll.SortModifier.ChainPop);
        }
    }

    public void LateUpdate()
    {
        float elapsed = TimeSinceInitialise;

        int impassableCount = GetTriggeredCount(impassableTrigger);
        RequireImpassable(impassableCount);

        // Release is all or nothing, once delayBase, the spread and duration have all passed.
        int releaseCount = (elapsed >= delayBase + delayRange + duration) ? drops.Length : 0;
        RequireReleased(releaseCount);

        if (releasedDrops >= drops.Length)
        {
            // Destroying runs OnDestroy, which has nothing left to do once every drop is released.
            GameObject.Destroy(gameObject);
        }
    }

    protected int GetTriggeredCount(PopEvents trigger)
    {
        float elapsed = TimeSinceInitialise - delayBase;

        switch (trigger)
        {
            case PopEvents.Start: return drops.Length;
            // PopDuring ramps from 1 drop at delayBase to all drops at delayBase plus delayRange.
            // For example, 5 drops and a 0.6 spread give 1 at 0, 2 at 0.15 and 5 at 0.6 seconds.
            // It stays 0 before delayBase, and a single drop uses a divisor of 1.
            case PopEvents.PopDuring: return Mathf.Clamp(Mathf.FloorToInt(1.0f + elapsed / delayRange * Mathf.Max(1, drops.Length - 1)), 0, drops.Length);
            case PopEvents.PopComplete: return (elapsed >= delayRange) ? drops.Length : 0;
            // ZoomDuring is the same ramp, started duration later.
            case PopEvents.ZoomDuring: return Mathf.Clamp(Mathf.FloorToInt(1.0f + (elapsed - duration) / delayRange * Mathf.Max(1, drops.Length - 1)), 0, drops.Length);
            case PopEvents.ZoomComplete: return (elapsed >= delayRange + duration) ? drops.Length : 0;
            default: throw new NotImplementedException();
        }
    }

    public void Discard()
    {
        // Cleanup runs immediately; the later OnDestroy call finds both counters finished and does
        // nothing more.
        OnDestroy();
        GameObject.Destroy(gameObject);
    }

    //------------------------------------------------------
    #region UNITY

    public void OnDisable()
    {
        // Disabling mid-schedule destroys the effect, so OnDestroy can unfreeze and release the
        // remaining drops.
        if (releasedDrops < drops.Length)
        {
            Debug.LogWarning("ChainPop disabled before complete, assuming intention is to destroy and cleanup.");
            GameObject.Destroy(gameObject);
        }
    }

    public void OnDestroy()
    {
        // Unfreezes in reverse order; entries already nulled by a release are skipped.
        for (; passableDrops > 0; passableDrops--)
        {
            Drop drop = drops[passableDrops - 1];

            if (drop == null)
            {
                continue;
            }

            UnmakeImpassable(drop);
        }

        for (; releasedDrops < drops.Length; releasedDrops++)
        {
            Drop drop = drops[releasedDrops];

            if (drop == null)
            {
                continue;
            }

            ReleaseDrop(drop);
        }
    }

    #endregion
    //------------------------------------------------------
    #region DROP MANIPULATION

    public void RequireImpassable(int count = int.MaxValue)
    {
        // Clamping lets callers pass int.MaxValue to mean every drop.
        count = Math.Min(count, drops.Length);

        for (; passableDrops < count; passableDrops++)
        {
            Drop drop = drops[passableDrops];
            if (drop == null)
            {
                continue;
            }

            MakeImpassable(drop);
        }
    }

    void RequireReleased(int count = int.MaxValue)
    {
        count = Math.Min(count, drops.Length);

        for (; releasedDrops < count; releasedDrops++)
        {
            Drop drop = drops[releasedDrops];
            if (drop == null)
            {
                continue;
            }

            UnmakeImpassable(drop);

            ReleaseDrop(drop);
            // Clearing the entry makes later passes skip this drop, including subclass animation
            // loops that check for null.
            drops[releasedDrops] = null;
        }
    }

    protected void MakeImpassable(Drop drop)
    {
        for (int index = 0; index < drop.CircleColliders.Length; index++)
        {
            drop.SetFrozen(true);
            drop.CircleColliders[index].enabled = false;
        }
    }

    protected void UnmakeImpassable(Drop drop)
    {
        for (int index = 0; index < drop.CircleColliders.Length; index++)
        {
            drop.SetFrozen(false);
            drop.CircleColliders[index].enabled = true;
        }
    }

    protected virtual void ReleaseDrop(Drop drop)
    {
        // Resets the visuals that the animation moved and scaled before handing the drop back.
        drop.GetVisualsTransform().localPosition = Vector3.zero;
        drop.GetVisualsTransform().localScale = Vector3.one;

        drop.Doll.RemoveSortModifier(Doll.SortModifier.ChainPop);
        drop.ChangeChainState(Doll.ChainStates.NoChain);

        Play.Shared.ReleaseDrop(drop);
    }

    #endregion
    //------------------------------------------------------
    #region  DELAY UTILITIES

    public float GetPopDelay(int dropId)
    {
        if (drops.Length <= 1)
        {
            return 0.0f;
        }

        // Delays spread linearly from delayBase. For example, with delayBase 0.1, a spread of 0.6
        // and 5 drops, drop 2 starts at 0.1 + 0.6 × 2 / 4 = 0.4. A single drop gets 0.
        return delayBase + delayRange * dropId / (drops.Length - 1);
    }

    public float GetTimeUntilAnimate(int dropId)
    {
        if (drops.Length <= 1)
        {
            return -(Time.time - (initialiseTime + delayBase));
        }

        // Seconds until the drop's slot starts, negative once it has passed; a single drop's slot
        // begins at delayBase.
        return delayRange * dropId / (drops.Length - 1) - (Time.time - (initialiseTime + delayBase));
    }

    public float GetTimeUntilConsume(int dropId)
    {
        return GetTimeUntilAnimate(dropId) + duration;
    }

    protected float GetLerp_PowerIn(float time0, float time1, float delay, float duration, float power)
    {
        var progress0 = Mathf.Pow(Mathf.InverseLerp(0, duration, time0 - delay), power);
        var progress1 = Mathf.Pow(Mathf.InverseLerp(0, duration, time1 - delay), power);

        // Returns the fraction of the remaining gap to close this frame, so lerping the current
        // value by it each frame follows progress^power. For example, with duration 1, power 2 and
        // times 0.5 and 0.6, progress goes from 0.25 to 0.36 and the result is 0.11 / 0.75 ≈
        // 0.147. It returns 0 before the delay and 1 once progress0 reaches 1, snapping to the
        // target.
        return (progress0 >= 1.0f) ? 1.0f : (progress1 - progress0) / (1.0f - progress0);
    }

    protected float GetLerp_PowerInOut(float time0, float time1, float delay, float duration, float power)
    {
        var progress0 = PowerInOut(Mathf.InverseLerp(0, duration, time0 - delay), power);
        var progress1 = PowerInOut(Mathf.InverseLerp(0, duration, time1 - delay), power);

        return (progress0 >= 1.0f) ? 1.0f : (progress1 - progress0) / (1.0f - progress0);
    }

    protected float PowerInOut(float value, float power)
    {
        // Symmetric ease: power 2 maps 0.25 to 0.125 and 0.75 to 0.875, passing 0.5 at the
        // midpoint.
        return value < 0.5f ? Mathf.Pow(value / (0.5f), power) * 0.5f : 1.0f - Mathf.Pow((1.0f - value) / (0.5f), power) * 0.5f;
    }

    #endregion

    public enum PopEvents
    {
        Start,
        PopDuring,
        PopComplete,
        ZoomDuring,
        ZoomComplete
    }

    [Serializable]
    public struct ModulatedValue
    {
        public float Base;
        public float Power;
        public float Factor;

        public static readonly ModulatedValue Default = new ModulatedValue
        {
            Base = 0.2f,
            Power = 0.5f,
            Factor = 0.2f
        };

        public float Evaluate(int length)
        {
            // Base plus Factor times length raised to Power.
            return Base + Factor * Mathf.Pow(length, Power);
        }
    }
}
