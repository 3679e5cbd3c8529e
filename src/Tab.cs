/*
 * A tab that lifts by pulledOffset and tints its border when pulled, and forwards each click to
 * every IResponder on itself and its active parents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Tab : MonoBehaviour
{
  public interface IResponder
  {
    void OnClicked(Tab source);
  }

  RectTransform rectTransform;

  [SerializeField] Image borderImage;

  [SerializeField] float pulledOffset;
  [SerializeField] Color pulledColor;
  Color baseBorderColor;
  /// <summary>
  /// Setting this doesn't repaint the border until the next ChangePulled.
  /// </summary>
  public Color BaseBorderColor
  {
    get { return baseBorderColor; }
    set { baseBorderColor = value; }
  }

  Vector3 originalPosition;

  List<IResponder> responders;

  protected void Awake ()
  {
    rectTransform = GetComponent<RectTransform>();
    baseBorderColor = borderImage.color;
    // Pulled positions are always computed from this captured value, so repeated calls never
    // accumulate the offset.
    originalPosition = (Vector3)rectTransform.anchoredPosition;
      
    responders = new List<IResponder>();
  }

  public void ChangePulled (bool isPulled)
  {
    UpdateVisuals(isPulled);
  }

  void UpdateVisuals (bool isPulled)
  {
    rectTransform.anchoredPosition = originalPosition + new Vector3(0.0f, isPulled ? pulledOffset : 0.0f, 0.0f);
    borderImage.color = isPulled ? pulledColor : baseBorderColor;
  }

  public void OnClicked ()
  {
    // Inactive parents are excluded; the list is reused between clicks and cleared afterwards so
    // it holds no references.
    GetComponentsInParent(false, responders);
    for (int i = 0; i < responders.Count; ++i)
      responders[i].OnClicked(this);

    responders.Clear();
  }
}
