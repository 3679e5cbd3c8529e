using UnityEngine;

public static class ParticleSystemUtils {
	/// <summary>
	/// Emits at once where the system stands, for it and its child systems, since Emit alone does
	/// not reach the children.
	/// </summary>
	public static void Emit(ParticleSystem particleSystem) {
		foreach (ParticleSystem system in particleSystem.GetComponentsInChildren<ParticleSystem>()) {
			system.Emit(1);
		}
	}
}
