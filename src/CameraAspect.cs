using System.Collections;
using UnityEngine;

/// <summary>
/// Attempts to fix the issue with higher aspect ratios showing more of the world background.
/// </summary>
[RequireComponent(typeof(Transform))]
[RequireComponent(typeof(Camera))]
public class CameraAspect : MonoBehaviour {
    private Transform transform;
    private Camera camera;

    [SerializeField] private int designWidth;
    [SerializeField] private int designHeight;

    [SerializeField] private Transform worldAffixPivot;
    [SerializeField] private RectTransform interfaceAffixPivot;

    protected void Awake() {
        transform = GetComponent<Transform>();
        camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Keeps the design width visible on any screen shape by scaling the ortho height, then shifts
    /// the camera so the world pivot lines up with the UI pivot.
    /// </summary>
    protected IEnumerator Start() {
        // Render one frame to allow the layout system to settle this frame
        yield return null;

        var designRatio = (float) designWidth / (float) designHeight;

        // find the orthographic size which gives us the correct world width
        var orthoSize = camera.orthographicSize;
        // Half the visible world width at the design ratio; for example, size 5 at 9:16 gives
        // 2.8125.
        var orthoSizeWidth = orthoSize * designRatio;

        // find the orthographic size which gives us the correct screen width
        var screenRatio = (float) Screen.width / (float) Screen.height;
        // Taller screens get a bigger size; 2.8125 at a 9:19.5 screen gives about 6.09.
        var screenOrthoSize = orthoSizeWidth / screenRatio;

        // set the screen size
        camera.orthographicSize = screenOrthoSize;

        // Render one frame to allow the camera size changes to settle this frame
        yield return null;

        // determine the deltas between the affix pivots
        var worldAffix = camera.WorldToViewportPoint(worldAffixPivot.TransformPoint(Vector2.zero)).y;
        var interfaceAffix = camera.WorldToViewportPoint(interfaceAffixPivot.TransformPoint(Vector2.zero)).y;

        // move the camera up relative to this delta
        var position = transform.position;
        // Viewport y spans 2 × orthographicSize in world units, so the viewport delta is converted
        // into a world offset.
        position.y += (worldAffix - interfaceAffix) * screenOrthoSize * 2f;
        transform.position = position;
    }
}
