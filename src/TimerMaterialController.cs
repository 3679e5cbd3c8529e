/*
 * While enabled, gives the Graphic its own copy of its material, so that Progress drives _Progress
 * on this graphic alone. On disable, the copy is destroyed and the original material is put back.
 */
using UnityEngine;

[RequireComponent (typeof(UnityEngine.UI.Graphic))]
public class TimerMaterialController : MonoBehaviour
{
	private static readonly int ProgressId = Shader.PropertyToID ("_Progress");

	private UnityEngine.UI.Graphic graphic;
	private Material original;
	private Material material;
	private float progress;

	public float Progress {
		get {
			return this.progress;
		}
		set {
			// A change while no copy exists is only stored; OnEnable then applies it to the new
			// copy.
			bool change = !Mathf.Approximately (this.progress, value);
			this.progress = value;

			if (change && this.material != null) {
				this.material.SetFloat (ProgressId, this.progress);
			}
		}
	}

	protected void Awake ()
	{
		this.graphic = GetComponent<UnityEngine.UI.Graphic> ();
	}

	protected void OnEnable ()
	{
		// The current material is captured again on every enable and restored on disable.
		this.original = this.graphic.material;
		this.material = new Material (this.original);
		this.material.SetFloat (ProgressId, this.progress);
		this.graphic.material = this.material;
	}

	protected void OnDisable ()
	{
		if (this.material != null) {
			Destroy (this.material);
			this.material = null;
		}

		this.graphic.material = this.original;
		this.original = null;
	}
}
