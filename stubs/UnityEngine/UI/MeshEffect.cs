// Stand-in for UnityEngine.UI mesh effects (BaseMeshEffect, VertexHelper, UIVertex): effects rework a graphic's vertices.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine {
	/// <summary>
	/// UIVertex here carries only a position; Unity's also carries normal, tangent, color and UV
	/// channels.
	/// </summary>
	public struct UIVertex {
		public Vector3 position;
	}
}

namespace UnityEngine.UI {
	public class VertexHelper {
		readonly List<UIVertex> verts = new List<UIVertex>();
		public int currentVertCount => verts.Count;
		public void AddVert(Vector3 position) => verts.Add(new UIVertex { position = position });
		public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
		public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
	}

	public abstract class BaseMeshEffect : UIBehaviour {
		protected Graphic graphic => GetComponent<Graphic>();

		protected override void OnEnable() => Refresh();
		protected override void OnDisable() => Refresh();

		void Refresh() {
			Graphic g = graphic;
			if (g != null) g.SetVerticesDirty();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
