// Stand-in for TextMeshPro text components: they hold their text and font settings; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
	public class TMP_Text : MaskableGraphic {
		[SerializeField] protected string m_text = "";
		[SerializeField] protected float m_fontSizeMax = 72f;

		public virtual string text { get => m_text; set => m_text = value; }
		public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
		public virtual Material fontSharedMaterial { get => material; set => material = value; }
		public virtual Material fontMaterial { get => material; set => material = value; }
		public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
	}

	public class TextMeshProUGUI : TMP_Text {}

	public class TextMeshPro : TMP_Text {}
}
