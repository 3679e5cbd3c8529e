using UnityEngine;

/// <summary>
/// Easing curves from `from` to `to` at progress t (0..1).
/// </summary>
public static class Easing {
	public static float PowerIn(float from, float to, float power, float t) {
		return from + (to - from) * In(t, power);
	}

	public static float PowerOut(float from, float to, float power, float t) {
		return from + (to - from) * Out(t, power);
	}

	public static float PowerInOut(float from, float to, float power, float t) {
		return from + (to - from) * InOut(t, power);
	}

	/// <summary>
	/// Overshoots past `to` and settles back; overshoot 1 is the usual amount.
	/// </summary>
	public static float BackEase(float from, float to, float overshoot, float t) {
		float s = 1.70158f * overshoot;
		float u = Mathf.Clamp01(t) - 1f;
		return from + (to - from) * (u * u * ((s + 1f) * u + s) + 1f);
	}

	/// <summary>
	/// The fraction to Lerp the current value toward the target this frame, so that lerping every
	/// frame follows the power-in curve; exactly 1 once elapsed reaches duration.
	/// </summary>
	public static float StatefulPowerIn(float elapsed, float deltaTime, float duration, float power) {
		return Stateful(In(Mathf.Clamp01(elapsed / duration), power), In(Mathf.Clamp01((elapsed - deltaTime) / duration), power));
	}

	public static float StatefulPowerInOut(float elapsed, float deltaTime, float duration, float power) {
		return Stateful(InOut(Mathf.Clamp01(elapsed / duration), power), InOut(Mathf.Clamp01((elapsed - deltaTime) / duration), power));
	}

	static float Stateful(float now, float before) {
		return now >= 1f ? 1f : (now - before) / (1f - before);
	}

	static float In(float t, float power) {
		return Mathf.Pow(Mathf.Clamp01(t), power);
	}

	static float Out(float t, float power) {
		return 1f - Mathf.Pow(1f - Mathf.Clamp01(t), power);
	}

	static float InOut(float t, float power) {
		t = Mathf.Clamp01(t);
		return t < 0.5f ? 0.5f * Mathf.Pow(2f * t, power) : 1f - 0.5f * Mathf.Pow(2f * (1f - t), power);
	}
}
