using System;
using UnityEngine;

/// <summary>
/// A snapshot of a RectTransform's layout that can be laid back onto any RectTransform.
/// </summary>
[Serializable]
public class RectTransformInfo {
	public Vector2 AnchorMin;
	public Vector2 AnchorMax;
	public Vector2 Pivot;
	public Vector2 AnchoredPosition;
	public Vector2 SizeDelta;
	public Vector3 Scale;

	public RectTransformInfo(RectTransform rectTransform) {
		AnchorMin = rectTransform.anchorMin;
		AnchorMax = rectTransform.anchorMax;
		Pivot = rectTransform.pivot;
		AnchoredPosition = rectTransform.anchoredPosition;
		SizeDelta = rectTransform.sizeDelta;
		Scale = rectTransform.localScale;
	}

	/// <summary>
	/// The lower left corner relative to the anchors.
	/// </summary>
	public Vector2 OffsetMin {
		get { return AnchoredPosition - Vector2.Scale(SizeDelta, Pivot); }
	}

	/// <summary>
	/// The upper right corner relative to the anchors.
	/// </summary>
	public Vector2 OffsetMax {
		get { return AnchoredPosition + Vector2.Scale(SizeDelta, new Vector2(1f - Pivot.x, 1f - Pivot.y)); }
	}

	/// <summary>
	/// Moves the target's layout toward this snapshot by t; 1 snaps to it.
	/// </summary>
	public void Apply(RectTransform target, float t) {
		target.anchorMin = Vector2.Lerp(target.anchorMin, AnchorMin, t);
		target.anchorMax = Vector2.Lerp(target.anchorMax, AnchorMax, t);
		target.pivot = Vector2.Lerp(target.pivot, Pivot, t);
		target.anchoredPosition = Vector2.Lerp(target.anchoredPosition, AnchoredPosition, t);
		target.sizeDelta = Vector2.Lerp(target.sizeDelta, SizeDelta, t);
		target.localScale = Vector3.Lerp(target.localScale, Scale, t);
	}
}
