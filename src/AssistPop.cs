/*
 * Each frame, the consumed drops shrink toward zero scale, each with its own pop delay. As the
 * base class reports more pops triggered, each drop reached in index order starts its pop look,
 * gets the particles moved to it, and plays the sound.
 */
using UnityEngine;

/// <summary>
/// Pops the drops an assist consumed where they stand: each shrinks away in turn with a pop effect.
/// </summary>
public class AssistPop : DropConsumeEffect {
	[SerializeField]
	private ParticleSystem[] popParticles;
	[SerializeField]
	private AudioClip popSound;

	/// <summary>
	/// How many drops, in index order, have had their pop started; Initialise resets it to 0.
	/// </summary>
	int animatedDrops;

	public new void Initialise(Drop[] drops) {
		base.Initialise(drops);

		animatedDrops = 0;
	}

	public new void LateUpdate() {
		// The scale is lerped from its current value every frame, so the fraction needs both last
		// frame's and this frame's elapsed time.
		float elapsed0 = TimeSinceInitialise - Time.deltaTime;
		float elapsed1 = TimeSinceInitialise;

		for (int i = 0; i < drops.Length; i++) {
			if (drops[i] == null)
				continue;

			Transform transform = drops[i].GetVisualsTransform();
			var lerp = GetLerp_PowerIn(elapsed0, elapsed1, GetPopDelay(i), duration, 2.0f);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, lerp);
		}

		int triggeredDrops = GetTriggeredCount(PopEvents.PopDuring);
		// Several pops can be caught up in one frame. A destroyed drop still plays the sound and
		// advances the count.
		while (animatedDrops < triggeredDrops) {
			Drop drop = drops[animatedDrops];
			if (drop != null) {
				drop.ChangeChainState(Doll.ChainStates.PopStarted);

				for (int pid = 0; pid < popParticles.Length; pid++) {
					popParticles[pid].transform.position = drop.transform.position;
					popParticles[pid].Play();
				}
			}
			SoundPlayer.Play(popSound);

			animatedDrops++;
		}

		base.LateUpdate();
	}
}
