// Stand-in for UnityEngine.UI Slider, ScrollRect, RectMask2D and AspectRatioFitter: they hold their settings.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Slider : UIBehaviour {
		[System.Serializable]
		public class SliderEvent : UnityEvent<float> {}

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public float value { get => m_Value; set => Set(value); }

		// Keeps the value within the range and tells the listeners when it changes.
		void Set(float v) {
			v = v < m_MinValue ? m_MinValue : v > m_MaxValue ? m_MaxValue : v;
			if (v == m_Value) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class ScrollRect : UIBehaviour {
		public bool inertia { get; set; } = true;
		public Vector2 velocity { get; set; }
		/// <summary>
		/// Positions are only stored in this stub; Unity's setters also move the content rect to
		/// match.
		/// </summary>
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; } = 1f;
		public Vector2 normalizedPosition {
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}
		public void StopMovement() => velocity = default;
	}

	public class RectMask2D : UIBehaviour {
		public RectTransform rectTransform => GetComponent<RectTransform>();
	}

	public class AspectRatioFitter : UIBehaviour {
		[SerializeField] float m_AspectRatio = 1f;
		public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
	}
}
