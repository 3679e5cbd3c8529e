/*
 * A falling leaf drop. It descends along a closed-form curve while its pivots sway, and it checks
 * for overlaps every frame. On the first solid non-hat hit it spawns a chef hat, releasing the
 * drop it hit if there is one. It then shrinks and slides toward that hat until the easing value
 * reaches 1, and releases itself. A hitTime of zero means it has not hit anything yet.
 */
using UnityEngine;

public class ParsleyLeaf : Drop
{
    public float FallRateMin;
    public float FallRateMax = 1.0f;
    public float ImageRotation = 10.0f;
    public float SwayRotation = 30.0f;
    public float SwayFrequency = 0.8f;
    public Transform SwayPivot;
    public Transform ImagePivot;
    public Collider2D Collider;

    private float startTime;
    private Drop spawnedHat;
    private float hitTime;

    public void Start()
    {
        base.Start();

        this.startTime = Time.time;

        // Made kinematic because Update sets the position directly each frame.
        if (this.Body != null)
            this.Body.isKinematic = true;
    }

    public void Update()
    {
        if (this.hitTime != 0)
        {
            float lerp = Easing.StatefulPowerIn(
                Time.time - this.hitTime, Time.deltaTime, 0.2f, 3.0f);

            this.transform.localScale = Vector3.Lerp(
                this.transform.localScale, Vector3.zero, lerp);

            if (this.spawnedHat != null)
            {
                this.transform.position = Vector3.Lerp(
                    this.transform.position,
                    this.spawnedHat.transform.position, 
                    lerp);
            }

            if (lerp >= 1)
                Play.Shared.ReleaseDrop(this);
        }
        else
        {
            float priorTime = Time.time - Time.deltaTime - this.startTime;
            float curTime = Time.time - this.startTime;

            // Moves by the difference of the curve between the previous and current frame, so the
            // path follows GetYOffset exactly rather than accumulating speed errors.
            this.transform.position += Vector3.down * (
                this.GetYOffset(curTime) - 
                this.GetYOffset(priorTime));

            this.SwayPivot.localRotation = Quaternion.AngleAxis(
                this.SwayRotation * Mathf.Sin(
                    curTime * this.SwayFrequency * Mathf.PI), Vector3.forward);

            // Cosine here against sine above puts the image's extreme tilt where the pivot sway
            // crosses the center.
            this.ImagePivot.localRotation = Quaternion.AngleAxis(
                this.ImageRotation * Mathf.Cos(
                    curTime * this.SwayFrequency * Mathf.PI), Vector3.forward);

            Collider2D[] overlaps = PlayUtility.Overlap(this.Collider);
            if (overlaps != null)
            {
                for (int i = 0; i < overlaps.Length; i++)
                {
                    // The scan skips its own collider, triggers and chef hats, so a newly spawned
                    // hat cannot trigger another hit. Only the first remaining overlap counts.
                    if (overlaps[i] == this.Collider)
                        continue;

                    if (overlaps[i].isTrigger)
                        continue;

                    Drop overlapDrop = overlaps[i].GetComponent<Drop>();
                    if (overlapDrop is ChefHatDrop)
                        continue;

                    this.NotifyCollision(overlaps[i]);
                    break;
                }
            }
        }
    }

    private void NotifyCollision(Collider2D collider)
    {
        Drop drop = collider.GetComponent<Drop>();

        // Setting hitTime switches Update to the shrinking branch from the next frame on.
        this.hitTime = Time.time;

        Drop hat = Play.Shared.CreateChefHat();
        if (drop != null)
        {
            Play.Shared.LaunchDrop(hat, drop.transform.position);
            Play.Shared.ReleaseDrop(drop);
        }
        else
        {
            Play.Shared.LaunchDrop(hat, this.Collider.transform.position);
        }
        this.spawnedHat = hat;
    }

    /// <summary>
    /// The fall speed, which is the derivative, is FallRateMax plus (FallRateMax minus FallRateMin)
    /// times cos(time times theta). With the defaults of 0 and 1, speed swings between 0 and 2, and
    /// it is slowest at each sway extreme. FallRateMax must be non-zero.
    /// </summary>
    private float GetYOffset(float time)
    {
        float theta = 2.0f * this.SwayFrequency * Mathf.PI;
        return this.FallRateMax * (time + (
            this.FallRateMax - this.FallRateMin) / 
            this.FallRateMax * Mathf.Sin(time * theta) / theta);
    }
}
