// Stand-in for UnityEngine.Transform and RectTransform: a parent/child tree with local TRS and a simple anchored-rect model.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal void Adopt(Transform old) {
			localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
			par = old.par;
			var sibs = par != null ? par.children : null;
			if (sibs != null) sibs[sibs.IndexOf(old)] = this;
			foreach (var c in old.children) { c.par = this; children.Add(c); }
		}

		public Transform parent { get => par; set => SetParent(value, true); }
		public Transform root { get { var r = this; while (r.par != null) r = r.par; return r; } }
		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException, not the
		/// UnityException that Unity throws.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// This iterates a copy taken up front, so reparenting children inside a foreach skips
		/// none; Unity's enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) { t = t.children.Find(c => c.name == part); if (t == null) return null; }
			return t;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == par) return;
			Vector3 pos = position, sc = lossyScale; Quaternion rot = rotation;
			bool was = m_Go.activeInHierarchy;
			var r = root.gameObject;
			if (par != null) par.children.Remove(this); else Engine.roots.Remove(m_Go);
			par = p;
			if (p != null) p.children.Add(this); else { Engine.roots.Add(m_Go); m_Go.ddol = r.ddol; }
			if (worldPositionStays) {
				position = pos; rotation = rot;
				var ps = par != null ? par.lossyScale : Vector3.one;
				localScale = Div(sc, ps);
			}
			bool now = m_Go.activeInHierarchy;
			if (was && !now) Engine.Sleep(m_Go); else if (!was && now) Engine.Wake(m_Go);
		}

		public int GetSiblingIndex() => par != null ? par.children.IndexOf(this) : Engine.roots.IndexOf(m_Go);
		public void SetSiblingIndex(int index) {
			if (par != null) Move(par.children, this, index); else Move(Engine.roots, m_Go, index);
		}
		static void Move<T>(List<T> l, T x, int i) { l.Remove(x); l.Insert(System.Math.Max(0, System.Math.Min(i, l.Count)), x); }
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Vector3 position {
			get => par != null ? par.TransformPoint(localPosition) : localPosition;
			set => localPosition = par != null ? par.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation {
			get => par != null ? par.rotation * localRotation : localRotation;
			set => localRotation = par != null ? Quaternion.Inverse(par.rotation) * value : value;
		}
		public Vector3 lossyScale => par != null ? Vector3.Scale(par.lossyScale, localScale) : localScale;
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) {
			var r = localPosition + localRotation * Vector3.Scale(localScale, p);
			return par != null ? par.TransformPoint(r) : r;
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (par != null) p = par.InverseTransformPoint(p);
			var q = Quaternion.Inverse(localRotation) * (p - localPosition);
			return Div(q, localScale);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		public Vector3 TransformVector(Vector3 v) {
			var r = localRotation * Vector3.Scale(localScale, v);
			return par != null ? par.TransformVector(r) : r;
		}
		public Matrix4x4 localToWorldMatrix {
			get { var m = Matrix4x4.TRS(localPosition, localRotation, localScale); return par != null ? par.localToWorldMatrix * m : m; }
		}
	}

	public class RectTransform : Transform {
		Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get => amin; set { var a = anchoredPosition; amin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get => amax; set { var a = anchoredPosition; amax = value; anchoredPosition = a; } }

		Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;
		Vector2 AnchorRef {
			get {
				var pr = parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
				return new Vector2(pr.x + pr.width * (amin.x + (amax.x - amin.x) * pivot.x), pr.y + pr.height * (amin.y + (amax.y - amin.y) * pivot.y));
			}
		}
		public Vector2 anchoredPosition {
			get { var l = localPosition; var r = AnchorRef; return new Vector2(l.x - r.x, l.y - r.y); }
			set { var r = AnchorRef; localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D {
			get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
		public Rect rect {
			get {
				var ps = ParentSize; var sd = sizeDelta;
				float w = sd.x + (amax.x - amin.x) * ps.x, h = sd.y + (amax.y - amin.y) * ps.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin {
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set { var d = value - offsetMin; sizeDelta = sizeDelta - d; anchoredPosition = anchoredPosition + Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax {
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set { var d = value - offsetMax; sizeDelta = sizeDelta + d; anchoredPosition = anchoredPosition + Vector2.Scale(d, pivot); }
		}
	}
}
