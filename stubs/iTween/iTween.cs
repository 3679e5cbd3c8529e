// Stand-in for the iTween tweening library: each tween is a component that lerps its object in Update and then removes itself.
using UnityEngine;

public class iTween : MonoBehaviour {
	bool move;
	Vector3 from, to;
	float time, elapsed;

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Begin(target, false, scale, time); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { Begin(target, true, position, time); }

	static void Begin(GameObject target, bool move, Vector3 to, float time) {
		foreach (var other in target.GetComponents<iTween>()) {
			if (other.move == move) Destroy(other);
		}
		var tween = target.AddComponent<iTween>();
		tween.move = move;
		tween.from = move ? target.transform.position : target.transform.localScale;
		tween.to = to;
		tween.time = time;
	}

	void Update() {
		elapsed += Time.deltaTime;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
		Vector3 v = Vector3.Lerp(from, to, t);
		if (move) transform.position = v; else transform.localScale = v;
		if (t >= 1) Destroy(this);
	}
}
