using UnityEngine;

/// <summary>
/// Waits in real time, so it runs on while Time.timeScale is zero.
/// </summary>
public class WaitForRealSeconds : CustomYieldInstruction {
	private readonly float endTime;

	public WaitForRealSeconds(float seconds) {
		endTime = Time.realtimeSinceStartup + seconds;
	}

	public override bool keepWaiting {
		get { return Time.realtimeSinceStartup < endTime; }
	}
}
