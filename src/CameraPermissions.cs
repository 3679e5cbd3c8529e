/*
 * Reports camera permission as always Allowed and answers each permission request by granting it
 * after a short delay. A persistent object is created before the first scene loads, so the static
 * calls have an instance to schedule on. ShowPermissionDialog queues the callback, and half a
 * second later the shim passes "True" to OnPermissionDialogComplete.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class CameraPermissions : MonoBehaviour
{
    public enum CameraPermissionStates
    {
        Unknown,
        Denied,
        Restricted,
        NotDetermined,
        Allowed
    }

    public static CameraPermissionStates State
    {
        get {
            return CameraPermissionStates.Allowed;
        }
    }

    public delegate void ShowPermissionDialogDelegate(bool wasGranted);

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Init()
    {
        var go = new GameObject("CameraPermissions");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<CameraPermissions>();
    }

    public static void ShowPermissionDialog(ShowPermissionDialogDelegate callback)
    {
        // Callbacks are combined, so every caller that asks before the delayed completion runs is
        // answered by that single completion.
        showPermissionDialogCallback += callback;
		instance.Invoke ("ShimOnPermissionDialogComplete", 0.5f);
    }

    [Preserve]
    public void OnPermissionDialogComplete(string payload)
    {
        var didSucceed = false;
        // Any payload that does not parse as a boolean counts as denied.
        var didParse = bool.TryParse(payload, out didSucceed);
        if(!didParse) didSucceed = false;

        var callback = showPermissionDialogCallback;
        // The callback is cleared before it runs, so a callback that requests again is kept for
        // the next completion instead of being dropped.
        showPermissionDialogCallback = null;
        if(callback != null) callback(didSucceed);
    }

    [Preserve]
    void ShimOnPermissionDialogComplete()
    {
        OnPermissionDialogComplete (true.ToString ());
    }

    static CameraPermissions instance;
    static ShowPermissionDialogDelegate showPermissionDialogCallback;
}
