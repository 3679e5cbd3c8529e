/*
 * Bends a UI graphic's mesh around the center of a linked UICurve, registering with that curve
 * only while enabled. On each mesh rebuild, every vertex is rotated about the center by an angle
 * proportional to its sideways offset from the line running toward the surface point.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UICurveEffect : BaseMeshEffect 
{
  [SerializeField] Vector2 surface;

  public Vector2 Surface
  {
    get
    {
      return surface;
    }
    set
    {
      if (surface == value)
        return;

      surface = value;
      SetDirty();
    }
  }

  [SerializeField] UICurve curve;
  
  public UICurve Curve
  {
    get
    {
      return curve;
    }
    set
    {
      if (curve == value)
        return;

      // Registration moves between curves only while enabled; a disabled effect registers when
      // OnEnable runs.
      if (enabled && curve)
        curve.RemoveEffect(this);

      curve = value;

      if (enabled && curve)
        curve.AddEffect(this);

      SetDirty();
    }
  }

  protected override void OnEnable()
  {
    base.OnEnable();

    if (curve)
      curve.AddEffect(this);
  }

  protected override void OnDisable()
  {
    if (curve)
      curve.RemoveEffect(this);

    base.OnDisable();
  }

  public override void ModifyMesh(VertexHelper vh)
  {
    if (!curve)
      return;

    RectTransform rt = GetComponent<RectTransform>();
    if (!rt)
      return;

    RectTransform rtCurve = curve.GetComponent<RectTransform>();
    if (!rtCurve)
      return;

    // The center is mapped from the curve's local space into this object's local space by way of
    // world space.
    Vector2 curveCenter = rt.InverseTransformPoint(rtCurve.TransformPoint(curve.Center));

    // Skip when the curve center lies on the surface
    if (curveCenter == surface)
      return;

    Vector2 deltaToTarget = surface - curveCenter;
    float distToTarget = deltaToTarget.magnitude;

    // Verify we don't divide by zero
    if (Mathf.Approximately(distToTarget, 0.0f))
      return;

    Vector2 axisAlong =                 deltaToTarget / distToTarget;
    Vector2 axisPerpendicular = new Vector2(-axisAlong.y, axisAlong.x);

    for (int i = 0; i < vh.currentVertCount; ++i)
    {
      UIVertex vert = new UIVertex();
      vh.PopulateUIVertex(ref vert, i);

      Vector2 delta = vert.position - (Vector3)curveCenter;
      float distAlong =         Vector2.Dot(delta, axisAlong);
      float distPerpendicular = Vector2.Dot(delta, axisPerpendicular);

      Vector2 projected = axisAlong * distAlong;
      // The angle is the sideways offset divided by the surface distance, so at that distance the
      // arc length equals the offset. With the center at (0,0) and the surface at (0,100), the
      // vertex (10,100) has an along distance of 100 and a sideways distance of -10; rotating
      // (0,100) by -0.1 radians gives about (9.98, 99.5).
      Vector2 rotated = Rotate(projected, distPerpendicular / distToTarget);

      vert.position = curveCenter + rotated;
      vh.SetUIVertex(vert, i);
    }
  }

  public void SetDirty()
  {
    // Requires a Graphic on the same object, since the lookup result is used without a check.
    GetComponent<Graphic>().SetVerticesDirty();
  }

  static Vector2 Rotate(Vector2 vector, float radians)
  {
    float sin = Mathf.Sin(radians);
    float cos = Mathf.Cos(radians);
    float tx = vector.x;
    float ty = vector.y;

    return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
  }
}
