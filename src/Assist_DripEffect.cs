/*
 * Animates a set of nine-slice drip sprites while a SweepAssist runs, stepping through None,
 * Waiting, Splating and Dripping. Update starts the sequence when the assist begins and advances
 * the stage by time. From the trigger time on, it resizes and moves every drip each frame,
 * starting from the rect values cached in Awake. SetStage shows the sprites during Splating and
 * Dripping, hands the drip colliders to the assist for marking only while Dripping, and bursts the
 * splat particles on entering Dripping. Stopping the assist returns everything to None.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

public class Assist_DripEffect : MonoBehaviour
{
    [Serializable]
    public struct DripData
    {
        public SpriteRenderer9Slice NineSlice;

        public Collider2D[] Colliders;

        public float Delay;

        public float Duration;

        public Vector2 SizeDelta;

        /// <summary>
        /// Filled in Awake from the drip's starting RectTransform and used every frame as the rest
        /// offsets and scale to inflate from.
        /// </summary>
        [HideInInspector]
        public RectTransformInfo RTInfo;
    }


    private enum Stages
    {
        None,
        Waiting,
        Splating,
        Dripping
    }

    [SerializeField]
    private SweepAssist assist;

    [SerializeField]
    private Assist_DripEffect.DripData[] drips;

    [SerializeField]
    private float triggerDelay;

    [SerializeField]
    private UnityEngine.ParticleSystem[] splatParticles;

    [SerializeField]
    private Vector2 splatSwing = new Vector2(0f, 1f);

    [SerializeField]
    private float splatDuration = 0.3f;

    /// <summary>
    /// -1 means no sequence is active; otherwise it holds the time the splat starts.
    /// </summary>
    private float triggerTime = -1f;

    private Assist_DripEffect.Stages stage;

    public void Awake()
    {
        for (int i = 0; i < this.drips.Length; i++)
        {
            this.drips[i].RTInfo = new RectTransformInfo(this.drips[i].NineSlice.transform as RectTransform);
        }
        this.SetStage(Assist_DripEffect.Stages.None);
    }

    private bool IsColliders(Assist_DripEffect.Stages stage)
    {
        return stage == Assist_DripEffect.Stages.Dripping;
    }

    private bool IsEnabled(Assist_DripEffect.Stages stage)
    {
        return stage != Assist_DripEffect.Stages.None && stage != Assist_DripEffect.Stages.Waiting;
    }

    private void SetStage(Assist_DripEffect.Stages newStage)
    {
        // Colliders are registered or unregistered only when the marking state actually changes,
        // so repeated calls with the same stage do not mark a collider twice.
        bool wasMarking = this.IsColliders(this.stage);
        this.stage = newStage;
        bool isMarking = this.IsColliders(this.stage);
        bool isEnabled = this.IsEnabled(this.stage);
        for (int i = 0; i < this.drips.Length; i++)
        {
            this.drips[i].NineSlice.gameObject.SetActive(isEnabled);
        }
        if (wasMarking != isMarking)
        {
            for (int j = 0; j < this.drips.Length; j++)
            {
                Assist_DripEffect.DripData dripData = this.drips[j];
                for (int k = 0; k < dripData.Colliders.Length; k++)
                {
                    if (isMarking)
                    {
                        this.assist.BeginMarking(dripData.Colliders[k].transform, dripData.Colliders[k]);
                    }
                    else
                    {
                        this.assist.EndMarking(dripData.Colliders[k].transform);
                    }
                }
            }
        }
        if (this.stage == Assist_DripEffect.Stages.Dripping)
        {
            for (int l = 0; l < this.drips.Length; l++)
            {
                Assist_DripEffect.DripData dripData = this.drips[l];
                // Every particle system is moved to each drip in turn and emits 4 particles there,
                // so two drips and two systems give 16 particles.
                for (int m = 0; m < this.splatParticles.Length; m++)
                {
                    this.splatParticles[m].transform.position = dripData.NineSlice.transform.position + Vector3.down * 0.5f;
                    this.splatParticles[m].Emit(4);
                }
            }
        }
    }

    public void Update()
    {
        if (this.assist.IsRunning)
        {
            if (this.stage == Assist_DripEffect.Stages.None)
            {
                // The trigger time is set once per run. With triggerDelay 0.5 and the assist
                // starting at 10, splatting begins at 10.5 and dripping at 10.8 with the default
                // splatDuration of 0.3.
                this.triggerTime = Time.time + this.triggerDelay;
                this.SetStage(Assist_DripEffect.Stages.Waiting);
            }
        }
        else if (this.stage != Assist_DripEffect.Stages.None)
        {
            this.SetStage(Assist_DripEffect.Stages.None);
            this.triggerTime = -1f;
        }
        if (this.stage == Assist_DripEffect.Stages.Waiting && Time.time >= this.triggerTime)
        {
            this.SetStage(Assist_DripEffect.Stages.Splating);
        }
        if (this.stage == Assist_DripEffect.Stages.Splating && Time.time >= this.triggerTime + this.splatDuration)
        {
            this.SetStage(Assist_DripEffect.Stages.Dripping);
        }
        if (this.triggerTime >= 0f && Time.time >= this.triggerTime)
        {
            for (int i = 0; i < this.drips.Length; i++)
            {
                Assist_DripEffect.DripData dripData = this.drips[i];
                RectTransform rectTransform = dripData.NineSlice.transform as RectTransform;
                // Each drip has its own delay, so elapsed is negative until that drip's start and both
                // fractions then clamp to 0.
                float elapsed = Time.time - (this.triggerTime + dripData.Delay);
                float splat = Mathf.InverseLerp(0f, this.splatDuration, elapsed);
                // Growth runs from the end of the splat to the drip's Duration, measured from that
                // drip's own start; with splatDuration 0.3 and Duration 1.3, an elapsed time of
                // 0.8 gives 0.5.
                float growth = Mathf.InverseLerp(this.splatDuration, dripData.Duration, elapsed);
                Vector2 inflation = dripData.SizeDelta * Easing.PowerIn(0f, 1f, 2f, growth);
                Vector2 inflationWeights = dripData.NineSlice.GetInflationWeights();
                Vector2 offsetMin = dripData.RTInfo.OffsetMin;
                Vector2 offsetMax = dripData.RTInfo.OffsetMax;
                // Inflation is split between the two edges by the nine-slice weights. A y weight
                // of 1 puts all vertical growth on the lower edge and a weight of 0 puts it on the
                // upper edge, while the total size always grows by the full inflation.
                offsetMin -= Vector2.Scale(inflation, inflationWeights);
                offsetMax += Vector2.Scale(inflation, new Vector2(1f - inflationWeights.x, 1f - inflationWeights.y));
                if (splat < 1f)
                {
                    // During the splat the rect is shifted so that its center moves from offset
                    // zero to its inflated rest center as splat goes from 0 to 1.
                    Vector2 center = (offsetMin + offsetMax) / 2f;
                    Vector2 splatCenter = Vector2.Lerp(Vector2.zero, center, splat);
                    // The parabola splat*(1-splat) peaks at 0.25 at mid-splat, so with splatSwing
                    // (0,1) the drip rises 0.25 units and settles back.
                    splatCenter += this.splatSwing * splat * (1f - splat);
                    offsetMin += splatCenter - center;
                    offsetMax += splatCenter - center;
                }
                rectTransform.offsetMin = offsetMin;
                rectTransform.offsetMax = offsetMax;
                rectTransform.localScale = dripData.RTInfo.Scale * Easing.PowerIn(0f, 1f, 1f, splat);
            }
        }
    }
}
