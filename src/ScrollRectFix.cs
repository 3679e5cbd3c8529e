using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectFix : MonoBehaviour
{
  ScrollRect scrollRect;

  protected void Awake()
  {
    scrollRect = GetComponent<ScrollRect>();
  }

  protected void Start()
  {
  }

  protected void OnEnable()
  {
    StartCoroutine(PerformScrollRectFix());
  }
  
  protected void OnDisable()
  {
    // Stopping inertia and movement on disable keeps a half-finished fling from resuming on the
    // next enable.
    scrollRect.inertia = false;
    scrollRect.StopMovement();
    StopAllCoroutines();
  }

  protected IEnumerator PerformScrollRectFix()
  {
    // Prevent inertia from moving these around, it was causing issues where
    // they'd roll away from us after enabled states changed.
    scrollRect.inertia = false;
    // Reset to top-left for 25 frames, because layout can settle over several frames after
    // enabling and move the content again.
    for (int i = 0; i < 25; ++i)
    {
      scrollRect.normalizedPosition = new Vector2(0, 1);
      scrollRect.StopMovement();
      yield return null;
    }

    scrollRect.inertia = true;
  }
}
