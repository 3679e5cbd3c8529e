using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows level and experience progress and animates gains across several level-ups.
/// </summary>
public class ExperienceBar : MonoBehaviour
{
	/*
	 * Unity Interface
	 */

	// Properties
	public Transform LevelNumberPivot {
		get {
			return levelNumber.transform;
		}
	}

	// Types
	public delegate int GetExperienceRequiredDelegate(int levelIndex);
	public delegate void LevelUpDelegate(int levelIndex);

	// Members
	[SerializeField] private TextMeshProUGUI levelNumber;
	[SerializeField] private TextMeshProUGUI experienceNumber;
	[SerializeField] private Slider experienceSlider;
	[SerializeField] private ParticleSystem experienceBurnParticles;
	[SerializeField] private ParticleSystem levelUpParticles;
	[SerializeField] private AudioClip barFillSound;
	[SerializeField] private AudioClip levelUpSound;

	[SerializeField] private TextBumpAnimation.Config textBumpAnimationConfig;

	// Unity Methods
	protected void Start() {
	}

	protected void OnDisable() {
		if (textBumpAnimation != null) {textBumpAnimation.Cancel();}
	}

	// State
	private TextBumpAnimation textBumpAnimation;
	private int levelIndex;
	private int current;

	/*
	 * Public Methods
	 */
		
	public void Snap (int levelIndex, int current, int max) {
		// Remember
		this.levelIndex = levelIndex;
		this.current = current;

		// Show level number
		if (levelNumber) {levelNumber.text = (levelIndex + 1).ToString();}
		
		// Show total
		UpdateExperience(current, max);
	}

	public void SnapToMax(int levelIndex) {
		// Remember
		this.levelIndex = levelIndex;

		// Increment level number and restart meter
		if (levelNumber) {levelNumber.text = (levelIndex + 1).ToString();}
		
		// Show total
		UpdateExperience(1);

		// Text
		if(experienceNumber) {experienceNumber.text = "MAX";}
	}

	public IEnumerator AnimateTo (ExperienceGainResult result, int endLevelIndex, int endExperience, GetExperienceRequiredDelegate getExperienceRequired, LevelUpDelegate levelUpCallback = null) {
		// Delay
		yield return new WaitForSeconds(.7f);

		SoundPlayer.Play(barFillSound);

		// Remember
		levelIndex = endLevelIndex;
		current = endExperience;

		// Starting level
		int startLevelIndex = endLevelIndex - result.LevelsGained;
		int startExperience;
		// Some levels gained
		if(result.LevelsGained > 0) {
			// Multi-level gain, calculate the starting based on the first, full array item
			startExperience = getExperienceRequired(startLevelIndex) - result.ExperienceGainedPerLevel[0];
		}
		// No levels gained
		else {
			// Starting is what ended minus what was gained
			startExperience = endExperience - result.ExperienceGainedPerLevel[0];
		}

		// Snap back to beginning
		Snap(startLevelIndex, startExperience, getExperienceRequired(startLevelIndex));

		// For each experience segment gained
		for (int i = 0; i < result.ExperienceGainedPerLevel.Length; i++) {
			// Start/end
			int start;
			// Beginning of bar
			if(i == 0) {
				start = startExperience;
			}
			// Full
			else {
				start = 0;
			}
			int end = start + result.ExperienceGainedPerLevel[i];

			// Play
			yield return StartCoroutine(AnimateExperience(start, end, getExperienceRequired(startLevelIndex + i)));

			// Levelled up 
			if(i < result.ExperienceGainedPerLevel.Length - 1) {
				// Cancel previous
				if (textBumpAnimation != null) {
					textBumpAnimation.Cancel();
				}

				// Celebrate
				textBumpAnimation = new TextBumpAnimation(this, levelNumber, textBumpAnimationConfig);
				if(levelUpParticles != null) {
					levelUpParticles.Play();
				}

				SoundPlayer.Play(levelUpSound);

				// Signal
				if(levelUpCallback != null) {
					levelUpCallback(startLevelIndex + i + 1);
				}

				// Reset for next level up
				Snap(startLevelIndex + i + 1, 0, 1);
			}
		}

		// End on max level strategy
		if (result.DidHitCap) {
			SnapToMax(endLevelIndex);
		}
	}

	/*
	 * Private
	 */

	private IEnumerator AnimateExperience(int start, int end, int max) {
		// Converts to fractions of max so the float overload animates at a speed independent of
		// max.
		return AnimateExperience((float)start/max, (float)end/max);
	}

	private IEnumerator AnimateExperience(float start, float end) {
		// Particles
		SetEnabled(experienceBurnParticles, true);

		// Loop
		float val = start;
		// Fills one full bar per unscaled second; a segment from 0.2 to 0.8 takes about 0.6
		// seconds.
		while (val <= end) {
			// Update
			UpdateExperience(val);

			// Next frame
			yield return null;

			// Increment
			val += Time.unscaledDeltaTime;
		}
		
		// Jump to final
		UpdateExperience(end);

		// Particles
		SetEnabled(experienceBurnParticles, false);
	}

	private void SetEnabled(ParticleSystem particleSystem, bool enabled) {
		if (particleSystem != null) {
			var emission = particleSystem.emission;
			emission.enabled = enabled;
		}
	}

	// Direct
	private void UpdateExperience (int current, int max) {
		// Show bar
		experienceSlider.minValue = 0;
		experienceSlider.maxValue = max;
		experienceSlider.value = current;

		// Show number
		if (experienceNumber) { 
			// Integer percent capped at 99, so a bar never reads 100% without being shown as MAX;
			// max must be nonzero.
			experienceNumber.text = Mathf.Clamp(current * 100 / max, 0 , 99) + "%";
		}
	}

	private void UpdateExperience(float progress) {
		// Show bar
		experienceSlider.minValue = 0;
		experienceSlider.maxValue = 1;
		experienceSlider.value = progress;

		// Show number
		if (experienceNumber) {
			experienceNumber.text = Mathf.Clamp((int)(progress * 100), 0, 99) + "%";
		}
	}
}
