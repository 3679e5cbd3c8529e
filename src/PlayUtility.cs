/*
 * Helpers for physics queries. Overlap repeats a circle or box collider's shape as an overlap
 * query placed by a pivot transform. AppendEligibleDropsFromColliders turns the hits into a list
 * of distinct Drops that are eligible for matching.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PlayUtility
{
	public static void AppendEligibleDropsFromColliders (Collider2D[] colliders, List<Drop> results)
	{
		for (int i = 0; i < colliders.Length; i++) {
			var drop = colliders [i].GetComponent<Drop> ();
			if (!drop) {
				continue;
			}
			// Contains is a linear scan; it keeps a Drop with several colliders from being added
			// twice.
			if (results.Contains (drop)) {
				continue;
			}
			if (!drop.IsEligibleForMatching) {
				continue;
			}

			results.Add (drop);
		}
	}

	public static Collider2D[] Overlap (Collider2D collider, Transform pivot = null)
	{
		if (pivot == null) {
			pivot = collider.transform;
		}

		var circleCollider = collider as CircleCollider2D;
		if (circleCollider != null) {
			// Only the offset goes through the pivot transform; the radius is used unscaled.
			return Physics2D.OverlapCircleAll (
				pivot.TransformPoint (circleCollider.offset),
				circleCollider.radius);
		}
		var boxCollider = collider as BoxCollider2D;
		if (boxCollider != null) {
			// The area query is axis-aligned between the two transformed corners, so a rotated
			// pivot moves the corners but does not rotate the box.
			return Physics2D.OverlapAreaAll (
				pivot.TransformPoint (boxCollider.offset - boxCollider.size / 2),
				pivot.TransformPoint (boxCollider.offset + boxCollider.size / 2));
		}

		// Any collider other than a circle or a box throws.
		throw new System.NotImplementedException ();
	}
}
