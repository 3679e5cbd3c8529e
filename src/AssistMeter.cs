using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows the assist stock (one unit icon per unit of capacity, lit while stocked) and the charge
/// toward the next unit. A change can wait for a delay so it lands with the chain's pop.
/// </summary>
public class AssistMeter : MonoBehaviour {
	[SerializeField]
	private Image[] units;
	[SerializeField]
	private Image chargeFill;
	[SerializeField]
	private TextMeshProUGUI stockText;

	private int stock;
	private float charge;
	private int capacity;
	private float applyTime = -1f;

	public void Change(int stock, float charge, int capacity, float delay) {
		this.stock = stock;
		this.charge = charge;
		this.capacity = capacity;
		applyTime = Time.time + delay;
		if (delay <= 0f)
			Apply();
	}

	public void Clear(int capacity) {
		Change(0, 0f, capacity, 0f);
	}

	protected void Update() {
		if (applyTime >= 0f && Time.time >= applyTime)
			Apply();
	}

	private void Apply() {
		applyTime = -1f;
		for (int i = 0; i < units.Length; i++) {
			units[i].gameObject.SetActive(i < capacity);
			units[i].enabled = i < stock;
		}
		chargeFill.fillAmount = charge;
		stockText.text = stock.ToString();
	}
}
