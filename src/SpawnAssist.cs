/*
 * Each Spawn call uses one of a fixed number of charges, which are refilled when the assist
 * begins. It creates a drop, either an instance of the override prefab registered with Play or a
 * chef hat. The drop is launched at the pivot, at a random spawn point, or in place of a random
 * eligible drop. Once the charges run out, further calls do nothing.
 */
using UnityEngine;

public class SpawnAssist :
    BasicAssist<SpawnAssist.Level>,
    IAssistManaged,
    IAssistSpawn
{
	public override bool CanBlockPlayFinish { get { return true; } }

	[SerializeField]
	private SpawnModes spawnMode;
	[SerializeField]
	private Drop dropTypeOverride;
	[SerializeField]
	private ParticleSystem firstTriggerEffect;

	[SerializeField]
	private int maxDropCount = 3;
	private int dropCharges;

	void IAssistManaged.End () {
		End();
	}

	protected override void OnBegin () {
		base.OnBegin();
		dropCharges = maxDropCount;
	}

	[System.Serializable]
	public class Level : BasicAssistLevel {
	}

	public enum SpawnModes {
		Pivot,
		Fall,
		ReplaceDrop
	}

	public void Spawn (Transform pivot) {
		if (dropCharges == 0) {
			return;
		}

		// Charges still at the maximum means this is the first spawn since the assist began.
		if (dropCharges == maxDropCount) {
			if (firstTriggerEffect != null) {
				firstTriggerEffect.Play();
			}
		}
		
		dropCharges--;

		Drop drop = null;
		if (dropTypeOverride != null) {
			drop = Instantiate(dropTypeOverride);
			Hierarchy.ChangeParent(drop, Play.Shared);
			Play.Shared.RegisterDrop(drop);
			drop.gameObject.SetActive(true);
		}
		else {
			drop = Play.Shared.CreateChefHat();
		}

		Vector3 spawnPosition = Vector3.zero;
		switch (spawnMode) {
		case SpawnModes.Pivot:
			spawnPosition = pivot.position;
			break;
		case SpawnModes.Fall:
			spawnPosition = Play.Shared.GetRandomSpawnPosition();
			break;
		case SpawnModes.ReplaceDrop:
			Drop dropToReplace = null;
			const int MAX_ATTEMPTS = 10;
			// Up to ten random picks; if none is eligible and not a chef hat, nothing is released
			// and the drop launches from Vector3.zero.
			for (int i = 0; i < MAX_ATTEMPTS; i++) {
				Drop candidate = Play.Shared.GetDrop(Random.Range(0, Play.Shared.DropCount));

				// Avoid popped drops, drops readying to pop and chef hats
				if (!candidate.IsEligibleForMatching) {
					continue;
				}
				if (candidate is ChefHatDrop) {
					continue;
				}

				dropToReplace = candidate;
				break;
			}

			// Maintain the same drop position of the replace drop
			if (dropToReplace != null) {
				spawnPosition = dropToReplace.transform.position;
				Play.Shared.ReleaseDrop(dropToReplace);
			}
			break;
		}
		Play.Shared.LaunchDrop(drop, spawnPosition);
	}
}
