/*
 * Builds the player's chain of drops. Add and Pop push and remove links, and each link owns node
 * and connector sprites that are stretched every frame between consecutive drops, with the last
 * link reaching the pointer. A head change moves the head sort modifier and outline and plays a
 * cycling link sound. A length change raises OnChainChanged, updates the thumb count and sets each
 * drop's state from the minimum and substantial lengths. EndOrDiscard hands a long enough chain to
 * a ChainPop and to Play for delayed consumption, with chef hats for substantial chains, and
 * otherwise discards it. NotifyPlayBegan sets the substantial length.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chain : MonoBehaviour {

	/// <summary>
	/// Raised from NotifyChainChanged after every add, pop, discard or end, before the drops' chain
	/// states are refreshed.
	/// </summary>
	public event System.Action OnChainChanged;

	[System.Serializable]
	public struct Link {
		public Drop Drop;
		public SpriteRenderer Node;
		public SpriteRenderer Connector;
	}
	/// <summary>
	/// Ordered from the first linked drop to the head; the last entry is the head, and its
	/// connector points at the pointer instead of at a next drop.
	/// </summary>
	List<Link> links;

	[SerializeField]
	int minimumLength = 3;

	public bool MinimumLengthReached {
		get { return links.Count >= minimumLength; }
	}

	[SerializeField]
	ChainThumb pointerNodePrefab = null;
	ChainThumb pointerNode = null;
	[SerializeField]
	SpriteRenderer nodePrefab = null;
	[SerializeField]
	SpriteRenderer connectorPrefab = null;
	[SerializeField]
	float connectorThickness;

	[SerializeField]
	DropOverlay overlayPrefab;

	[SerializeField]
	ParticleSystem[] addParticles;

    [SerializeField]
    ChainPop chainPopPrefab;
	[SerializeField]
	ChainPop chainPopSubstantialPrefab;

	// Combos
	[SerializeField]
	private int baseSubstantialLength;
	[SerializeField]
	private int substantialBonusPeriod;
	/// <summary>
	/// Set by NotifyPlayBegan from the base value plus an optional boost; until then it is zero, so
	/// SubstantialReached holds for any length.
	/// </summary>
	private int substantialLength;

	[SerializeField]
	private AudioClip[] linkSounds;

	protected void Awake () {
		links = new List<Link>();
	}
	public bool SubstantialReached {
		get { return links.Count >= substantialLength; }
	}

    protected void Start () {
		// The thumb is created once and hidden; Add shows it and ClearLinks hides it again.
		if (pointerNode == null && pointerNodePrefab != null) {
			pointerNode = Instantiate(pointerNodePrefab);
			Hierarchy.ChangeParent(pointerNode, this);
			pointerNode.transform.SetLocalXY(Vector2.zero);
			pointerNode.gameObject.SetActive(false);
		}
    }

    public void NotifyPlayBegan() {
		substantialLength = baseSubstantialLength;
        if (Boosts.Shared.GetState(BoostNames.MoreHats)) {
            substantialLength += Boosts.Shared.MoreHatsChainLengthModifier;
        }
    }

    public void Add (Drop drop) {
		SpriteRenderer node = null;
		if (nodePrefab != null) {
			node = Instantiate(nodePrefab);
			Hierarchy.ChangeParent(node, this);
			node.transform.SetLocalXY(Vector2.zero);
		}

		SpriteRenderer connector = null;
		if (connectorPrefab != null) {
			connector = Instantiate(connectorPrefab);
			Hierarchy.ChangeParent(connector, this);
			connector.transform.SetLocalXY(Vector2.zero);
		}

		if (overlayPrefab != null) {
			DropOverlay overlay = Instantiate(overlayPrefab);
			Hierarchy.ChangeParent(overlay, drop.GetVisualsTransform());
			overlay.Initialise(drop);
		}

		// Play particle effect on link created
		for (int i = 0; i < addParticles.Length; i++) {
			addParticles[i].transform.position = drop.transform.position;
			addParticles[i].Play();
		}

		// Update drop before changing the current "head" node so that the chain can "own" the drop
		drop.Doll.AppendSortModifier(Doll.SortModifier.Chain);

		// Update current head node
		NotifyHeadChanging();

		// Add new node
		links.Add(new Link {
            Drop = drop,
            Node = node,
            Connector = connector,
        });

        UpdateLinkedDrop(links.Count - 1);

		// Update new head node
		NotifyHeadChanged();

		NotifyChainChanged();
		pointerNode.gameObject.SetActive(true);
	}

    public void Pop () {
        // Head bookkeeping runs before removal, so the outgoing head, still at links.Count - 1,
        // gets its threshold outline; the new head then regains the head outline and replays its
        // link sound.
        NotifyHeadChanging();

        DisposeLink(links[links.Count - 1]);
        links.RemoveAt(links.Count - 1);

        NotifyChainChanged();
        NotifyHeadChanged();
    }

	void NotifyHeadChanging () {
		Drop oldHead = Head;
		if (oldHead == null) {
			return;
		}

		oldHead.Doll.RemoveSortModifier(Doll.SortModifier.ChainHead);
		// Runs before the list changes, so links.Count - 1 is still the old head's index; a drop
		// left on a substantial threshold keeps its outline as a marker.
		oldHead.SetOutlineMode(IsOnSubstantialThreshold(links.Count - 1)
			? Drop.OutlineModes.Outlined
			: Drop.OutlineModes.None
		);
	}
	void NotifyHeadChanged () {
		Drop newHead = Head;
		if (newHead == null) {
			return;
		}

		newHead.Doll.AppendSortModifier(Doll.SortModifier.ChainHead);
		newHead.SetOutlineMode(Drop.OutlineModes.Outlined);

		// Audio style
		PlayLinkSound(links.Count - 1);
	}
	void NotifyChainChanged () {
		// Notify external components
		if (OnChainChanged != null) {
			OnChainChanged();
		}

		// Update thumb
		pointerNode.SetCount(links.Count);

		// Update drops
		for (int i = 0; i < links.Count; i++) {
			// Substantial takes precedence over the minimum: with minimum 3 and substantial 6, a
			// 4-long chain marks every drop MinimumReached and a 6-long chain marks every drop
			// Substantial.
			links[i].Drop.ChangeChainState(SubstantialReached
				? Doll.ChainStates.Substantial
				: MinimumLengthReached ? Doll.ChainStates.MinimumReached : Doll.ChainStates.BelowMinimum
			);
		}
	}

	public bool IsOnSubstantialThreshold (int dropIndex) {
		// True at the substantial length and at every bonus period after it: with
		// substantialLength 6 and period 3, indices 5, 8 and 11 qualify, matching the chef hat
		// positions in End.
		return dropIndex + 1 >= substantialLength && (dropIndex + 1 - substantialLength) % substantialBonusPeriod == 0;
    }

	public int Count {
		get { return links.Count; }
	}
	public Drop Head {
		get { return links.Count > 0 ? links[links.Count - 1].Drop : null; }
	}

	public bool Contains (Drop drop) {
		for (int i = 0; i < links.Count; i++) {
			if (links[i].Drop == drop) {
				return true;
			}
		}
		return false;
	}
	public int IndexOf (Drop drop) {
		for (int i = 0; i < links.Count; i++) {
			if (links[i].Drop == drop) {
				return i;
			}
		}
		return -1;
	}

	// Player actions
	public void EndOrDiscard () {
		// A tutorial chain limit, when set, replaces the minimum length as the success threshold.
		int lengthForSuccess = Tutorial.State.Play.ChainLimit ?? minimumLength;
		if (links.Count >= lengthForSuccess) {
			End();
		}
		else {
			Discard();
		}
	}
	public void Discard () {
		ClearLinks();
		NotifyChainChanged();
	}
	public void End () {
        // Collect the chained drops
        Drop[] collectedDrops = new Drop[links.Count];
		for (int i = 0; i < links.Count; i++ ) {
			Link link = links[i];
            collectedDrops[i] = link.Drop;
		}

        // Discard current chain immediately so that the same drops can be used
        ClearLinks();

        // Start consuming the chain in an animated "pop" style over time
        ChainPop chainPop = Instantiate(collectedDrops.Length >= substantialLength ? chainPopSubstantialPrefab : chainPopPrefab);
        Hierarchy.ChangeParent(chainPop, this);
        chainPop.Initialise(collectedDrops);

        // Consume drops with a delay to match up with the chain pop
		Play.Shared.ConsumeDrops(collectedDrops, new Play.ConsumeDropsInfo {
            IsAssisted = false,
            DontReleaseDrops = true,
            Delay = chainPop.GetTimeUntilConsume(0),
		});
        
        // Substantial chains earn a chef hat per bonus period
        for (int i = substantialLength; i <= collectedDrops.Length; i += substantialBonusPeriod) {
            Drop chefHatDrop = Play.Shared.CreateChefHat();
            chefHatDrop.Launch(collectedDrops[i - 1].transform.position);
        }

		// Notify with empty chain. No feedback is available yet at this point
		NotifyChainChanged();
	}
    public void Clean () {
        // Iterate and stop each child chain pop
        ChainPop[] chainPops = GetComponentsInChildren<ChainPop>();
        for (int i = 0; i < chainPops.Length; i++) {
            chainPops[i].Discard();
        }
    }

	void ClearLinks () {
		// Only the head needs head cleanup; every link then loses its chain sort modifier, state
		// and outline, and its sprites are destroyed.
		NotifyHeadChanging();

		for (int i = 0; i < links.Count; i++) {
			Link link = links[i];
			DisposeLink(link);
		}
		links.Clear();

		pointerNode.gameObject.SetActive(false);
	}
	void DisposeLink (Link link) {
		link.Drop.Doll.RemoveSortModifier(Doll.SortModifier.Chain);
		link.Drop.ChangeChainState(Doll.ChainStates.NoChain);
		link.Drop.SetOutlineMode(Drop.OutlineModes.None);

		if (link.Node != null) {
			Destroy(link.Node.gameObject);
		}
		if (link.Connector != null) {
			Destroy(link.Connector.gameObject);
		}
	}

	protected void Update () {
		// Recomputes every link each frame so the sprites follow their drops' current positions.
		for (int i = 0; i < links.Count; i++) {
			UpdateLinkedDrop(i);
		}
	}

	void UpdateLinkedDrop (int index) {
		Link link = links[index];

		Vector2 endPosition;
		// The head connects to the latest pointer position; any other link connects to the next
		// drop.
		if (index < links.Count - 1) {
			endPosition = links[index + 1].Drop.Transform.position;
		}
		else {
			endPosition = pointerPosition;
		}
		Vector2 currentPosition = link.Drop.Transform.position;
		
		// Node
		link.Node.transform.SetLocalXY(currentPosition);

		// Connector
		Vector2 connectDirection = endPosition - currentPosition;
		link.Connector.transform.SetLocalXY(Vector2.Lerp(currentPosition, endPosition, 0.5f));
		// Rotates the connector's x axis along the direction to the end point.
		link.Connector.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(connectDirection.y, connectDirection.x) * Mathf.Rad2Deg);

		Bounds connectorBounds = link.Connector.sprite.bounds;
		// Sprite extents are half sizes, so halving distance over extents stretches the connector
		// to the exact gap and thickness: a gap of 3 with extents.x 0.5 gives an x scale of 3.
		link.Connector.transform.localScale = new Vector3(
			Vector2.Distance(currentPosition, endPosition) / connectorBounds.extents.x * 0.5f,
			connectorThickness / connectorBounds.extents.y * 0.5f,
			1
		);
	}

	Vector2 pointerPosition;
	public void MovePointerPosition (Vector2 pointerPosition) {
		this.pointerPosition = pointerPosition;
		pointerNode.transform.SetLocalXY(pointerPosition);
		
		if (links.Count > 0) {
			// Only the head's connector depends on the pointer, so just that link is refreshed
			// here.
			UpdateLinkedDrop(links.Count - 1);
		}
	}

	void PlayLinkSound (int linkIndex) {
		if (linkSounds.Length > 0) {
			// Sounds cycle by link index: with four clips, the sixth link (index 5) plays clip 1.
			int index = linkIndex % linkSounds.Length;
			SoundPlayer.Play(linkSounds[index]);
		}
	}
}
