/*
 * Acts as an event-system raycaster that turns every pointer position into a single hit on its own
 * game object, so that object gets pointer events wherever the screen is touched. Both sort
 * priorities report int.MaxValue, and the serialized camera supplies the hit's depth, distance and
 * world position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class AllTouchCapture : BaseRaycaster {

	[SerializeField]
	private Camera camera;

	public override Camera eventCamera {
		get {
			return camera;
		}
	}

	public override int sortOrderPriority {
		get {
			return int.MaxValue;
		}
	}

	public override int renderOrderPriority {
		get {
			return int.MaxValue;
		}
	}

	public override void Raycast(
		PointerEventData eventData,
		List<RaycastResult> resultAppendList
	) {
		resultAppendList.Add(
			new RaycastResult {
				depth = Mathf.RoundToInt(camera.depth),
				distance = camera.farClipPlane,
				index = 0.0f,
				module = this,
				sortingLayer = 0,
				sortingOrder = 0,
				screenPosition = eventData.position,
				worldNormal = -Vector3.forward,
				worldPosition = camera.ScreenToWorldPoint(
					new Vector3(
						eventData.position.x,
						eventData.position.y,
						0.0f
					)
				),
				gameObject = gameObject
			}
		);
	}
}
