// Stand-in for UnityEngine.UI.LayoutGroup: runs a subclass's layout passes over its active children when enabled or when they change.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI {
	public abstract class LayoutGroup : UIBehaviour {
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
		protected DrivenRectTransformTracker m_Tracker;
		bool dirty;

		public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
		public TextAnchor childAlignment { get => m_ChildAlignment; set => SetProperty(ref m_ChildAlignment, value); }
		protected RectTransform rectTransform => GetComponent<RectTransform>();
		protected List<RectTransform> rectChildren { get; private set; } = new List<RectTransform>();

		public virtual void CalculateLayoutInputHorizontal() => rectChildren = Children();
		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		protected override void OnEnable() => SetDirty();

		protected void SetDirty() => dirty = true;

		// Layout happens after Update, once the children are settled, as a canvas rebuild would.
		void LateUpdate() {
			if (!dirty && Children().SequenceEqual(rectChildren)) return;
			dirty = false;
			CalculateLayoutInputHorizontal();
			SetLayoutHorizontal();
			CalculateLayoutInputVertical();
			SetLayoutVertical();
		}

		List<RectTransform> Children() => GetComponentsInChildren<RectTransform>().Where(c => c.parent == transform).ToList();

		// Nothing here reads the sizes a group reports for itself.
		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis) { }

		// Where the children's block starts on an axis: the padding plus the spare room shared out by childAlignment.
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding) {
			float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float available = rectTransform.rect.size[axis];
			float alignment = (axis == 0 ? (int)childAlignment % 3 : (int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + (available - required) * alignment;
		}

		// Places a child anchored at the top-left corner: pos is its inset from the left (axis 0) or top (axis 1) edge.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) {
			Vector2 position = rect.anchoredPosition, sizeDelta = rect.sizeDelta;
			if (axis == 0) {
				position.x = pos + size * rect.pivot.x;
				sizeDelta.x = size;
			} else {
				position.y = -pos - size * (1 - rect.pivot.y);
				sizeDelta.y = size;
			}
			rect.anchoredPosition = position;
			rect.sizeDelta = sizeDelta;
		}

		protected void SetProperty<T>(ref T currentValue, T newValue) {
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
			currentValue = newValue;
			SetDirty();
		}
	}
}
