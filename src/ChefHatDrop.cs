/*
 * A drop that is not matched normally but acts when tapped. It consumes every eligible drop under
 * its hat circle together with itself, optionally hands them to a ChefHatDropPop for animation,
 * pushes nearby drops outward and records a popped bubble. It fires once and can fire again only
 * after it is recycled. LateUpdate spins its flare sprites continuously.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class ChefHatDrop : Drop, IDropTapAction
{
    [SerializeField]
    CircleCollider2D hatCollider;
    [SerializeField]
    ChefHatDropPop consumeEffect;
    [SerializeField]
    SpriteRenderer[] radialFlares;
    [SerializeField]
    float explosionRadius;
    [SerializeField]
    float explosionForce;

    bool hasBeenTapped;
    [SerializeField]
    float[] radialRotationWithTime = new[] { 90f };

    public override bool IsEligibleForMatching => false;

    public override void WillRecycle()
    {
        base.WillRecycle();

        // Recycling re-arms the tap so a reused instance can fire again.
        hasBeenTapped = false;
    }

    public bool AttemptInvoke()
    {
        if (hasBeenTapped)
        {
            return false;
        }

        // The hat circle comes from the collider's local offset and radius converted to world
        // space; the radius is scaled by the length of the transformed x axis.
        Vector2 hatWorldPosition = transform.TransformPoint(hatCollider.offset);
        float hatWorldRadius = transform.TransformVector(new Vector3(hatCollider.radius, 0, 0)).magnitude;

        Collider2D[] overlaps = Physics2D.OverlapCircleAll(hatWorldPosition, hatWorldRadius);

        List<Drop> drops = new List<Drop>();
        PlayUtility.AppendEligibleDropsFromColliders(overlaps, drops);
        // The hat goes last, because ChefHatDropPop treats the final array element as the hat.
        drops.Add(this);

        if (drops.Count == 0)
        {
            return false;
        }

        Drop[] bombedDrops = drops.ToArray();

        // When an effect exists, the drops are not released at once; the effect releases them when
        // its timeline ends or when it is destroyed.
        Play.Shared.ConsumeDrops(bombedDrops, new Play.ConsumeDropsInfo { DontReleaseDrops = consumeEffect != null });

        if (consumeEffect != null)
        {
            ChefHatDropPop pop = Instantiate(consumeEffect);
            pop.Initialise(bombedDrops);
        }

        // The push runs only with a real radius and a non-negligible force; a negative force pulls
        // drops inward instead.
        if (explosionRadius > Mathf.Epsilon && Mathf.Abs(explosionForce) >= Mathf.Epsilon)
        {
            List<Drop> ejectedDrops = new List<Drop>();

            var explosionOverlaps = Physics2D.OverlapCircleAll(transform.position, explosionRadius);
            for (int overlapIndex = 0; overlapIndex < explosionOverlaps.Length; overlapIndex++)
            {
                Drop overlapDrop = explosionOverlaps[overlapIndex].GetComponent<Drop>();
                if (overlapDrop == null)
                {
                    continue;
                }

                // A drop can own several circle colliders, so this check keeps each drop from
                // being pushed more than once.
                if (ejectedDrops.Contains(overlapDrop))
                {
                    continue;
                }

                ejectedDrops.Add(overlapDrop);

                Vector2 overlapWorldPosition = overlapDrop.Body.worldCenterOfMass;

                Vector2 worldDirection = (overlapWorldPosition - (Vector2)transform.position).normalized;
                overlapDrop.Body.AddForce(worldDirection * explosionForce, ForceMode2D.Impulse);
            }
        }

        Play.Shared.PlayRecord.NotifyBubblePopped();
        hasBeenTapped = true;

        return true;
    }

    public void LateUpdate()
    {
        for (int index = 0; index < radialFlares.Length; index++)
        {
            // The angle grows linearly with game time at radialRotationWithTime degrees per second
            // for each flare; the array needs at least one entry per flare.
            radialFlares[index].transform.rotation = Quaternion.AngleAxis(radialRotationWithTime[index] * Time.time, Vector3.forward);
        }
    }
}
