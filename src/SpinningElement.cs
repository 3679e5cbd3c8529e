/*
 * Rotates the assigned transform about its local z axis by rate degrees per second of unscaled
 * time, so it keeps turning while timeScale is zero, wrapping the angle below 360.
 */
using UnityEngine;

public class SpinningElement : MonoBehaviour
{
  [SerializeField] Transform foreground = default;
  [SerializeField] float rate = default;

  protected void Update()
  {
    if (foreground != null)
    {
      Vector3 euler = foreground.localEulerAngles;
      euler.z = (euler.z + Time.unscaledDeltaTime * rate) % 360.0f;
      foreground.localEulerAngles = euler;
    }
  }
}
