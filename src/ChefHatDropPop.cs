/*
 * Animation for a chef-hat tap. The drops pulled in fly toward the hat and shrink, the hat itself
 * scales along a curve, and drops pop in sequence with sound and particles. The code relies on the
 * hat being the last element of the array passed to Initialise, as ChefHatDrop arranges.
 * DropConsumeEffect's timeline handles freezing, releasing and self-destruction.
 */
using UnityEngine;



public class ChefHatDropPop : DropConsumeEffect
{
    [SerializeField]
    private ParticleSystem[] popParticles;
    [SerializeField]
    private AnimationCurve hatScaleCurve;
    [SerializeField]
    float hatSuckDuration = 0.3f;
    [SerializeField]
    private AudioClip hatPopSound;
    [SerializeField]
    private AudioClip popSound;
    [SerializeField]
    private AudioClip[] celebrateSounds;

    int animatedDrops;
    Vector3 initialHatScale;

    public void Initialise(Drop[] drops)
    {
        // The hat is read from the array as passed, before the base can reverse its order.
        ChefHatDrop chefHatDrop = drops[drops.Length - 1] as ChefHatDrop;

        base.Initialise(drops);

        animatedDrops = 0;
        // Stored so the scale curve multiplies the hat's starting size rather than an
        // already-animated one.
        initialHatScale = chefHatDrop.GetVisualsTransform().localScale;

        SoundPlayer.Play(hatPopSound);
    }

    public void LateUpdate()
    {
        float elapsed0 = TimeSinceInitialise - Time.deltaTime;
        float elapsed1 = TimeSinceInitialise;

        ChefHatDrop chefHatDrop = drops[drops.Length - 1] as ChefHatDrop;

        for (int i = 0; i < drops.Length; i++)
        {
            Drop drop = drops[i];
            Transform transform = drop.GetVisualsTransform();

            if (i < drops.Length - 1)
            {
                // Fly to top
                {
                    // Each drop travels to the hat over half of hatSuckDuration, starting at its
                    // pop delay; the per-frame share from GetLerp_PowerIn reproduces a squared
                    // ease-in.
                    var lerp = GetLerp_PowerIn(elapsed0, elapsed1, GetPopDelay(i), hatSuckDuration * 0.5f, 2.0f);
                    transform.position = Vector3.Lerp(transform.position, chefHatDrop.transform.position, lerp);
                }

                // Shrink
                {
                    // Shrinking uses power 4 over the same window, so size falls later than
                    // position but still reaches zero at the same moment.
                    var lerp = GetLerp_PowerIn(elapsed0, elapsed1, GetPopDelay(i), hatSuckDuration * 0.5f, 4.0f);
                    transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, lerp);
                }
            }
            else
            {
                // Grow then collapses
                {
                    var propTime = GetPopDelay(i) + duration;
                    // The curve input runs from 0 to 1 between initialisation and the hat's pop
                    // delay plus duration. For example, a delay of 0.6 and a duration of 0.5 give
                    // 0.5 at 0.55 seconds; after that the input is clamped at 1.
                    transform.localScale = initialHatScale * hatScaleCurve.Evaluate(Mathf.Clamp01(TimeSinceInitialise / propTime));
                }
            }
        }

        int triggeredDrops = GetTriggeredCount(PopEvents.PopDuring);
        // animatedDrops tracks pops already triggered, so each drop pops once even if several come
        // due in one frame.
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

            if (animatedDrops == drops.Length - 1)
            {
                SoundPlayer.Play(celebrateSounds[Random.Range(0, celebrateSounds.Length)]);
            }

            for (int pid = 0; pid < popParticles.Length; pid++)
            {
                popParticles[pid].transform.position = drop.transform.position;
                popParticles[pid].Play();
            }

            animatedDrops++;
        }

        base.LateUpdate();
    }
}
