/*
 * Supplies spawn positions inside a rectangle of the configured size centred on its transform,
 * either at random or evenly spaced along the centre line, and draws that rectangle as a gizmo.
 */
using UnityEngine;



public class DropSpawn : MonoBehaviour
{
    private new Transform transform;
    [SerializeField]
    private Vector2 size;



    protected void Awake()
    {
        transform = GetComponent<Transform>();
    }

    public Vector2 GetNextSpawnPosition()
    {
        // A uniform random point between -size/2 and +size/2 in local space, converted to world
        // space with the transform's position, rotation and scale.
        return transform.TransformPoint(-size * 0.5f + new Vector2(
            size.x * Random.Range(0, 1.0f),
            size.y * Random.Range(0, 1.0f)));
    }

    public Vector2 GetConsistentSpawnPosition(int index, int count)
    {
        // Spaces points evenly across the width. A count of 1 gives the centre.
        float tween = count > 1 ? (float)index / (count - 1) : 0.5f;
        float halfWidth = size.x * 0.5f;

        // For example, width 4 and count 3 give local x values of -2, 0 and 2.
        return transform.TransformPoint(new Vector2(
            Mathf.Lerp(-halfWidth, halfWidth, tween),
            0));
    }

    protected void OnDrawGizmos()
    {
        // The cached transform is only set in Awake, so nothing is drawn before then.
        if (transform == null)
        {
            return;
        }

        Matrix4x4 oldMatrix = Gizmos.matrix;
        Color oldColor = Gizmos.color;

        try
        {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(Vector3.zero, size);
        }
        catch (System.Exception)
        {
            // matrix inversion failure, don't scare the masses
        }
        finally
        {
            // Restores the shared gizmo state so later gizmo drawing is unaffected.
            Gizmos.matrix = oldMatrix;
            Gizmos.color = oldColor;
        }
    }
}
