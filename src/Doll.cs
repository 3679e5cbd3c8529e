using System.Linq;
using UnityEngine;

/// <summary>
/// The visuals of a character, as a falling drop or as a portrait in the menus: its part renderers and
/// Animator. Holds the chain look, the draw order (a base order lifted by the chain sort modifiers),
/// the tint and the ready-to-assist pose.
/// </summary>
public class Doll : MonoBehaviour {
	public enum ChainStates {
		NoChain,
		BelowMinimum,
		MinimumReached,
		Substantial,
		PopWaiting,
		PopStarted,
	}

	public enum SortModifier {
		Chain,
		ChainHead,
		ChainPop,
	}

	static readonly int[] ChainStateIds = System.Enum.GetNames(typeof(ChainStates)).Select(Animator.StringToHash).ToArray();
	static readonly int ReadyToAssistId = Animator.StringToHash("ReadyToAssist");

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private SpriteRenderer[] renderers;
	[SerializeField]
	private Material uiMaterial;
	[SerializeField]
	private Vector2 portraitOffset;
	[SerializeField]
	private Rect spriteBounds;

	private ChainStates chainState;
	private int sortOrder;
	/// <summary>
	/// Sum of the weights of the applied modifiers; appends and removes come in pairs, so it returns to 0.
	/// </summary>
	private int sortLift;
	private Color tint = Color.white;

	public ChainStates ChainState { get { return chainState; } }
	public Vector2 PortraitOffset { get { return portraitOffset; } }
	public Rect SpriteBounds { get { return spriteBounds; } }

	/// <summary>
	/// Set by DollSimpleAnimator.
	/// </summary>
	public Color Tint {
		get { return tint; }
		set {
			tint = value;
			for (int i = 0; i < renderers.Length; i++)
				renderers[i].color = value;
		}
	}

	/// <summary>
	/// World-space drop setup; runs again on every drop's Start, so it only resets.
	/// </summary>
	public void MakeDrop() {
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	public void MakeUI() {
		ChangeUIMaterial(null);
	}

	public void ChangeChainState(ChainStates state) {
		if (state == chainState)
			return;
		chainState = state;
		animator.Play(ChainStateIds[(int)state], 0, 0f);
	}

	/// <summary>
	/// Chained drops draw above free ones, the head above the rest of the chain, popping drops above all.
	/// </summary>
	public void AppendSortModifier(SortModifier modifier) {
		sortLift += 1000 << (int)modifier;
		ApplySortOrder();
	}

	public void RemoveSortModifier(SortModifier modifier) {
		sortLift -= 1000 << (int)modifier;
		ApplySortOrder();
	}

	public void ChangeAllSortOrders(int order) {
		sortOrder = order;
		ApplySortOrder();
	}

	void ApplySortOrder() {
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].sortingOrder = sortOrder + sortLift;
	}

	public void ChangeAllSortLayers(int sortingLayerId) {
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].sortingLayerID = sortingLayerId;
	}

	public void ChangeAllMaterials(Material material) {
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].sharedMaterial = material;
	}

	/// <summary>
	/// Null restores the doll's default UI material.
	/// </summary>
	public void ChangeUIMaterial(Material material) {
		ChangeAllMaterials(material != null ? material : uiMaterial);
	}

	/// <summary>
	/// Immediate snaps to the pose instead of blending into it.
	/// </summary>
	public void ChangeIsReadyToAssist(bool ready, bool immediate = false) {
		animator.SetBool(ReadyToAssistId, ready);
		if (immediate)
			animator.Update(1000f);
	}

	public void PlaySelectedForTeam() {
		animator.SetTrigger("SelectedForTeam");
	}

	public void PlayAnimation(string stateName) {
		AnimatorUtils.PlayAnimation(animator, 0, Animator.StringToHash(stateName));
	}

	/// <summary>
	/// Frees the sprite textures; the renderers keep their sprites.
	/// </summary>
	public void UnloadTextures() {
		for (int i = 0; i < renderers.Length; i++) {
			if (renderers[i].sprite != null)
				Resources.UnloadAsset(renderers[i].sprite.texture);
		}
	}
}
