/*
 * Sweeps collider shapes over the playfield while marking is active. BeginMarking registers a
 * shape per pivot, and each update gathers eligible drops overlapping those shapes into
 * touchedDrops. Newly touched drops that pass the count cap and the selection mode are marked with
 * glow, chain state and an overlay. FlushMarked runs after each update that marked something when
 * flushInstantly is set, and always on end; it unmarks the drops and either consumes them or
 * replaces them with drops of the least common source. Marking particles follow whether any shape
 * is tracked, and active particles run from begin to end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SweepAssist :
    BasicAssist<SweepAssist.Level>, IAssistManaged,
    IAssistMarking
{
	public override bool CanBlockPlayFinish { get { return true; } }

	public enum Outcomes {
		Pop,
		ChangeType
	}
	[SerializeField]
	private Outcomes outcome;

	[SerializeField]
	private bool flushInstantly;
	[SerializeField]
	private bool reverseFlushOrder;

	[SerializeField]
	protected DropOverlay dropOverlayPrefab;
	[SerializeField]
	private ParticleSystem[] registerParticles;
	[SerializeField]
	private ParticleSystem[] markingParticles;
	[SerializeField]
	private ParticleSystem[] activeParticles;
	[SerializeField]
	private AssistPop popEffectPrefab;

	[SerializeField]
	private int maxCount = 1000;

	public enum SelectModes {
		All,
		SingleType,
	}
	[SerializeField]
	private SelectModes select;
	[SerializeField]
	private int selectRate = 1;

	[SerializeField]
	private Transform colliderNode;
    private ColliderShape defaultShape;
    [System.Serializable]
    public struct ColliderShape {
        public Transform Node;
        public Collider2D[] Colliders;
        /// <summary>
        /// A shape needs a node and at least one collider; BeginMarking ignores invalid shapes.
        /// </summary>
        public bool IsValid { get { return Node != null && Colliders.Length > 0; } }
    }

    [System.Serializable]
    public struct TrackingInstance {
        public ColliderShape Shape;
        public Transform Pivot;
    }

    List<TrackingInstance> markings = new List<TrackingInstance>();
    List<Drop> markedDrops = new List<Drop>();
	List<Drop> inspectedDrops = new List<Drop>();
	/// <summary>
	/// Every drop overlapped since the assist began, in discovery order; only OnEnd clears it, so
	/// selection indices and SingleType counts span earlier frames too.
	/// </summary>
	List<Drop> touchedDrops = new List<Drop>();
	/// <summary>
	/// Source used by ChangeType; reset to -1 on begin and picked at the first flush, so later
	/// flushes in the same run reuse it.
	/// </summary>
	int replaceSourceId;

	void IAssistManaged.End () {
		End();
	}

	public bool IsMarking { get { return markings.Count > 0; } }

    protected override void OnBegin() {
        replaceSourceId = -1;
        SetEnabled(activeParticles, true);
        
        base.OnBegin();
    }

	public void Awake() {
		// Without a collider node the default shape stays invalid, so BeginMarking without an
		// override marks nothing.
		if (colliderNode != null) {
            defaultShape = new ColliderShape {
                Node = colliderNode,
				Colliders = colliderNode.GetComponentsInChildren<Collider2D>(),
			};
        }

        base.Awake();
    }

    protected override void OnUpdate()
    {
        int changedCount = 0;
        for (int i = 0; i < markings.Count; i++) {
            TrackingInstance tracking = markings[i];

            // Only allow marking drops that weren't already touched *this frame*
            int touchedAlready = touchedDrops.Count;
            if (tracking.Shape.IsValid) {
                // Compile touched drops for this shape
                for (int c = 0; c < tracking.Shape.Colliders.Length; c++) {
                    Collider2D collider = tracking.Shape.Colliders[c];

                    // Filter colliders overlapping with the tool
                    Collider2D[] overlaps = PlayUtility.Overlap(collider);
                    PlayUtility.AppendEligibleDropsFromColliders(overlaps, touchedDrops);
                }
            } else {
                Debug.LogError("No shape for marking");
            }
            for (int t = touchedAlready; t < touchedDrops.Count; t++) {
                // Enforce maximum
                if (markedDrops.Count >= maxCount) {
                    continue;
                }
                
                // Check if this new drop should count
                Drop drop = touchedDrops[t];
                // The index is the drop's position in the whole touchedDrops list, which drives
                // both the rate and SingleType checks.
                if (!IsSelected(touchedDrops, t, select)) {
                    continue;
                }

                // Track marking
                markedDrops.Add(drop);
                RegisterDrop(drop, true);
                changedCount++;
            }
        }

        if (changedCount > 0) {
            if (flushInstantly) {
                FlushMarked();
            }
        }

        base.OnUpdate();
    }
	
	Character GetHighestOccurenceInDrops(List<Drop> drops) {
        // Ties keep the character seen first, since GroupBy keeps first-appearance order and
        // OrderByDescending is stable; an empty list would make First throw.
        var groups = drops.GroupBy(x=>x.Character)
                          .Select(group=>new {Character= group.Key, Count = group.Count() })
                                .OrderByDescending(x=>x.Count);
        var first = groups.First();
        return first.Character;
    }

    bool IsSelected(List<Drop> drops, int index, SelectModes select) {
        // The rate thins by position in touchedDrops: with selectRate 3, only indices 0, 3, 6 and
        // so on pass.
        if (selectRate > 1) {
            if (index % selectRate != 0) {
                return false;
            }
        }

        switch (select) {
        case SelectModes.All:
            return true;
        case SelectModes.SingleType:
            return drops[index].Character == GetHighestOccurenceInDrops(drops);
        default:
            throw new System.NotImplementedException("Unsupported selection mode: " + select);
        }
    }

    protected override void OnEnd() {
        FlushMarked();

        touchedDrops.Clear(); // Only required here because we "flush on end" (eg shockwave charge)

        SetEnabled(activeParticles, false);

        base.OnEnd();
    }

	void RegisterDrop(Drop drop, bool enable) {
		// Marking sets the pop-waiting state, glow outline and chain sort order; unmarking resets
		// state, order and outline but leaves any overlay in place.
		if (enable) {
			// Particle effect
			for (int p = 0; p < registerParticles.Length; p++) {
				registerParticles[p].transform.position = drop.GetVisualsTransform().transform.position;
				registerParticles[p].Play();
			}

			// Update drop
			drop.ChangeChainState(Doll.ChainStates.PopWaiting);
			drop.SetOutlineMode(Drop.OutlineModes.Glow);
			drop.Doll.AppendSortModifier(Doll.SortModifier.Chain);

			// Only by necessity introduce a new node in the hierarchy. Recycle this component if at all possible.
			if (dropOverlayPrefab != null) {
				DropOverlay overlay = Instantiate(dropOverlayPrefab);
				Hierarchy.ChangeParent(overlay, drop.GetVisualsTransform());
				overlay.Initialise(drop);
			}
		}
		else {
			drop.ChangeChainState(Doll.ChainStates.NoChain);
			drop.Doll.RemoveSortModifier(Doll.SortModifier.Chain);
			drop.SetOutlineMode(Drop.OutlineModes.None);
		}
	}

	public void BeginMarking (Transform pivot, Collider2D colliderOverride = null) {
        // An override collider forms a one-collider shape anchored at the pivot; otherwise the
        // shape built in Awake is shared by all pivots.
        ColliderShape shape = colliderOverride == null ?
            defaultShape :
            new ColliderShape { Node = pivot, Colliders = new Collider2D[] { colliderOverride } };

        bool wasMarking = IsMarking;
        if (shape.IsValid) {
            markings.Add(new TrackingInstance { Shape = shape, Pivot = pivot });
            // Also immediately trigger an update to preempt the frame delay when a button is released
            OnUpdate();
        }

		// Marking particles toggle only when the assist goes from no tracked shape to one, or
		// back.
		if (wasMarking != IsMarking) {
			NotifyMarkingStateChanged(IsMarking);
		}
	}
	public void EndMarking (Transform pivot) {
		bool wasMarking = IsMarking;

        for (int i = 0; i < markings.Count; i++) {
            if (markings[i].Pivot == pivot) {
                // Stepping i back after RemoveAt rechecks the element that shifted into slot i, so
                // every entry for the pivot is removed.
                markings.RemoveAt(i--);
            }
        }
		if (wasMarking != IsMarking) {
			NotifyMarkingStateChanged(IsMarking);
		}

        Debug.Log("MARKED " + markedDrops.Count + " DROPS");
	}
	void NotifyMarkingStateChanged (bool enabled) {
		SetEnabled(markingParticles, enabled);
	}

	void SetEnabled (ParticleSystem[] particles, bool enabled) {
		for (int i = 0; i < particles.Length; i++) {
			var emission = particles[i].emission;
			// Play runs in both cases; turning emission off stops new particles while live ones
			// finish.
			emission.enabled = enabled;
			particles[i].Play();
		}
	}

	public int FlushMarked () {
		if (markedDrops.Count == 0) {
			return 0;
		}

		Play play = Play.Shared;

		if (reverseFlushOrder) {
			markedDrops.Reverse();
		}

		// Clear local state first in case the outcomes trigger further drop activity
		Drop[] backupMarked = markedDrops.ToArray();
		markedDrops.Clear();

        // Also stop visual feedback, since some outcomes might not naturally delete the drop onto which the visuals were rendered
        for (int i = 0; i < backupMarked.Length; i++) {
            RegisterDrop(backupMarked[i], false);
        }

		// Provide feedback for marked drops
		AssistPop popEffect = null;
		bool dropsConsumed = false;
		// With a pop effect, the effect takes the drops, so dropsConsumed stops ConsumeDrops and
		// the final cleanup from releasing them.
		if (popEffectPrefab != null && backupMarked.Length > 0) {
			popEffect = Instantiate<AssistPop>(popEffectPrefab);
			popEffect.Initialise(backupMarked);
			dropsConsumed = true;
		}

		// Trigger result from marked drops
		switch (outcome) {
		case Outcomes.ChangeType:
			if (popEffect != null) {
				popEffect.RequireImpassable();
			}

			// Find most unpopular drop source in bunch (register count using array already allocated)
			if (replaceSourceId == -1) {
				replaceSourceId = GetLeastPopularSourceIndex(backupMarked);
			}
			// GetLeastPopularSourceIndex returns -1 when no marked drop has a source from 1 to 9.
			if (replaceSourceId == -1) {
				replaceSourceId = 0;
				Debug.LogWarning("Unable to find suitable source index! Using " + replaceSourceId);
			}

			// Each marked drop's spot gets a fresh drop from the chosen source, which is appended
			// to touchedDrops and so counts toward later rate and SingleType selection.
			for (int i = 0; i != backupMarked.Length; ++i) {
				Drop oldDrop = backupMarked[i];
				Drop newDrop = Play.Shared.ObtainDrop(replaceSourceId);

				newDrop.Launch(oldDrop.transform.position);

				touchedDrops.Add(newDrop);
			}
			break;
		case Outcomes.Pop:
			play.ConsumeDrops(backupMarked, new Play.ConsumeDropsInfo {
                IsAssisted = true,
                DontReleaseDrops = dropsConsumed,
			});
            
            dropsConsumed = true;
			break;
		}

		// Clean up
        if (!dropsConsumed) {
            for (int i = 0; i < backupMarked.Length; i++) {
                Drop drop = backupMarked[i];
                Play.Shared.ReleaseDrop(drop);
            }

            dropsConsumed = true;
        }

		return backupMarked.Length;
	}

	/// <summary>
	/// Shared scratch counts for source indices 0 to 9; sources outside that range are not counted.
	/// </summary>
	static int[] _workingCount = new int[10];
    int GetLeastPopularSourceIndex(Drop[] drops) {
		// Clear pool to zero
		for (int i = 0; i < _workingCount.Length; ++i) {
			_workingCount[i] = 0;
		}

		// Count sources
		for (int i = 0; i != drops.Length; ++i) {
			Drop drop = drops[i];
			
			int source = drop.SourceIndex;
			if (source >= 0 && source < _workingCount.Length) {
				_workingCount[source] += 1;
			}
		}
		
		// Find least popular
		int index = -1;
		// Starting at 1 means source 0 is never chosen, and the strict < keeps the lowest index on
		// ties. Example: sources 2, 2, 5, 0 give counts of 2 at index 2 and 1 at index 5, so 5 is
		// returned.
		for (int i = 1; i < _workingCount.Length; ++i) {
			int count = _workingCount[i];
			
			if (count > 0) {
				if (index == -1 || count < _workingCount[index]) {
					index = i;
				}
			}
		}
		
		return index;
    }
	
	[System.Serializable]
	public class Level : BasicAssistLevel {
	}
}
