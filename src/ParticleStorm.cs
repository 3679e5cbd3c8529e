/*
 * Prefab component for a burst of particles that flies from a source to a destination.
 * CreateAndPlay clones the prefab under the MenuController, sets its targets and timing, and
 * returns a promise for the clone's end. Each frame the clone sits at the source, aims at the
 * destination, and keeps the collision plane at the destination facing back. It then steps from
 * Emitting to Finishing, which turns emission off, and on to Finished, where it ends the promise
 * with false and destroys itself. A cancel request ends it at once with true.
 */
using UnityEngine;

public class ParticleStorm : MonoBehaviour
{
	public const float StandardDuration = 0.5f;

	/*
	 * Unity Interface
	 */

	[SerializeField] ParticleSystem particles;
	[SerializeField] ParticleSystem childParticles;
	/// <summary>
	/// Placed at the destination, so particles collide where they arrive.
	/// </summary>
	[SerializeField] Transform collisionPlane;  // For shadows

	/*
	 * Types
	 */

	private enum States
	{
		Emitting,
		Finishing,
		Finished
	}

	/*
	 * Public Methods
	 */

	public CancelablePromise CreateAndPlay(Transform source, Transform destination, float duration, int maxTotal) {
		// Instantiate
		ParticleStorm instance = Instantiate(this);

		// Note fixed position
		instance.transform.SetParent(Singleton<MenuController>.Shared.transform, false);

		// Remember
		instance.source = source;
		instance.destination = destination;

		// Calculate timing
		var emissionModule = particles.emission;
		// Emission stops early for small amounts. Example: maxTotal 20 at 100 per second gives
		// 20/100*1.1 = 0.22 s, below a duration of 0.5.
		instance.emitDuration = Mathf.Min(duration, maxTotal / emissionModule.rate.constantMax * 1.1f);
		// Adds the particle lifetime so particles emitted last can still arrive before the clone
		// is destroyed.
		instance.outDuration = duration + particles.startLifetime;

		// Calculate max particles
		instance.particles.maxParticles = Mathf.Min(maxTotal, 200);

		// Child particles extend the wait by their own lifetime.
		if (childParticles != null) {
			instance.outDuration += childParticles.startLifetime;
		}

		// Remember end
		instance.endPromise = new CancelablePromise.Invokable();

		// Start
		state = States.Emitting;
		// A zero step places and aims the clone right away, before its first frame.
		instance.Update(0);
		return instance.endPromise;
	}

	/*
	 * Unity Interface
	 */

	protected void Update() {
		Update(Time.unscaledDeltaTime);
	}

	/*
	 * Private
	 */

	// State
	void Update(float deltaTime) {
		// Set position
		transform.position = source.position;

		// Point at destination
		transform.rotation = Quaternion.LookRotation(Vector3.forward, (destination.position - source.position).normalized);

		// Point collision plane at target
		collisionPlane.position = destination.position;

		// Point collision plane at target
		collisionPlane.rotation = Quaternion.LookRotation(Vector3.forward, (source.position - destination.position).normalized);

		// Transitions
		timer += deltaTime;
		// End request
		if (endPromise != null && endPromise.IsCancelling) {
			// On cancel the clone is destroyed at once and the promise ends with true.
			state = States.Finished;
			endPromise.RaiseDidEnd(true);
			endPromise = null;
			Destroy(this.gameObject);
		}
		// Stop spawning particles
		else if (state == States.Emitting && timer >= emitDuration) {
			state = States.Finishing;


			var emissionModule = particles.emission;
			emissionModule.enabled = false;
		}
		// Total exit
		else if (state == States.Finishing && timer >= outDuration) {
			state = States.Finished;
			// Clearing the promise means it ends only once.
			if (endPromise != null) {
				endPromise.RaiseDidEnd(false);
				endPromise = null;
			}
			Destroy(this.gameObject);
		}
	}

	// State
	States state;

	// Calculated
	Transform source;
	Transform destination;
	float emitDuration;
	float outDuration;
	CancelablePromise.Invokable endPromise;

	// Flow
	float timer;
}
