/*
 * Holds a curve center shared by registered UICurveEffect components and marks each one dirty when
 * the center changes, so their meshes rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UICurve : MonoBehaviour
{
  [SerializeField] Vector2 center;

  public Vector2 Center
  {
    get
    {
      return center;
    }
    set
    {
      center = value;
      SetEffectsDirty();
    }
  }

  List<UICurveEffect> effects;

  public void AddEffect(UICurveEffect effect)
  {
    // The list is created on the first add; the same effect can be added twice.
    if (effects == null)
      effects = new List<UICurveEffect>();
    
    effects.Add(effect);
  }
  
  public void RemoveEffect(UICurveEffect effect)
  {
    if (effects != null)
      effects.Remove(effect);
  }

  void SetEffectsDirty()
  {
    if (effects != null)
    {
      for (int i = 0; i < effects.Count; ++i)
      {
        effects[i].SetDirty();
      }
    }
  }
}
