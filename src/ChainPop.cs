/*
 * Pop effect for a chain of consumed drops. Built on DropConsumeEffect's timeline, it flies each
 * drop's visuals toward a fixed point and pops the drops one after another with sound and
 * particles, playing a celebration sound on the last one. Its LateUpdate runs its own animation
 * first and then the base's, which releases the drops and destroys the effect when done.
 */
using UnityEngine;



public class ChainPop : DropConsumeEffect
{
    [SerializeField]
    private ParticleSystem[] popParticles;
    [SerializeField]
    private AudioClip popSound;
    [SerializeField]
    private AudioClip[] celebrateSounds;

    /// <summary>
    /// Count of drops already popped; it makes the pop loop fire each drop exactly once, even when
    /// several become due in the same frame.
    /// </summary>
    int animatedDrops;

    public void Initialise(Drop[] _drops)
    {
        base.Initialise(_drops);

        animatedDrops = 0;
    }

    public void LateUpdate()
    {
        float elapsed0 = TimeSinceInitialise - Time.deltaTime;
        float elapsed1 = TimeSinceInitialise;

        for (int i = 0; i < drops.Length; i++)
        {
            Drop drop = drops[i];

            // Entries become null once the base class has released them.
            if (drop == null)
            {
                continue;
            }

            Transform transform = drop.GetVisualsTransform();

            // Fly to central position
            {
                // GetLerp_PowerIn gives the share of the remaining distance to cover this frame,
                // so lerping from the current position each frame follows a squared ease-in that
                // starts at the drop's pop delay and arrives after duration.
                var lerp = GetLerp_PowerIn(elapsed0, elapsed1, GetPopDelay(i), duration, 2.0f);
                transform.position = Vector3.Lerp(transform.position, new Vector3(0, -5, -5), lerp);
            }
        }

        // Pop in sequence
        {
            int triggeredDrops = GetTriggeredCount(PopEvents.PopDuring);
            while (animatedDrops < triggeredDrops)
            {
                Drop drop = drops[animatedDrops];
                drop.ChangeChainState(Doll.ChainStates.PopStarted);

                SoundPlayer.Play(popSound);

                for (int pid = 0; pid < popParticles.Length; pid++)
                {
                    popParticles[pid].transform.position = drop.transform.position;
                    popParticles[pid].Play();
                }

                // The last drop in the array pops last, so a random celebration clip plays once as
                // the chain completes.
                if (animatedDrops == drops.Length - 1)
                {
                    SoundPlayer.Play(celebrateSounds[Random.Range(0, celebrateSounds.Length)]);
                }

                animatedDrops++;
            }
        }

        base.LateUpdate();
    }

    protected override void ReleaseDrop(Drop drop)
    {
        base.ReleaseDrop(drop);
    }
}
