/*
 * A button that calls Play's shake when released while ready, then locks for cooldown seconds.
 * During the lock the icon is tinted and a radial overlay drains from full to empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeButton : BasicButton
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Color iconDisabledColor;

	[SerializeField]
	private Image overlay;

	[SerializeField]
	private float cooldown;
	private float cooldownTimer;

	public bool IsReady {
		get {
			return this.cooldownTimer <= 0;
		}
	}

	protected override void Start ()
	{
		this.UpdateVisuals ();
	}

	protected void Update ()
	{
		if (!this.IsReady) {
			// Scaled deltaTime is used, so the cooldown does not advance while Time.timeScale is
			// 0.
			this.cooldownTimer -= Time.deltaTime;

			this.UpdateVisuals ();
		}
	}

	private void UpdateVisuals ()
	{
		if (this.IsReady) {
			this.icon.color = Color.white;
			this.overlay.enabled = false;
		} else {
			this.icon.color = this.iconDisabledColor;
			this.overlay.enabled = true;
			// The fill is remaining time over cooldown; 1.5 s left of 3 s gives 0.5.
			this.overlay.fillAmount = Mathf.Clamp01 (this.cooldownTimer / this.cooldown);
		}
	}

	protected override void OnReleased (bool isCancel)
	{
		if (this.IsReady) {
			Singleton<Play>.Shared.OnShakePressed ();

			this.cooldownTimer = this.cooldown;
			this.UpdateVisuals ();
		}

		base.OnReleased (true);
	}
}
