/*
 * Blends an ordered list of tint layers over the first image's starting color and writes the
 * result to every image each frame. CreateInstance adds layers. RemoveInstance either drops a
 * layer at once or fades it out over a duration, and LateUpdate advances the fades and culls
 * finished layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorStack : MonoBehaviour
{
    [Serializable]
    public class Instance
    {
        public Color Color;
        public bool State;
        public float StateChangeTime;
        public float StateChangeDuration;
    }

    Color defaultColor;

    [SerializeField]
    Image[] images;

    List<Instance> instances = new List<Instance>();

    public void Awake()
    {
        // The base color comes from the first image, so images needs at least one entry before
        // Awake runs.
        defaultColor = images[0].color;
    }

    public Instance CreateInstance(Color color, float duration = 0)
    {
        var item = new Instance
        {
            Color = color,
            State = true,
            StateChangeTime = Time.unscaledTime,
            StateChangeDuration = duration
        };

        instances.Add(item);
        return item;
    }

    public void RemoveInstance(Instance instance, float duration = 0)
    {
        if (duration == 0)
        {
            instances.Remove(instance);
        }
        else
        {
            if (!instance.State)
            {
                Debug.LogError("ColorStack instance already removed!");
                return;
            }

            instance.State = false;
            instance.StateChangeTime = Time.unscaledTime;
            instance.StateChangeDuration = duration;
        }
    }

    public void LateUpdate()
    {
        var color = defaultColor;

        for (int i = 0; i < instances.Count; i++)
        {
            var instance = instances[i];

            // Fade progress runs from 0 to 1, and a duration at or below float.Epsilon counts as
            // done. For example, a duration of 0.5 with 0.25 s elapsed gives 0.5.
            float rawValue = instance.StateChangeDuration <= float.Epsilon ? 1 : Mathf.Clamp01((Time.unscaledTime - instance.StateChangeTime) / instance.StateChangeDuration);
            if (!instance.State && rawValue >= 1)
            {
                // Decrementing i makes the loop visit the layer that shifts into this slot instead
                // of skipping it.
                instances.RemoveAt(i--);
                continue;
            }

            float value = instance.State ? rawValue : 1 - rawValue;
            // Each later layer lerps on top of the result so far, weighted by its own alpha times
            // its fade progress.
            color = Color.Lerp(color, instance.Color, instance.Color.a * value);
        }

        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = color;
            images[i].enabled = color.a > 0;
        }
    }
}
