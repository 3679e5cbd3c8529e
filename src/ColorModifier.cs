/*
 * Keeps one layer on the referenced ColorStack matching the serialized color each frame. The layer
 * is created lazily while alpha is positive, and removed when alpha reaches zero or the component
 * is disabled.
 */
using MonoBehaviour = UnityEngine.MonoBehaviour;
using SerializeField = UnityEngine.SerializeField;
using Color = UnityEngine.Color;

public class ColorModifier : MonoBehaviour
{
    [SerializeField]
    ColorStack stack;

    [SerializeField]
    Color color;

    ColorStack.Instance modInstance;

    public void OnDisable()
    {
        DiscardInstance();
    }

    public void LateUpdate()
    {
        if (color.a > 0)
        {
            if (modInstance == null)
            {
                modInstance = stack.CreateInstance(color);
            }

            modInstance.Color = color;
        }
        else
        {
            DiscardInstance();
        }
    }

    private void DiscardInstance()
    {
        if (modInstance != null)
        {
            // Passes no duration, so the stack drops the layer immediately instead of fading it
            // out.
            stack.RemoveInstance(modInstance);
            modInstance = null;
        }
    }
}
