/*
 * Hashes the Animator parameter names Clear and BowlDrop once at load, so callers can use integer
 * IDs.
 */
using UnityEngine;

public static class EnvironmentAnimatorIDs
{
    public static int ClearId { get; private set; }

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        ClearId = Animator.StringToHash("Clear");
        BowlDropId = Animator.StringToHash("BowlDrop");
    }

    public static int BowlDropId { get; private set; }
}
