// Stand-in for UnityEngine.UI.Button: a click calls the listeners the scene gave onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Button : UIBehaviour, IPointerClickHandler {
		public UnityEvent onClick = new UnityEvent();
		public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
	}
}
