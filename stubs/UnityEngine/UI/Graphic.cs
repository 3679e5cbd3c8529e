// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): hold what they show; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public RectTransform rectTransform => GetComponent<RectTransform>();

		/// <summary>
		/// Unity only marks the mesh for the next canvas rebuild; this stub's SetVerticesDirty
		/// builds a four-vertex quad at once, runs the active mesh effects on it, and keeps
		/// nothing.
		/// </summary>
		protected override void OnEnable() => SetVerticesDirty();

		// Rebuilds the quad over the rect and lets the mesh effects on this object modify it.
		public virtual void SetVerticesDirty() {
			RectTransform rt = rectTransform;
			Vector2 size = rt != null ? rt.rect.size : default, pivot = rt != null ? rt.pivot : default;
			float x0 = -pivot.x * size.x, y0 = -pivot.y * size.y;
			VertexHelper vh = new VertexHelper();
			vh.AddVert(new Vector3(x0, y0, 0));
			vh.AddVert(new Vector3(x0, y0 + size.y, 0));
			vh.AddVert(new Vector3(x0 + size.x, y0 + size.y, 0));
			vh.AddVert(new Vector3(x0 + size.x, y0, 0));
			foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>())
				if (effect.isActiveAndEnabled) effect.ModifyMesh(vh);
		}
	}

	public class MaskableGraphic : Graphic {}

	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = value < 0 ? 0 : value > 1 ? 1 : value; }
	}

	public class RawImage : MaskableGraphic {
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
		public Texture texture { get => m_Texture; set => m_Texture = value; }
		public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
	}

	public class Text : MaskableGraphic {
		[SerializeField] protected string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value; }
	}
}
