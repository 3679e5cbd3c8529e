/*
 * Runs the reveal of a character bought in a jar. Begin resets the jar: idle animation, textures,
 * renderers, particles and a looping rattle. A tap while Idle advances the tutorial, sets the
 * animator's IsOpening flag and plays the opening sound, and OnLidRemoved starts the celebration
 * particles and sound. Update then watches the Opening state, showing the character once it is
 * current and, when it finishes, hiding the jar, stopping the particles and calling
 * UnjarDialog.NotifyPopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class Jar : MonoBehaviour, IPointerClickHandler {
    private Animator animator;

    [SerializeField] private GameObject tapParticles;
    [SerializeField] private ParticleSystem lidRemovedParticles;
    private Material baseLidRemovedParticleMaterial;
    [SerializeField] private Collider lidCollider;
    [SerializeField] private Transform lidTransform;
    [SerializeField] private TeamMemberView characterView;
    [SerializeField] private Camera jarCamera;
    [SerializeField] private Renderer[] renderers;

    [SerializeField] private AudioClip jarRattleClip;
    [SerializeField] private AudioClip jarOpeningClip;
    [SerializeField] private AudioClip jarCelebrateClip;
    private AudioSource jarAudioSource;

    [SerializeField] private Renderer jarLidRenderer;
    [SerializeField] private Renderer jarBodyRenderer;

    private Character character;
    /// <summary>
    /// Only Idle accepts taps; Begin sets Idle and a tap sets Opening, so further taps during the
    /// animation are ignored.
    /// </summary>
    private States state;
    private bool isRevealed;
    /// <summary>
    /// These flags make Update's reveal and notify steps run once per Begin; once both are set
    /// Update returns at once.
    /// </summary>
    private bool isNotified;

    private static readonly int IdleId = Animator.StringToHash("Idle");
    private static readonly int IsOpeningId = Animator.StringToHash("IsOpening");
    private static readonly int OpeningId = Animator.StringToHash("Opening");

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        if (state == States.Idle) {
            Singleton<Tutorial>.Shared.IncrementFTUProgress();
            Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);

            // Tap particles go half a unit from the hit point back toward the pressing camera, in
            // front of the surface that was hit.
            tapParticles.transform.position = eventData.pointerPressRaycast.worldPosition
                                              + eventData.pressEventCamera.transform.forward * -0.5f;
            tapParticles.gameObject.SetActive(true);
            animator.SetBool(IsOpeningId, true);
            state = States.Opening;
            PlayJarAudioClip(jarOpeningClip, false, 0.3f);
        }
    }

    protected void Awake() {
        animator = GetComponent<Animator>();
        // Kept so Begin can restore it for characters without a feature particle material.
        baseLidRemovedParticleMaterial =
                lidRemovedParticles.GetComponent<ParticleSystemRenderer>().sharedMaterial;
    }

    public void Begin(Character character, Market.JarBuyOption option) {
        PlayJarAudioClip(jarRattleClip, true);
        this.character = character;
        state = States.Idle;

        // Clearing the flag before forcing Idle keeps a reused jar from heading straight back into
        // Opening.
        animator.SetBool(IsOpeningId, false);

        AnimatorUtils.PlayAnimation(animator, Menu.BaseLayerIndex, IdleId);

        characterView.ChangeCharacter(null);
        isRevealed = false;
        isNotified = false;

        jarCamera.enabled = true;

        jarLidRenderer.material.mainTexture = option.JarLidTexture;
        jarBodyRenderer.material.mainTexture = option.JarLidTexture;
        // Update hides these when an opening ends, so each Begin turns them back on.
        for (var i = 0; i < renderers.Length; ++i) {
            renderers[i].enabled = true;
        }

        tapParticles.gameObject.SetActive(false);
        lidRemovedParticles.Stop();
        var particleMaterial = baseLidRemovedParticleMaterial;
        if (character.FeatureParticleMaterial != null) {
            particleMaterial = character.FeatureParticleMaterial;
        }

        lidRemovedParticles.GetComponent<ParticleSystemRenderer>().sharedMaterial = particleMaterial;
    }

    protected void OnLidRemoved() {
        // Trigger an unending burst of particles, which will be halted when the celebration is done.
        var emission = lidRemovedParticles.emission;
        emission.enabled = true;
        lidRemovedParticles.Play();

        PlayJarAudioClip(jarCelebrateClip, false);
    }

    protected void Update() {
        if (isRevealed && isNotified) {
            return;
        }

        var stateInfo = animator.GetCurrentAnimatorStateInfo(Menu.BaseLayerIndex);

        // During the transition into Opening the current state is still the previous one, so
        // nothing happens until Opening itself is current.
        if (stateInfo.shortNameHash != OpeningId) {
            return;
        }

        if (!isRevealed) {
            isRevealed = true;
            characterView.ChangeCharacter(character);
            characterView.Doll.ChangeIsReadyToAssist(true, true);
        }

        // A normalized time near 1 means Opening has played through once.
        if (!isNotified && stateInfo.normalizedTime > (1f - Mathf.Epsilon)) {
            isNotified = true;
            Singleton<UnjarDialog>.Shared.NotifyPopped();
            for (var i = 0; i < renderers.Length; ++i) {
                renderers[i].enabled = false;
            }

            // Stop the burst of particles created in OnLidRemoved
            var emission = lidRemovedParticles.emission;
            emission.enabled = false;
        }
    }

    private void PlayJarAudioClip(AudioClip clip, bool loop, float delay = 0) {
        StartCoroutine(PlayJarAudioIE(clip, loop, delay));
    }

    private IEnumerator PlayJarAudioIE(AudioClip clip, bool loop, float delay = 0) {
        // One source is made on first use and reused, so each clip replaces whatever is playing,
        // the looping rattle included, once its delay has passed.
        if (jarAudioSource == null) {
            jarAudioSource = SoundPlayer.CreateCustomAudioSource(clip);
        }
        yield return new WaitForSeconds(delay);
        jarAudioSource.loop = loop;
        jarAudioSource.clip = clip;
        jarAudioSource.Play();
    }

    private enum States {
        Idle,
        Opening,
        Popped,
    }
}
