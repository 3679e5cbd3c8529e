// Stand-in for UnityEngine.EventSystems.UIBehaviour: base of UI components, its messages overridable.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void Awake() {}
		protected virtual void Start() {}
		protected virtual void OnEnable() {}
		protected virtual void OnDisable() {}
		protected virtual void OnCanvasGroupChanged() {}
	}
}
