// Stand-in for the UnityEngine.EventSystems event data: what a pointer event carries to its handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public bool used { get; private set; }
		public void Use() => used = true;
		public void Reset() => used = false;
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		/// <summary>
		/// This starts true here; Unity's constructor starts it false, and its input module sets it
		/// on press.
		/// </summary>
		public bool eligibleForClick { get; set; } = true;
		public bool useDragThreshold { get; set; } = true;
		public bool dragging { get; set; }
		// A tap names its object without a raycaster, so the main camera stands in.
		public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : Camera.main;
	}

	public struct RaycastResult {
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
	}

	public abstract class BaseRaycaster : UIBehaviour {
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority => int.MinValue;
		public virtual int renderOrderPriority => int.MinValue;
	}

	public interface IEventSystemHandler {}
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
