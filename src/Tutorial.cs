using System;
using UnityEngine;

/// <summary>
/// The first-time-user flow as a list of steps (data): each step says how far menu navigation is
/// allowed and how play is limited. Each IncrementFTUProgress moves to the next step; the step
/// reached is kept through Persistence. Past the last step nothing is limited.
/// </summary>
public class Tutorial : Singleton<Tutorial> {
	public const string FTUProgressKey = "Tutorial.FTUProgress";

	/// <summary>
	/// Normal, Full and Free are the same unrestricted mode under the names the menus use.
	/// JarUnlockOnly allows only unlocking a jar; Locked allows no gated navigation.
	/// </summary>
	public enum NavigationModes {
		Normal,
		Full = Normal,
		Free = Normal,
		JarUnlockOnly,
		Locked,
	}

	/// <summary>
	/// Ordered, since analytics reports only forward progress: step i is reported as i + 1.
	/// </summary>
	public enum TutorialFunnel {
		None = 0,
		Complete = int.MaxValue,
	}

	[Serializable]
	public class Step {
		public NavigationModes NavigationMode;
		public PlayLimits Play = new PlayLimits();
		/// <summary>
		/// Shown by the TutorialOverlay during play at this step; empty for none.
		/// </summary>
		public string Message;
	}

	/// <summary>
	/// How play is limited at a step. The optional numbers are off at 0 (prefabIndexOverride: below
	/// 0); drop prefabs are named by character.
	/// </summary>
	[Serializable]
	public class PlayLimits {
		[SerializeField] string[] dropPrefabsOverride;
		[SerializeField] int chainLimit;
		[SerializeField] int dropLimit;
		[SerializeField] int prefabIndexOverride = -1;
		[SerializeField] int teamScoreOverridePer100;
		[SerializeField] bool forceConsistentSpawning;
		[SerializeField] bool isTimerPaused;
		[SerializeField] bool pauseTimerDuringDialog;
		[SerializeField] bool preventChainStarting;
		[SerializeField] bool preventChainStartingDuringDialog;
		[SerializeField] bool preventAssistChargeGain;
		[SerializeField] bool preventContinue;
		[SerializeField] bool preventAssists;

		public Character[] DropPrefabsOverride => dropPrefabsOverride == null ? null : Array.ConvertAll(dropPrefabsOverride, Shopdex.Main.GetCharacter);
		public int? ChainLimit => chainLimit > 0 ? chainLimit : (int?)null;
		public int? DropLimit => dropLimit > 0 ? dropLimit : (int?)null;
		public int? PrefabIndexOverride => prefabIndexOverride >= 0 ? prefabIndexOverride : (int?)null;
		public int? TeamScoreOverridePer100 => teamScoreOverridePer100 > 0 ? teamScoreOverridePer100 : (int?)null;
		public bool ForceConsistentSpawning => forceConsistentSpawning;
		public bool IsTimerPaused => isTimerPaused;
		public bool PauseTimerDuringDialog => pauseTimerDuringDialog;
		public bool PreventChainStarting => preventChainStarting;
		public bool PreventChainStartingDuringDialog => preventChainStartingDuringDialog;
		public bool PreventAssistChargeGain => preventAssistChargeGain;
		public bool PreventContinue => preventContinue;
		public bool PreventAssists => preventAssists;
	}

	static readonly Step complete = new Step();

	[SerializeField] Step[] steps = new Step[0];

	int progress;

	/// <summary>
	/// The current step; past the last one, a step that limits nothing.
	/// </summary>
	public static Step State {
		get {
			var tutorial = Shared;
			return tutorial != null && tutorial.progress < tutorial.steps.Length ? tutorial.steps[tutorial.progress] : complete;
		}
	}

	public static TutorialFunnel FunnelProgress {
		get {
			var tutorial = Shared;
			return tutorial != null && tutorial.progress < tutorial.steps.Length ? (TutorialFunnel)(tutorial.progress + 1) : TutorialFunnel.Complete;
		}
	}

	protected void Awake() {
		Register();
		progress = Persistence.GetInt(FTUProgressKey, 0);
	}

	/// <summary>
	/// Moves to the next step and saves it; does nothing once the tutorial is complete.
	/// </summary>
	public void IncrementFTUProgress() {
		if (progress >= steps.Length) {
			return;
		}
		progress++;
		using (var save = Persistence.BeginSave()) {
			save.SetInt(FTUProgressKey, progress);
		}
	}
}
