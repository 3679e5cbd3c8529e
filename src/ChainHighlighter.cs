/*
 * Periodically picks a chain of same-character drops that can bridge to one another and highlights
 * it: the drops glow, and particle bursts travel along them one drop at a time. BeginSearching
 * arms the component for a time limit and enables it. Update then alternates between searching,
 * once the cooldown has run out, and playing a found highlight; when a highlight finishes, the
 * glow ends and a new cooldown starts. The nested ChainFinder grows a chain greedily from a random
 * seed drop using Play.Shared's bridging test. When the search time runs out, Update disables the
 * component, and OnDisable clears any glow still showing.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;



public class ChainHighlighter : MonoBehaviour
{
    [SerializeField]
    private float searchDuration = 10.0f;
    [SerializeField]
    private ParticleSystem[] highlightParticles;
    [SerializeField]
    private float searchCooldown = 1.0f;
    Character character;
    [SerializeField]
    private float highlightDuration = 2.0f;
    [SerializeField]
    private float highlightDropInterval = 0.1f;
    [SerializeField]
    private float goodChainLength = 5.0f;

    ChainFinder finder = new ChainFinder();
    /// <summary>
    /// Reads the remaining search time, which Update counts down every frame and BeginSearching
    /// refills.
    /// </summary>
    public bool IsActive => duration > 0;

    float cooldown;
    float duration;

    /// <summary>
    /// Chain currently glowing, or null when no highlight is playing; whether it is null decides
    /// which branch Update takes.
    /// </summary>
    Drop[] highlightChain;
    /// <summary>
    /// Time.time at which the current highlight began; Update measures both the particle sweep and
    /// the highlight's length from it.
    /// </summary>
    float highlightChainTime;

    /// <summary>
    /// characterOverride fixes the character searched for; null picks a random drop's on each try. A
    /// durationOverride of exactly -1 means the serialized searchDuration is used.
    /// </summary>
    public void BeginSearching(Character characterOverride = null, float durationOverride = -1)
    {
        character = characterOverride;
        duration = (durationOverride != -1) ? durationOverride : searchDuration;
        // Re-enabling is needed because Update disables the component once the previous search
        // time has run out.
        this.enabled = true;
    }

    public void BeginCooldown(float cooldownOverride = -1)
    {
        // The cooldown keeps counting down in Update while a highlight plays, but a new search
        // only starts once the highlight is gone and this value has reached zero.
        cooldown = (cooldownOverride != -1) ? cooldownOverride : searchCooldown;

        if (highlightChain != null)
        {
            EndHighlighting();
        }
    }

    public void Update()
    {
        // Both timers drop every frame regardless of state, so a cooldown started earlier may
        // already be spent when a highlight ends.
        duration -= Time.deltaTime;
        cooldown -= Time.deltaTime;

        if (duration <= 0.0f)
        {
            // Disabling triggers OnDisable, which removes any glow left on the drops.
            this.enabled = false;
            return;
        }

        if (highlightChain != null)
        {
            var highlightElapsed = Time.time - highlightChainTime;
            // The frame's start and end times map to drop slots of highlightDropInterval each, and
            // each slot crossed this frame emits once. Example: with interval 0.1 and elapsed
            // moving from 0.18 to 0.23, prevIndex is 1 and nextIndex is 2, so only drop 1 emits.
            // The clamp to the chain length stops emission once the sweep passes the last drop.
            float prevElapsed = highlightElapsed - Time.deltaTime; 
            int prevIndex = Mathf.Clamp(Mathf.FloorToInt(prevElapsed / highlightDropInterval), 0, highlightChain.Length);
            int nextIndex = Mathf.Clamp(Mathf.FloorToInt(highlightElapsed / highlightDropInterval), 0, highlightChain.Length);

            for (int index = prevIndex; index < nextIndex; index++)
            {
                var highlightDrop = highlightChain[index];
                // Every configured particle system is moved onto the drop before emitting, so all
                // of them burst at the same spot.
                for (int pid = 0; pid < highlightParticles.Length; pid++)
                {
                    ParticleSystem ps = highlightParticles[pid];
                    ps.transform.position = highlightDrop.transform.position;
                    ParticleSystemUtils.Emit(ps);
                }
            }

            if (highlightElapsed > highlightDuration)
            {
                // Ending first leaves the chain null, so BeginCooldown does not try to end it a
                // second time.
                EndHighlighting();
                BeginCooldown();
            }
        }
        else if (cooldown <= 0.0f)
        {
            Drop[] bestChain = null;

            // Up to three attempts. Each later attempt asks for a chain at least one longer than
            // the best so far, starting from a minimum of 3, so a new result only ever replaces
            // the best with a longer one. Searching stops early once a chain reaches
            // goodChainLength.
            const int NumTries = 3;
            for (int tryIndex = 0; tryIndex < NumTries; tryIndex++)
            {
                var chainCharacter = character;
                // Without a fixed character, each attempt samples the character of a random drop,
                // so different attempts may look for different characters.
                if (chainCharacter == null && Play.Shared.DropCount > 0)
                {
                    Drop drop = Play.Shared.GetDrop(Random.Range(0, Play.Shared.DropCount));
                    if (drop != null)
                        chainCharacter = drop.Character;
                }

                // No character could be chosen, for example when no drops are in play, so further
                // attempts would fail the same way.
                if (chainCharacter == null)
                {
                    break;
                }

                var newChain = finder.SelectRandomChain(chainCharacter, (bestChain != null) ? (bestChain.Length + 1) : 3);

                if (newChain != null)
                {
                    bestChain = newChain;

                    if (bestChain.Length >= goodChainLength)
                    {
                        break;
                    }
                }
            }

            if (bestChain != null)
            {
                BeginHighlighting(bestChain);
            }
        }
    }

    public void OnDisable()
    {
        if (highlightChain != null)
        {
            EndHighlighting();
        }
    }

    private void BeginHighlighting(Drop[] chain)
    {
        highlightChain = chain;
        highlightChainTime = Time.time;

        foreach (Drop drop in highlightChain)
        {
            drop.SetOutlineMode(Drop.OutlineModes.Glow);
        }
    }

    private void EndHighlighting()
    {
        foreach (Drop drop in highlightChain)
        {
            drop.SetOutlineMode(Drop.OutlineModes.None);
        }
        highlightChain = null;
    }

    /// <summary>
    /// Builds a chain by collecting every drop of one character, seeding with a random one and then
    /// extending both ends greedily. The two lists are reused between calls; only their ToArray
    /// copy leaves the class.
    /// </summary>
    private class ChainFinder
    {
        private List<Drop> drops = new List<Drop>();
        private List<Drop> chain = new List<Drop>();

        public Drop[] SelectRandomChain(Character character, int minCount = 3)
        {
            drops.Clear();
            chain.Clear();

            for (int dropIndex = 0; dropIndex < Play.Shared.DropCount; dropIndex++)
            {
                var drop = Play.Shared.GetDrop(dropIndex);
                if (drop.Character == character)
                {
                    drops.Add(drop);
                }
            }

            if (drops.Count == 0)
            {
                return null;
            }

            // The seed is the only random choice; the extension that follows always takes the
            // first qualifying drop in collection order.
            chain.Add(drops[Random.Range(0, drops.Count)]);

            while (true)
            {
                // Grows the front: keeps prepending a drop that bridges to the current first
                // element until none is left.
                Drop selectedDrop = SelectNext(chain[0], drops, chain);
                if (selectedDrop == null)
                {
                    break;
                }
                else
                {
                    chain.Insert(0, selectedDrop);
                }
            }

            while (true)
            {
                // Then grows the back from the last element the same way; drops already in the
                // chain are excluded in both passes, so no drop appears twice.
                Drop selectedDrop = SelectNext(chain[chain.Count - 1], drops, chain);
                if (selectedDrop == null)
                {
                    break;
                }
                else
                {
                    chain.Add(selectedDrop);
                }
            }

            // A chain shorter than minCount counts as not found; ChainHighlighter raises minCount
            // on later tries.
            if (chain.Count >= minCount)
            {
                return chain.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns the first drop in list order that is not in exclude and that
        /// Play.Shared.CanDropsBridge accepts from drop, or null when none qualifies.
        /// </summary>
        private Drop SelectNext(Drop drop, List<Drop> drops, List<Drop> exclude)
        {
            for (int dropIndex = 0; dropIndex < drops.Count; dropIndex++)
            {
                Drop neighbourDrop = drops[dropIndex];

                if (exclude.Contains(neighbourDrop))
                {
                    continue;
                }

                if (!Play.Shared.CanDropsBridge(drop, neighbourDrop))
                {
                    continue;
                }

                return neighbourDrop;
            }

            return null;
        }
    }
}
