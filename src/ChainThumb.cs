/*
 * Shows a number in a text mesh and makes the text bounce each time the number is set while the
 * component is active.
 */
using TMPro;

using UnityEngine;



public class ChainThumb : MonoBehaviour
{
    [SerializeField]
    public SpriteRenderer spriteRenderer;
    [SerializeField]
    public TextMeshPro textMesh;

    float changeTime;

    public float TimeSinceChange => Time.time - changeTime;

    public void SetCount(int count)
    {
        if (textMesh != null)
        {
            textMesh.text = count.ToString();
        }

        if (isActiveAndEnabled)
        {
            changeTime = Time.time;
        }

    }

    public void Update()
    {
        if (textMesh != null)
        {
            var pos = textMesh.transform.localPosition;
            // Damped sine: the 0.3 amplitude shrinks by a factor of 0.001 per second, to about
            // 0.0003 after one second.
            pos.y = 0.3f * Mathf.Sin(TimeSinceChange * 45) * Mathf.Pow(0.001f, TimeSinceChange);
            textMesh.transform.localPosition = pos;
        }
    }
}
