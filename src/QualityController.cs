using UnityEngine;

/// <summary>
/// Runs menus at a lower frame rate than play.
/// </summary>
public class QualityController : Singleton<QualityController> {
	/// <summary>
	/// Each value is its frames per second.
	/// </summary>
	public enum Framerates {
		Iphone4 = 30,
		Ipad2 = 60,
	}

	protected void Awake() {
		Register();
	}

	public void SetFramerate(Framerates framerate) {
		Application.targetFrameRate = (int)framerate;
	}
}
