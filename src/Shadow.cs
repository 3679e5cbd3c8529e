/*
 * Each frame, casts a ray from the tracked object to a flat plane fixed at the shadow's start
 * height, placing the shadow at the hit and scaling and fading it by ray length through two
 * curves.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private Transform track;
    [SerializeField] private Light sourceLight;
    [SerializeField] private AnimationCurve scaleByDistance;
    [SerializeField] private AnimationCurve alphaByDistance;
    private Plane plane;

    protected void Start() {
        plane = new Plane(Vector3.up, transform.position);
    }

    protected void Update() {
        var dir = (sourceLight.transform.forward + Vector3.down).normalized;
        var ray = new Ray(track.position, dir);
        // When the ray misses the plane, the shadow keeps its previous position, scale and color.
        if (plane.Raycast(ray, out var distance)) {
            transform.position = ray.GetPoint(distance);
            transform.localScale = Vector3.one * scaleByDistance.Evaluate(distance);
            meshRenderer.material.color = new Color(1f, 1f, 1f, alphaByDistance.Evaluate(distance));
        }
    }
}
