using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class ProgressBar : MonoBehaviour
{
  RectTransform rectTransform;

  [SerializeField] RectMask2D mask = default;
  [SerializeField] RectTransform foreground = default;
  [SerializeField] TextMeshProUGUI progressText = default;
  [SerializeField] string fullText = default;

  [SerializeField] ParticleSystem animationParticles = default;
  [SerializeField] AudioClip fillSound = default;

  // Keep track of values we're animating toward.
  int value;
  int max;

  public int Value => value;
  public int Max => max;

  protected void Awake()
  {
    rectTransform = GetComponent<RectTransform>();

    value = 0;
    max = 1;
  }

  protected void Start()
  {
    // We want to adopt the layout of our fill area but rescope it to be its parent so the mask isn't dynamic.
    if (foreground != null)
    {
      // Cache the references we're interested in.
      var oldRect = foreground.rect;
      // The fill and its mask both get left-centre anchors so the mask can grow rightward
      // from a fixed edge.
      var (fill, maskRect) = (foreground, mask.rectTransform);

      // Configure a fixed anchor to the left.
      (fill.anchorMin, maskRect.anchorMin) = (new Vector2(0, 0.5f), new Vector2(0, 0.5f));
      (fill.anchorMax, maskRect.anchorMax) = (new Vector2(0, 0.5f), new Vector2(0, 0.5f));

      // Copy the adjusted layout values.
      (maskRect.anchoredPosition3D, fill.sizeDelta, maskRect.sizeDelta, maskRect.pivot) = (fill.anchoredPosition3D, oldRect.size, fill.sizeDelta, fill.pivot);
      (maskRect.localRotation, maskRect.localScale) = (fill.localRotation, fill.localScale);

      // Rescope the fill area as a child of the mask to respect proportions.
      Hierarchy.ChangeParent(foreground, mask, false);

      // Runs only once the mask hierarchy is set up; SetMask reads the foreground width.
      SetPosition(value, max);
    }
  }

  public void Snap(int value, int max)
  {
    // Clamp the requested values.
    value = Mathf.Clamp(value, 0, max);

    // Record the last animated value.
    this.value = value;
    this.max = max;

    // Snap to the new position.
    SetPosition(value, max);

    // Workaround for: case #1109289 - Progress Bar Mask Rect broken
    if (mask != null)
    {
      mask.enabled = false;
      mask.enabled = true;
    }
  }

  // Starts at the current value and pushes toward the new one.
  public IEnumerator AnimateTo(int value, float rate)
  {
    SoundPlayer.Play(fillSound);

    // Clamp the value to the current max.
    value = Mathf.Clamp(value, 0, max);

    // Snap the particles on.
    SetEmission(animationParticles, true);

    int start = this.value;

    // Record the last animated value.
    this.value = value;

    // Understand fractional values.
    float progressEnd = (float)value / (float)max;
    // Progress runs in 0..1 of max at rate units per unscaled second; e.g. rate 0.5 fills the
    // whole bar in 2 seconds.
    float progress = (float)start / (float)max;

    while (progress < progressEnd)
    {
      SetMask(progress);
      // The displayed count is kept within start..target so rounding never shows a number outside
      // the animated range.
      SetText(Mathf.Clamp(Mathf.CeilToInt(Mathf.Lerp(0.0f, max, progress)), start, value), max);

      yield return null;
      progress += Time.unscaledDeltaTime * rate;
    }

    // The loop stops short of the end, so the final position and text are set exactly here.
    SetPosition(value, max);
    SetText(value, max);

    // Snap the particles off.
    SetEmission(animationParticles, false);
  }

  void SetEmission(ParticleSystem particles, bool enabled)
  {
    if (particles != null)
    {
      var emission = particles.emission;
      emission.enabled = enabled;
    }
  }

  void SetPosition(int value, int max)
  {
    // max must be non-zero; Awake sets it to 1 to avoid dividing by zero.
    float progress = Mathf.Clamp01(value / (float)max);
    SetMask(progress);
    SetText(value, max);
  }

  void SetText(int value, int max)
  {
    // We'll only update our text if we have it.

    if (progressText)
    {
      // Change to the full text if the current value exceeds the possible maximum.
      if (value >= max)
        progressText.text = fullText;
      else
        progressText.text = value.ToString("#,###0") + "/" + max.ToString("#,###0");
    }
  }

  void SetMask(float progress)
  {
    if (mask != null)
    {
      var maskRectTransform = mask.rectTransform;
      Vector2 size = maskRectTransform.sizeDelta;
      
      // Prevent nubbing from showing up at low levels, assumes we are left anchored
      size.x = Mathf.Max(foreground.rect.width * Mathf.Clamp01(progress), 45 * 0.01f);
      maskRectTransform.sizeDelta = size;
    }
  }
}
