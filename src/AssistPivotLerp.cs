using UnityEngine;
using UnityEngine.Scripting;

public class AssistPivotLerp : MonoBehaviour
{
    public Transform Target;

    public float Interpolation;

    public void LateUpdate()
    {
        // Moves by a fraction of the gap between the target and this object; with Interpolation 0.1
        // and a gap of 2 it moves 0.2 each frame.
        base.transform.position += (this.Target.transform.position - base.transform.position) * this.Interpolation;
    }
}
