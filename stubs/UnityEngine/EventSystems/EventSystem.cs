// Stand-in for UnityEngine.EventSystems.EventSystem: the host's pointer input, raycast and handler dispatch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
	public static class EventSystem {
		const float DragThreshold = 10f;
		static PointerEventData press;

		// Down, up and click, each to the nearest handler up from the named object, or from a capture drawn over it.
		public static void Tap(GameObject target) {
			if (target == null || !target.activeInHierarchy) return;
			Camera cam = Camera.main;
			Vector3 p = target.transform.position;
			RaycastResult hit = new RaycastResult { gameObject = target, worldPosition = p, screenPosition = cam != null ? (Vector2)cam.WorldToScreenPoint(p) : default };
			PointerEventData e = new PointerEventData { position = hit.screenPosition, pressPosition = hit.screenPosition };
			RaycastResult top = Cast(e);
			if (Covers(top.gameObject, target)) { hit = top; target = top.gameObject; }
			e.pointerCurrentRaycast = e.pointerPressRaycast = hit;
			e.pointerPress = Send<IPointerDownHandler>(target, e, (h, d) => h.OnPointerDown(d));
			Send<IPointerUpHandler>(target, e, (h, d) => h.OnPointerUp(d));
			if (e.eligibleForClick) Send<IPointerClickHandler>(target, e, (h, d) => h.OnPointerClick(d));
		}

		public static void PointerDown(Vector2 screen) {
			PointerEventData e = press = new PointerEventData { position = screen, pressPosition = screen };
			e.pointerPressRaycast = Cast(e);
			GameObject go = e.pointerPress = e.pointerCurrentRaycast.gameObject;
			if (go == null) return;
			Send<IPointerDownHandler>(go, e, (h, d) => h.OnPointerDown(d));
			e.pointerDrag = Handler<IDragHandler>(go);
			if (e.pointerDrag != null) Send<IInitializePotentialDragHandler>(e.pointerDrag, e, (h, d) => h.OnInitializePotentialDrag(d));
		}

		public static void PointerDrag(Vector2 screen) {
			PointerEventData e = press;
			if (e == null) return;
			Move(e, screen);
			if (e.pointerDrag == null) return;
			if (!e.useDragThreshold || (e.position - e.pressPosition).magnitude >= DragThreshold) e.dragging = true;
			if (e.dragging) Send<IDragHandler>(e.pointerDrag, e, (h, d) => h.OnDrag(d));
		}

		public static void PointerUp(Vector2 screen) {
			PointerEventData e = press;
			press = null;
			if (e == null) return;
			Move(e, screen);
			if (e.pointerPress != null) {
				Send<IPointerUpHandler>(e.pointerPress, e, (h, d) => h.OnPointerUp(d));
				if (e.eligibleForClick && Handler<IPointerClickHandler>(e.pointerCurrentRaycast.gameObject) == Handler<IPointerClickHandler>(e.pointerPress))
					Send<IPointerClickHandler>(e.pointerPress, e, (h, d) => h.OnPointerClick(d));
			}
			if (e.dragging && e.pointerDrag != null) Send<IEndDragHandler>(e.pointerDrag, e, (h, d) => h.OnEndDrag(d));
		}

		// Moves the pointer; leaving the object it was over sends that object an exit.
		static void Move(PointerEventData e, Vector2 screen) {
			GameObject over = e.pointerCurrentRaycast.gameObject;
			e.delta = screen - e.position;
			e.position = screen;
			GameObject now = Cast(e).gameObject;
			if (over != null && over != now) Send<IPointerExitHandler>(over, e, (h, d) => h.OnPointerExit(d));
		}

		// The first hit of all active raycasters, highest priority first; of equal ones, the one drawn last (on top).
		static RaycastResult Cast(PointerEventData e) {
			List<RaycastResult> hits = new List<RaycastResult>();
			foreach (BaseRaycaster r in Engine.Roots.SelectMany(root => root.transform.GetComponentsInChildren<BaseRaycaster>()).Reverse())
				if (r.isActiveAndEnabled) r.Raycast(e, hits);
			return e.pointerCurrentRaycast = hits
				.OrderByDescending(h => h.module != null ? h.module.sortOrderPriority : int.MinValue)
				.ThenByDescending(h => h.module != null ? h.module.renderOrderPriority : int.MinValue)
				.ThenByDescending(h => h.depth).ThenBy(h => h.distance).FirstOrDefault();
		}

		// Whether a capture lies over the target: both under the object that holds the capture, the capture drawn after it.
		static bool Covers(GameObject capture, GameObject target) {
			Transform holder = capture != null ? capture.transform.parent : null;
			for (Transform t = target.transform; holder != null && t != null; t = t.parent)
				if (t.parent == holder) return t.GetSiblingIndex() < capture.transform.GetSiblingIndex();
			return false;
		}

		// Sends to every live handler on the nearest object up the parent chain that has one; returns that object.
		static GameObject Send<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class, IEventSystemHandler {
			go = Handler<T>(go);
			if (go == null) return null;
			e.Reset();
			foreach (T h in go.transform.GetComponents<T>()) if (Live(h)) call(h, e);
			return go;
		}

		static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler {
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				if (t.GetComponents<T>().Any(Live)) return t.gameObject;
			return null;
		}

		static bool Live(object h) => !(h is Behaviour b) || b.isActiveAndEnabled;
	}
}
