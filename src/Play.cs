/*
 * Runs one timed round of a drop-chaining game in Unity. BeginRun builds per-character drop pools,
 * team assists, timers and the play record, after which Update spawns drops on a timer and
 * advances the countdown while pointer handlers turn touches into a chain of same-character drops.
 * Drops move between the active drops list and per-source pools through ObtainDrop and
 * ReleaseDrop; the source index equal to the character count is reserved for the chef hat.
 * ConsumeDrops turns consumed drops into score and assist charge, and ActivateAssist spends that
 * stock. When time runs out the finish sequence waits for held chains and blocking assists, may
 * offer a continue and then calls Finish; CleanRun tears the round down before the next BeginRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Play : Singleton<Play>, IPointerDownHandler, IPointerUpHandler, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler {
	/// <summary>
	/// Tint for drops whose character differs from the chain head while a chain is held; matching
	/// drops get DollHighlight_Color.
	/// </summary>
	public static readonly Color DollDim_Color = new Color(0.6f, 0.6f, 0.6f, 1f);
	public static readonly Color DollHighlight_Color = new Color(1f, 1f, 1f, 1f);
	
	public const float DollDim_InDuration = 0.3f;
	public const float DollDim_OutDuration = 0.3f;

	[RuntimeInitializeOnLoadMethod]
	private static void Init() {
		// Hashes the animator parameter name once at load so Chain_OnChanged can set it by id
		// every time the chain changes.
		Play.ChainSubstantialId = Animator.StringToHash("ChainSubstantial");
	}

	public static int ChainSubstantialId { get; private set; }

	
	/// <summary>
	/// Marks that no pointer owns a chain; pointer handlers compare incoming pointer ids against
	/// chainPointerId, so this value must never match a real pointer.
	/// </summary>
	private const int InvalidPointerId = int.MinValue;
	
	private States state;
	public States State {
		get {
			return this.state;
		}
	}
	
	[Header("Components")]
	[SerializeField]
	private PlayEnvironment environment;
	public PlayEnvironment Environment {
		get {
			return environment;
		}
	}

	[SerializeField]
	private Animator animator;


	[Header("Team Members")]
	[SerializeField]
	private int teamMemberCount;
	public int TeamMemberCount {
		get {
			return this.teamMemberCount;
		}
	}

	[Serializable]
	private class TeamMember {
		public Character Character;
		public Assist Assist;
		public int LevelIndex;
		public AssistTeamMemberView View;
	}
	private TeamMember[] teamMembers;
	/// <summary>
	/// Returns null when index is at or past the number of team members built by BeginRun, which is
	/// zero before any run.
	/// </summary>
	public Assist GetAssist(int index) {
		if (this.teamMembers.Length > index)
			return this.teamMembers[index].Assist;
		else
			return null;
	}

	[Header("Drops")]
	[SerializeField]
	private int dropTypeCount;
	public int DropTypeCount {
		get {
			return this.dropTypeCount;
		}
	}
	
	[Serializable]
	public class DropSource {
		public Drop Prefab;
		public List<Drop> Pool;
	}

	[SerializeField]	
	private DropSpawn dropSpawn;
	[SerializeField]
	private Drop baseDropPrefab;
	/// <summary>
	/// Character sources indexed 0..n-1 by the drop's SourceIndex; GetDropSource maps index n to
	/// chefHatSource.
	/// </summary>
	private DropSource[] dropSources;


	[SerializeField]
	private float dropPeriod;
	[SerializeField]
	private int dropDesiredCount;
	[SerializeField]
	private float dropPoolWarmingFactor;
	[SerializeField]
	private float initialDropDelay;

	/// <summary>
	/// Drops currently in play; ObtainDrop and RegisterDrop add to it, ReleaseDrop removes, and
	/// CleanRun destroys all of them.
	/// </summary>
	private List<Drop> drops;
	private List<Drop> dropsTransitioning;

	[SerializeField]
	private DollSimpleAnimator dollSimpleAnimator;
	
	public int DropCount {
		get {
			return this.drops.Count;
		}
	}
	public Drop GetDrop(int index) {
		return this.drops[index];
	}
	
	/// <summary>
	/// Starts at minus initialDropDelay in BeginRun, so the first spawn waits that delay plus one
	/// dropPeriod.
	/// </summary>
	private float dropTimer;
	
	// Temporary settings that applies to all character pools
	private List<int> dropTypeOverrides = new List<int>();


	[Header("Chef Hat")]
	[SerializeField]
	private Drop chefHatDropPrefab;
	private DropSource chefHatSource;


	[SerializeField]
	[Header("Touching")]
	private float touchRadius;
	[SerializeField]
	private float dragBridgeDistance;
	

	/// <summary>
	/// Fixed buffers for the non-allocating physics queries, sized in Awake to 16, so at most 16
	/// colliders or ray hits are seen per query.
	/// </summary>
	private Collider2D[] touchHits;
	private RaycastHit2D[] dragHits;


	/// <summary>
	/// Pointer id that started the current chain; drag and release events from any other pointer
	/// are ignored.
	/// </summary>
	private int chainPointerId;

	[SerializeField]
	private Chain chain;
	
	[SerializeField]
	private int minimumChainLength;

	
	[SerializeField]
	[Header("Scoring")]
	private int[] chainScoresPer100;
	/// <summary>
	/// Sum of every team member's GetScorePer100, rebuilt in BeginRun.
	/// </summary>
	private int teamScorePer100;
	
	public bool IsInteractable {
		get {
			return !this.IsPlayTimeOver;
		}
	}

	private int score;

	[SerializeField]
	private ScoreCounter scoreCounter;


	[Header("Timing")]
	[SerializeField]
	private float initialPlayEntryTime;
	[SerializeField]
	private int countdownDelay;
	[SerializeField]
	private float playTimeDuration;
	/// <summary>
	/// Countdown before play time starts to drain; while positive, chains and tap actions are
	/// blocked in OnPointerDown.
	/// </summary>
	private float playEntryTime;
	private bool hasPlayedCountdown;

	public bool IsPlayTimeOver {
		get {
			return this.playTimeRemaining <= 0f;
		}
	}
	/// <summary>
	/// Total that timerView measures remaining time against; BeginRun and OnExtendedPlaySession
	/// reset it.
	/// </summary>
	private float currentSessionDuration;
	private float playTimeRemaining;
	public float PlayTimeRemaining {
		get {
			return this.playTimeRemaining;
		}
	}


	[SerializeField]
	private TimerViewCountdown timerView;


	[SerializeField]
	private AudioClip timeEndingAudio;
	[SerializeField]
	private float timeEndingTime;

	/// <summary>
	/// Saved position of the time-ending track when the game is paused, so PlayTimeEndingMusic can
	/// resume it there.
	/// </summary>
	private float timeEndingMusicPlaybackPosition;


	[SerializeField]
	[Header("Assist")]
	private int assistCapacity;
	[SerializeField]
	private float assistChargePerDrop;
	
	private int assistStock;
	public int AssistStock {
		get {
			return this.assistStock;
		}
	}

	/// <summary>
	/// Fraction toward the next assist stock, kept in 0..1 by GainAssistCharge.
	/// </summary>
	private float assistCharge;
	public float AssistCharge {
		get {
			return this.assistCharge;
		}
	}


	[SerializeField]
	private AssistMeter assistMeter;

	[SerializeField]
	private AudioClip assistSound;


	public bool IsAssistActive {
		get {
			for (int i = 0; i < this.teamMembers.Length; i++) {
				TeamMember teamMember = this.teamMembers[i];

				if (teamMember.Assist && teamMember.Assist.IsRunning) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// True only if some running assist also pauses time; UpdatePlaySequence then freezes the timer
	/// and runs the finish branch.
	/// </summary>
	public bool IsActiveAssistPausingTime {
		get {
			for (int i = 0; i < this.teamMembers.Length; i++) {
				TeamMember teamMember = this.teamMembers[i];

				if (teamMember.Assist && teamMember.Assist.PausesTime && teamMember.Assist.IsRunning) {
					return true;
				}
			}

			return false;
		}
	}

	[Header("Finish")]
	[SerializeField]
	private float finishEventPeriod;
	[SerializeField]
	private float finishFinalDuration;

	/// <summary>
	/// Finish countdown: positive values are the grace period, then it runs down to minus
	/// finishFinalDuration before a continue offer or Finish.
	/// </summary>
	private float finishExtraTime;
	private bool presentedContinue;

	[Header("Substantial Chain")]
	[SerializeField]
	private ParticleSystem[] substantialChainParticles;
	[SerializeField]
	private AnimationCurve substantialChainParticlesRatePerLink;


	[Header("Recording")]
	private PlayRecord playRecord;
	public PlayRecord PlayRecord {
		get {
			return this.playRecord;
		}
	}


	[Header("Other")]
	[SerializeField]
	private AudioClip stirSound;


	public struct ConsumeDropsInfo {
		public bool IsAssisted;
		public bool DontReleaseDrops;
		public float Delay;
	}

	public enum States {
		NotReady = 0,
		Running = 1,
		Finished = 2,
	}


	/// <summary>
	/// Register presumably makes this the shared Singleton instance; the empty arrays and lists let
	/// properties and handlers run before BeginRun.
	/// </summary>
	protected void Awake() {
		this.Register();

		this.state = States.NotReady;
		this.teamMembers = new TeamMember[0];
		this.drops = new List<Drop>();
		this.touchHits = new Collider2D[16];
		this.dragHits = new RaycastHit2D[16];
		this.chainPointerId = InvalidPointerId;
	}

	public void OnEnable() {
		// Subscription is paired with OnDisable so a disabled Play stops reacting to chain
		// changes.
		this.chain.OnChainChanged += this.Chain_OnChanged;
	}

	public void OnDisable() {
		this.chain.OnChainChanged -= this.Chain_OnChanged;
	}


	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		if (this.state != States.Running)
			return;
		if (!this.IsInteractable)
			return;

		// Only one chain exists at a time: a second finger is ignored, while a new press by the
		// owning pointer discards its old chain first.
		if (this.chain.Count > 0) {
			if (this.chainPointerId == eventData.pointerId)
				this.DiscardChain();
			else
				return;
		}

		// Same test as IsAssistPressAllowed: the entry countdown is still running and no tutorial
		// has paused the timer.
		bool isInEntry = this.playEntryTime > Mathf.Epsilon && !Tutorial.State.Play.IsTimerPaused;
		bool isDialogBlocking = Tutorial.State.Play.PreventChainStartingDuringDialog && Singleton<TutorialOverlay>.Shared.IsDialogOpen;

		Vector2 worldPosition = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
		Drop drop = this.GetDropAt(worldPosition);

		IDropTapAction tapAction = drop as IDropTapAction;
		// A tap action that succeeds consumes the touch, so the tapped drop cannot also start a
		// chain.
		if (tapAction != null && !isInEntry) {
			if (tapAction.AttemptInvoke())
				drop = null;
		}

		if (drop && drop.IsEligibleForMatching) {
			if (!Tutorial.State.Play.PreventChainStarting && !isDialogBlocking && !isInEntry) {
				this.BeginChain(drop, eventData.pointerId);
				this.chain.MovePointerPosition(worldPosition);
			}
		}
	}

	void IInitializePotentialDragHandler.OnInitializePotentialDrag(PointerEventData eventData) {
		// Turning off the drag threshold makes OnDrag fire on the first movement, so a chain
		// follows the finger without a dead zone.
		eventData.useDragThreshold = false;
		eventData.eligibleForClick = false;
	}

	void IDragHandler.OnDrag(PointerEventData eventData) {
		if (this.state != States.Running)
			return;
		if (eventData.pointerId != this.chainPointerId)
			return;

		Vector2 worldPosition = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
		this.chain.MovePointerPosition(worldPosition);

		Drop drop = this.GetDropAt(worldPosition);
		if (drop) {
			// Touching the head or the link before it pops links until that drop is the head,
			// which undoes the last link when the finger moves back. Otherwise an eligible drop
			// with the head's character that CanDropsBridge reaches from the head is appended.
			if (this.chain.IndexOf(drop) >= Mathf.Max(this.chain.Count - 2, 0)) {
				while (this.chain.Head != drop)
					this.chain.Pop();
			} else if (drop.IsEligibleForMatching && this.CanDropsBridge(this.chain.Head, drop) && this.chain.Head.Character == drop.Character) {
				this.AppendChain(drop);
			}
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
		if (this.state != States.Running)
			return;
		if (eventData.pointerId != this.chainPointerId)
			return;

		Vector2 worldPosition = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
		this.chain.MovePointerPosition(worldPosition);
		// OnEndDrag and OnPointerUp can both fire for one release; ReleaseChain resets
		// chainPointerId, so the second call returns at the pointer check.
		this.EndOrDiscardChain();
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
		if (this.state != States.Running)
			return;
		if (eventData.pointerId != this.chainPointerId)
			return;

		Vector2 worldPosition = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
		this.chain.MovePointerPosition(worldPosition);
		this.EndOrDiscardChain();
	}


	public Drop CreateChefHat() {
		return this.ObtainDrop(this.chefHatSource);
	}

	private DropSource GetDropSource(int sourceIndex) {
		// Resolves source indices: negatives give null (ReleaseDrop then destroys the drop),
		// 0..n-1 give character sources, n gives the chef hat, and anything higher throws. With
		// three characters, 3 is the chef hat and 4 throws.
		int index = sourceIndex;
		if (index < 0)
			return null;
		if (index < this.dropSources.Length)
			return this.dropSources[index];

		index -= this.dropSources.Length;
		if (index == 0)
			return this.chefHatSource;

		throw new KeyNotFoundException("Unable to resolve source index: " + sourceIndex);
	}

	public Character GetDropCharacter(int sourceIndex) {
		DropSource source = this.GetDropSource(sourceIndex);
		return source.Prefab.Character;
	}

	public Drop ObtainDrop(int sourceIndex) {
		DropSource source = this.GetDropSource(sourceIndex);
		return this.ObtainDrop(source);
	}

	/// <summary>
	/// Reuses the oldest pooled drop when one exists, reactivating it and restoring its doll's
	/// animator defaults; otherwise it creates a new drop and parents it under Play. In both cases
	/// the drop is registered and tinted without animation.
	/// </summary>
	public Drop ObtainDrop(DropSource source) {
		Drop drop;
		if (source.Pool.Count == 0) {
			drop = source.Prefab.Create();
			Hierarchy.ChangeParent(drop, this, false);
		} else {
			drop = source.Pool[0];
			source.Pool.RemoveAt(0);
			drop.gameObject.SetActive(true);
			drop.WillRecycle();
			this.dollSimpleAnimator.RestoreDefaults(drop.Doll);
		}

		this.RegisterDrop(drop);
		return drop;
	}

	public void RegisterDrop(Drop drop) {
		this.UpdateDropDim(drop, false);
		this.drops.Add(drop);
	}

	public void ReleaseDrop(Drop drop) {
		this.drops.Remove(drop);

		// Deactivated drops stay in their pool until ObtainDrop reuses them or CleanRun destroys
		// the pool.
		DropSource source = this.GetDropSource(drop.SourceIndex);
		if (source != null) {
			source.Pool.Add(drop);
			drop.gameObject.SetActive(false);
		} else {
			Debug.Log(drop.name + " is not pooled");
			Destroy(drop.gameObject);
		}
	}


	/// <summary>
	/// Consumes the drop info.
	/// </summary>
	public void ConsumeDrops(Drop[] chain, ConsumeDropsInfo info) {
		// Drops are released even outside Running, but score, records and assist charge below are
		// only updated while running.
		if (!info.DontReleaseDrops)
			foreach (Drop drop in chain)
				this.ReleaseDrop(drop);

		if (this.state != States.Running)
			return;


		// Assisted matches score at 100 per 100, which is neutral. Example: five drops,
		// chainScoresPer100[4] = 150 and team 300 give 5*150*300/100/100 = 22, truncated from
		// 22.5; the long cast keeps the product from overflowing int.
		int chainScorePer100 = info.IsAssisted ? 100 : this.chainScoresPer100[Mathf.Min(chain.Length - 1, this.chainScoresPer100.Length - 1)];
		int teamScorePer100 = Tutorial.State.Play.TeamScoreOverridePer100 ?? this.teamScorePer100;
		int scoreDelta = (int)((long)chain.Length * chainScorePer100 * teamScorePer100 / 100L / 100L);
		this.AddScore(scoreDelta);

        // Player chains are recorded as chains and trigger the tutorial funnel report; assisted
        // matches count as unchained matches.
        if (!info.IsAssisted)
        {
            Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);
            this.playRecord.Chains.RecordChain(chain.Length);
        }
        else
        {
            this.playRecord.Chains.NotifyUnchainedMatches(chain.Length);
        }


		// Only player chains charge assists, scaled by the MoreAssists boost percentage when that
		// boost is on.
		if (!info.IsAssisted) {
			float chargeAmount = chain.Length * this.assistChargePerDrop;
			if (Singleton<Boosts>.Shared.GetState(BoostNames.MoreAssists))
				chargeAmount *= Singleton<Boosts>.Shared.MoreAssistsPer100 / 100f;
			this.GainAssistCharge(chargeAmount, info.Delay);
		}
	}

	public void AddScore(int scoreDelta) {
		this.score += scoreDelta;
		this.scoreCounter.ShowAddition(scoreDelta, this.score);
	}

	/// <summary>
	/// Whole units of charge become stock, capped at assistCapacity. Example: charge 0.7 plus 0.6
	/// gives 1.3, so stock rises by one and charge keeps 0.3; once stock is full, charge is zeroed
	/// so the meter does not show progress it cannot use.
	/// </summary>
	public void GainAssistCharge(float amount, float delay = 0) {
		if (Tutorial.State.Play.PreventAssistChargeGain)
			return;
		assistCharge += amount;
		int wholeCharge = (int)assistCharge;
		if (wholeCharge > 0) {
			assistCharge = Mathf.Clamp(assistCharge - wholeCharge, 0f, 1f);
			assistStock = Mathf.Clamp(assistStock + wholeCharge, 0, assistCapacity);
		}

		if (assistStock >= assistCapacity)
			assistCharge = 0;

		UpdateAssistChargeViews(delay);
	}

	private void UpdateAssistChargeViews(float delay = 0) {
		assistMeter.Change(assistStock, assistCharge, assistCapacity, delay);

		for (int i = 0; i < this.teamMembers.Length; i++) {
			TeamMember teamMember = this.teamMembers[i];
			if (teamMember.View) {
				// Team member dolls show as ready whenever any stock exists, because stock is
				// shared by the whole team.
				teamMember.View.Doll.ChangeIsReadyToAssist(this.assistStock > 0, false);
			}
		}
	}

	public void OnAssistButtonPressed(int teamMemberIndex) {
		if (this.state != States.Running)
			return;
		this.ActivateAssist(teamMemberIndex);
	}


	private void ActivateAssist(int teamMemberIndex) {
		if (this.state != States.Running)
			return;
		// The bound comes from Team.MemberCount, which BeginRun also used to size teamMembers.
		if (teamMemberIndex < 0 || teamMemberIndex >= Singleton<Team>.Shared.MemberCount) {
			return;
		}
		if (this.IsPlayTimeOver)
			return;

		TeamMember teamMember = this.teamMembers[teamMemberIndex];
		if (!teamMember.Assist)
			return;
		if (!teamMember.Assist.IsReady)
			return;
		if (assistStock < 1)
			return;
		// Stock is spent before Activate runs, and the meter is refreshed at once with no delay.
		--assistStock;

		assistMeter.Change(assistStock, assistCharge, assistCapacity, 0);

		SoundPlayer.Play(assistSound);
		teamMember.Assist.Activate(teamMemberIndex);
		this.playRecord.NotifyAssistUsed(teamMemberIndex);
		Analytics.ReportAssistUsed(teamMember.Character);
		
		UpdateAssistChargeViews();
	}


	public void OnShakePressed() {
		SoundPlayer.Play(this.stirSound);

		for (int i = 0; i < this.drops.Count; i++) {
			Drop drop = this.drops[i];
			drop.Shake();
		}
	}

	/// <summary>
	/// Resumes play after a continue: remaining time is raised to at least the given amount, which
	/// also becomes the session length for the timer view. Entry time is reset, so chains are
	/// blocked again until it drains.
	/// </summary>
	public void OnExtendedPlaySession(float time) {
		SoundPlayer.PlayGameMusic();


		this.timeEndingMusicPlaybackPosition = 0f;

		this.playEntryTime = this.initialPlayEntryTime;
		this.playTimeRemaining = Mathf.Max(this.playTimeRemaining, time);
		this.currentSessionDuration = this.playTimeRemaining;
		this.timerView.ShowTime(this.playTimeRemaining, this.currentSessionDuration);
		this.playRecord.NotifyTimeExtended();

		// Zero asks Update to refresh the assist views on the next frame.
		this.framesSinceExtendedPlaySession = 0;
	}

	public void IncreaseTimer(float amount) {
		// Added time is capped at the base playTimeDuration.
		playTimeRemaining = Mathf.Min(playTimeRemaining + amount, playTimeDuration);

		this.timerView.ShowTime(this.playTimeRemaining, this.currentSessionDuration);
	}


	private int framesSinceExtendedPlaySession;


	protected void Update() {
		// Runs only when the counter is 0, which OnExtendedPlaySession sets: it refreshes the
		// assist views once and moves to 1. BeginRun's value of -1 skips it.
		if (this.framesSinceExtendedPlaySession >= 0 && this.framesSinceExtendedPlaySession < 1) {
			this.framesSinceExtendedPlaySession++;
			this.UpdateAssistChargeViews(0f);
		}

		if (this.state == States.Running) {
			this.UpdateDropLaunching();
		
			this.UpdatePlaySequence();
		}
	}
	
	public void LaunchDrop(Drop drop) {
		Vector3 spawnPosition;

		// Consistent spawning splits the spawn area into DropLimit partitions and picks one by
		// drop count; the new drop is already registered, so the first one gets partition 0.
		if (Tutorial.State.Play.ForceConsistentSpawning) {
			int partitionCount = Mathf.Max(Tutorial.State.Play.DropLimit ?? 1, 1);
			spawnPosition = this.dropSpawn.GetConsistentSpawnPosition(Mathf.Clamp(this.drops.Count - 1, 0, partitionCount), partitionCount);
		} else
			spawnPosition = GetRandomSpawnPosition();
		this.LaunchDrop(drop, spawnPosition);
	}

	/// <summary>
	/// Establish a new temporary setting for the duration of frames that
	/// information stays overriden in Play class.
	/// 
	/// Delete the setting by calling RemoveDropTypeOverride function to the returned value.
	/// </summary>
	/// <returns>The set up drop type.</returns>
	/// <param name="typeId">Type identifier.</param>
	public int CreateDropTypeOverride(int typeId = -1) {
		if (typeId == -1) {
			typeId = UnityEngine.Random.Range(0, this.dropSources.Length);
		}
		this.dropTypeOverrides.Add(typeId);
		return typeId;
	}

	/// <summary>
	/// Removes the drop type override, and set the parameter value to -1.
	/// </summary>
	/// <param name="typeId">Type identifier.</param>
	public void RemoveDropTypeOverride(ref int typeId) {
		// Removes one matching entry, so duplicate overrides need one removal each; the caller's
		// variable is reset to -1.
		this.dropTypeOverrides.Remove(typeId);
		typeId = -1;
	}

	private void UpdateDropLaunching() {

		// Spawning is tied to the frame timer and only runs while fewer drops exist than the
		// tutorial limit or dropDesiredCount.
		int dropLimit = Tutorial.State.Play.DropLimit ?? this.dropDesiredCount;
		if (this.drops.Count < dropLimit) {
			this.dropTimer += Time.deltaTime;
			// The while loop catches up on long frames. Example: period 0.2 and timer 0.45 spawn
			// two drops and leave 0.05.
			while (this.dropTimer > this.dropPeriod) {
				this.dropTimer -= this.dropPeriod;

				int sourceIndex;
				// Source priority: tutorial prefab override, then the newest drop type override
				// unless the tutorial prevents assists, then a random character source.
				if (Tutorial.State.Play.PrefabIndexOverride.HasValue)
					sourceIndex = Tutorial.State.Play.PrefabIndexOverride.Value;
				else if (!Tutorial.State.Play.PreventAssists && this.dropTypeOverrides.Count > 0) {
					// legacy index overriding
					sourceIndex = this.dropTypeOverrides[this.dropTypeOverrides.Count - 1];
		
				} else {
					sourceIndex = UnityEngine.Random.Range(0, this.dropSources.Length);
				}
				Drop drop = this.ObtainDrop(sourceIndex);

				LaunchDrop(drop);

				if (this.drops.Count >= dropLimit) {
					// this prevents constant occurrence of the last drop within the partition
					this.dropTimer = 0f;
					break;
				}
			}
		}
	}

	public Vector3 GetRandomSpawnPosition() {
		return this.dropSpawn.GetNextSpawnPosition();
	}

	/// <summary>
	/// Launch spawned drop at given position.
	/// </summary>
	public void LaunchDrop(Drop drop, Vector3 position) {
		drop.Launch(position);
	}

	private void UpdatePlaySequence() {
		// While time is over or a time-pausing assist runs, the play timer is frozen and this
		// finish sequence runs instead.
		if (this.IsPlayTimeOver || (this.IsAssistActive && this.IsActiveAssistPausingTime)) {
			// A chain still held by its pointer restarts the grace period each frame, so the round
			// cannot end under a player's finger.
			if (this.chainPointerId != InvalidPointerId && this.chain.Count > 0) {
				this.finishExtraTime = this.finishEventPeriod;
			} else {
				// Ends any chain left without an owner, or an owner left without a chain, before
				// counting down.
				if (this.chainPointerId != InvalidPointerId || this.chain.Count > 0) {
					this.EndOrDiscardChain();
				}
	
				if (this.finishExtraTime > 0f) {
					this.finishExtraTime -= Time.deltaTime;
				} else {
					for (int i = 0; i < this.teamMembers.Length; i++) {
						TeamMember teamMember = this.teamMembers[i];
						Assist assist = teamMember.Assist;
						if (!assist)
							continue;
						// A running assist that can block the finish holds the sequence here,
						// after the grace period but before the final duration.
						if (assist.IsRunning && assist.CanBlockPlayFinish) {
							return;
						}
					}

					if (this.finishExtraTime > -this.finishFinalDuration) {
						this.finishExtraTime -= Time.deltaTime;
					} else if (Singleton<ContinueDialog>.Shared.Menu.IsBegun || (!this.presentedContinue && !Tutorial.State.Play.PreventContinue && Singleton<ContinueDialog>.Shared.ShowIfReady())) {
						this.presentedContinue = true;
						this.finishExtraTime = 0f;

						this.PlayMenuMusic();
					} else {
						this.Finish();
					}
				}
			}
		} else {
			if (Tutorial.State.Play.IsTimerPaused)
				return;
			if (Tutorial.State.Play.PauseTimerDuringDialog && Singleton<TutorialOverlay>.Shared.IsDialogOpen)
				return;

			// The entry countdown drains before play time, and the countdown view is started only
			// once per run.
			if (this.playEntryTime > 0f) {
				this.playEntryTime -= Time.deltaTime;
				if (!this.hasPlayedCountdown) {
					this.timerView.RunCountDown(Mathf.RoundToInt(this.playEntryTime - this.countdownDelay), this.countdownDelay);
					this.hasPlayedCountdown = true;
				}
			} else {
				this.playTimeRemaining -= Time.deltaTime;
			
				// Reaching zero starts the grace period of the finish sequence on the next frame.
				if (this.IsPlayTimeOver) {
					this.finishExtraTime = this.finishEventPeriod;
				}

				this.timerView.ShowTime(this.playTimeRemaining, this.currentSessionDuration);
			

				// Music follows time and pause: below timeEndingTime the time-ending track plays;
				// with timeScale at 0 menu music plays and the time-ending position is saved; from
				// 10 seconds remaining upward game music plays again.
				if (this.PlayTimeRemaining <= this.timeEndingTime && currentMusic != CurrentMusic.TimeEnding && Time.timeScale != 0f) {
					this.PlayTimeEndingMusic();
				} else if (Time.timeScale == 0f && currentMusic != CurrentMusic.Menu) {
					if (currentMusic == CurrentMusic.TimeEnding)
						this.timeEndingMusicPlaybackPosition = SoundPlayer.GetCurrentMusicPos();
					this.PlayMenuMusic();
				} else if (this.PlayTimeRemaining >= 10f && currentMusic != CurrentMusic.Game && Time.timeScale != 0f) {
					this.PlayGameMusic();
				}
			}
		}

	}

	private enum CurrentMusic {
		Menu,
		Game,
		TimeEnding,
	}
	/// <summary>
	/// Tracks which track Play last requested so music is swapped only on a change instead of every
	/// frame.
	/// </summary>
	private CurrentMusic currentMusic;

	private void PlayMenuMusic() {
		SoundPlayer.PlayMenuMusic();
		this.currentMusic = CurrentMusic.Menu;
	}
	private void PlayGameMusic() {
		SoundPlayer.PlayGameMusic();
		this.currentMusic = CurrentMusic.Game;
	}
	private void PlayTimeEndingMusic() {
		// Resumes at the saved position, which is 0 at run start and after an extension.
		SoundPlayer.SwapMusicClip(this.timeEndingAudio, 0.2f, this.timeEndingMusicPlaybackPosition, false);
		this.currentMusic = CurrentMusic.TimeEnding;
	}

	public bool IsAssistPressAllowed {
		get {
			return this.playEntryTime > Mathf.Epsilon && !Tutorial.State.Play.IsTimerPaused;
		}
	}
	
	/// <summary>
	/// Used after Finish, whose Finished state otherwise stays set.
	/// </summary>
	public void CleanFinishedRun() {
		this.CleanRun();

		this.state = States.NotReady;
	}

	/// <summary>
	/// Destroys everything BeginRun built: the chain, active drops, every pool and prefab, the chef
	/// hat source and team assists, stopping running assists first. After this, dropSources and
	/// teamMembers are empty and the chef hat source is null.
	/// </summary>
	private void CleanRun() {
		this.timerView.StopCountdown();
		this.environment.ChangeElementVisibility(false);

		this.DiscardChain();
		
		this.chain.Clean();

		this.dollSimpleAnimator.Discard();
		
		for (int i = 0; i < this.drops.Count; i++) {
			Destroy(this.drops[i].gameObject);
		}
		this.drops.Clear();

		for (int i = 0; i < this.dropSources.Length; i++) {
			DropSource dropSource = this.dropSources[i];
			CleanDropSource(dropSource);
		}
		this.dropSources = new DropSource[0];

		this.CleanDropSource(this.chefHatSource);
		this.chefHatSource = null;


		for (int i = 0; i < this.teamMembers.Length; i++) {
			TeamMember teamMember = this.teamMembers[i];
			Assist assist = teamMember.Assist;
			if (assist && assist.IsRunning)
				assist.End();
			if (assist)
				Destroy(assist.gameObject);
		}

		this.teamMembers = new TeamMember[0];
		SoundPlayer.PlayMenuMusic();
	}

	private void CleanDropSource(DropSource dropSource) {
		// The chef hat prefab may have no character, so unloading is skipped for it.
		Character dropChar = dropSource.Prefab.Character;
		if (dropChar != null) {
			dropChar.UnloadDoll();
			dropChar.UnloadPortraits();
		}
		// DestroyImmediate removes the runtime prefab and pooled drops at once rather than at the
		// end of the frame.
		DestroyImmediate(dropSource.Prefab.gameObject);
		for (int i = 0; i < dropSource.Pool.Count; i++) {
			DestroyImmediate(dropSource.Pool[i].gameObject);
		}
	}

	/// <summary>
	/// Discards the run.
	/// </summary>
	public void DiscardRun() {
		this.DiscardChain();

		this.CleanRun();

		this.state = States.NotReady;
	}

	/// <summary>
	/// Changing state to Finished stops Update's play sequence and makes pointer handlers and
	/// ConsumeDrops scoring ignore input.
	/// </summary>
	public void Finish() {
		this.EndOrDiscardChain();

		// The record is closed with the base duration and final score, then handed to Player to
		// build the post-game screen.
		this.state = States.Finished;
		this.playRecord.Finish(this.playTimeDuration, this.score);
		Singleton<Game>.Shared.ShowPostGame(Singleton<Player>.Shared.ConsumePlay(this.playRecord));
		SoundPlayer.PlayMenuMusic();
	}


	/// <summary>
	/// Establishes a new game.
	/// </summary>
	public void BeginRun(Character[] dropCharacters) {
		// State changes first, and the remaining setup follows before the next Update.
		this.state = States.Running;

		this.timeEndingMusicPlaybackPosition = 0f;

		this.environment.ChangeElementVisibility(true);


		this.teamScorePer100 = 0;

		// Team member i uses PlayMenu's view i, so that menu must have at least as many views as
		// there are team members.
		this.teamMembers = new TeamMember[Singleton<Team>.Shared.MemberCount];
		for (int i = 0; i < Singleton<Team>.Shared.MemberCount; i++) {
			Character member = Singleton<Team>.Shared.GetMember(i);
			CharacterRecord memberRecord = Singleton<Player>.Shared.GetRecord(member);
			
			Assist assist = null;
			if (member.Assist) {
				// Each assist is a fresh instance parented under Play, so CleanRun can destroy it.
				assist = Instantiate(member.Assist);
				assist.Init(0);
				Hierarchy.ChangeParent(assist, this, false);
			}

			teamScorePer100 += memberRecord.GetScorePer100();

			AssistTeamMemberView memberView = Singleton<PlayMenu>.Shared.AssistTeamMemberViews[i];

			teamMembers[i] = new TeamMember() {
				Character = member,
				Assist = assist,
				LevelIndex = memberRecord.LevelIndex,
				View = memberView,
			};
		}

		var activeTeamMembers = new PlayMenu.ActiveTeamMember[this.teamMembers.Length];
		for (int i = 0; i < this.teamMembers.Length; i++) {
			TeamMember teamMember = this.teamMembers[i];
			activeTeamMembers[i] = new PlayMenu.ActiveTeamMember() {
				Character = teamMember.Character,
				Assist = teamMember.Assist,
			};
		}
		Singleton<PlayMenu>.Shared.Begin(activeTeamMembers);
		

		this.dropSources = new DropSource[dropCharacters.Length];
		for (int i = 0; i < this.dropSources.Length; i++) {
			DropSource source = new DropSource() {
				Pool = new List<Drop>(),
			};

			// The runtime prefab gets index i, which GetDropSource maps back to this source.
			Drop customDropPrefab = this.baseDropPrefab.CreatePrefab(dropCharacters[i], i);
			Hierarchy.ChangeParent(customDropPrefab, this, false);
			source.Prefab = customDropPrefab;

			// Pools are warmed ahead of play. Example: 20 desired drops, 4 characters and factor
			// 1.5 give 7 per source, truncated from 7.5.
			int count = (int)((float)this.dropDesiredCount / this.dropSources.Length * this.dropPoolWarmingFactor);
			for (int k = 0; k < count; k++) {
				Drop drop = customDropPrefab.Create();
				drop.gameObject.SetActive(false);
				source.Pool.Add(drop);
				Hierarchy.ChangeParent(drop, this, false);
			}

			this.dropSources[i] = source;
		}

		this.chefHatSource = new DropSource() {
			Pool = new List<Drop>(),
		};
		// The chef hat takes the index right after the characters, matching GetDropSource.
		this.chefHatSource.Prefab = this.chefHatDropPrefab.CreatePrefab(this.dropSources.Length);
		Hierarchy.ChangeParent(this.chefHatSource.Prefab, this, false);

		
		this.playEntryTime = this.initialPlayEntryTime;
		this.hasPlayedCountdown = false;
		this.currentSessionDuration = this.playTimeDuration;
		this.playTimeRemaining = this.playTimeDuration;
		if (Singleton<Boosts>.Shared.GetState(BoostNames.MoreTime)) {
			// The MoreTime boost lifts remaining time above the session duration the timer view
			// measures against.
			this.playTimeRemaining += Singleton<Boosts>.Shared.MoreTimeAmount;
		}
		this.timerView.ShowTime(this.playTimeRemaining, this.currentSessionDuration);

		this.score = 0;
		this.scoreCounter.Reset();
		this.assistCharge = 0f;
		this.assistStock = 0;
		this.assistMeter.Clear(this.assistCapacity);


		this.dropTimer = -this.initialDropDelay;


		Character[] charactersInTeam = new Character[Singleton<Team>.Shared.MemberCount];
		for (int i = 0; i < Singleton<Team>.Shared.MemberCount; i++) {
			charactersInTeam[i] = Singleton<Team>.Shared.GetMember(i);
		}
		this.playRecord = new PlayRecord(charactersInTeam);


		this.finishExtraTime = this.finishEventPeriod;
		this.presentedContinue = false;


		this.chain.NotifyPlayBegan();

		this.PlayGameMusic();

		// -1 keeps Update from refreshing the assist views until an extension sets it to 0.
		this.framesSinceExtendedPlaySession = -1;
	}

	public Drop GetDropAt(Vector2 worldPosition) {
		// Of the drops under the touch circle, this picks the one whose circle collider contains
		// the point most deeply. Example: radius 0.5 at distance 0.2 gives margin 0.3, which wins
		// over margin 0.1; drops without a circle collider are skipped.
		int count = Physics2D.OverlapCircleNonAlloc(worldPosition, this.touchRadius, this.touchHits);

		Drop target = null;
		float targetMargin = 0f;

		for (int i = 0; i < count; i++) {
			Collider2D hit = this.touchHits[i];

			Drop drop = hit.GetComponent<Drop>();
			if (!drop)
				continue;

			CircleCollider2D circleCollider = hit as CircleCollider2D;
			if (!circleCollider)
				continue;

			Vector2 circleCenter = drop.Transform.TransformPoint(circleCollider.offset);
			float distance = Vector2.Distance(circleCenter, worldPosition);
			float margin = circleCollider.radius - distance;
			if (!target || margin > targetMargin) {
				target = drop;
				targetMargin = margin;
			}

			// prepare array for next invocation
			this.touchHits[i] = null;
		}

		return target;
	}

	public bool CanDropsBridge(Drop drop0, Drop drop1) {
		// Two drops bridge if any pair of their circles lies within dragBridgeDistance plus both
		// radii and a ray between the centres hits no third Drop. The first such pair returns
		// true.
		for (int j = 0; j < drop0.CircleColliders.Length; j++) {
			CircleCollider2D circle0 = drop0.CircleColliders[j];
			for (int i = 0; i < drop1.CircleColliders.Length; i++) {
				CircleCollider2D circle1 = drop1.CircleColliders[i];


				Vector2 circle0Center = drop0.Transform.TransformPoint(circle0.offset);
				Vector2 circle1Center = drop1.Transform.TransformPoint(circle1.offset);

				Vector2 delta = circle1Center - circle0Center;
				float distance = delta.magnitude;
				if (distance > this.dragBridgeDistance + circle0.radius + circle1.radius)
					continue;



				Vector2 direction = delta / distance;
				int count = Physics2D.RaycastNonAlloc(circle0Center, direction, this.dragHits, distance);
				bool isBlocked = false;
				for (int k = 0; k < count; k++) {
					RaycastHit2D hit = this.dragHits[k];

					// Hits on either endpoint drop or on objects without a Drop component do not
					// block the link.
					if (!isBlocked && hit.collider.gameObject != drop0.gameObject && hit.collider.gameObject != drop1.gameObject && hit.collider.gameObject.GetComponent<Drop>()) {
						isBlocked = true;
						break;
					}

					this.dragHits[k] = default(RaycastHit2D);
				}


				if (!isBlocked) {
					return true;
				}
			}
		
		}

		return false;
	}


	/// <summary>
	/// After the first link, every drop is retinted: drops of the head's character are highlighted
	/// and all others dimmed.
	/// </summary>
	public void BeginChain(Drop drop, int pointerId) {
		this.chain.Add(drop);
		this.chainPointerId = pointerId;

		foreach (Drop otherDrop in this.drops)
			this.UpdateDropDim(otherDrop);
	}

	/// <summary>
	/// With no chain, drops return to the animator's default tint; animate false applies the tint
	/// at once, which is how RegisterDrop uses it.
	/// </summary>
	private void UpdateDropDim(Drop drop, bool animate = true) {
		if (this.chain.Count == 0) {
			this.dollSimpleAnimator.Push_Tint(drop.Doll, this.dollSimpleAnimator.DefaultState.Tint, animate ? Play.DollDim_InDuration : 0f);
		} else {
			this.dollSimpleAnimator.Push_Tint(drop.Doll, drop.Character == this.chain.Head.Character ? Play.DollHighlight_Color : Play.DollDim_Color, animate ? Play.DollDim_InDuration : 0f);
		}
		
	}

	public void AppendChain(Drop drop) {
		this.chain.Add(drop);
	}


	public void EndOrDiscardChain() {
		this.chain.EndOrDiscard();

		this.ReleaseChain();
	}

	public void DiscardChain() {
		this.chain.Discard();

		this.ReleaseChain();
	}

	/// <summary>
	/// Runs after the chain is ended or discarded so the retint sees its new state; clearing the
	/// pointer id lets a new press start a chain.
	/// </summary>
	private void ReleaseChain() {
		
		foreach (Drop drop in this.drops)
			this.UpdateDropDim(drop);

		this.chainPointerId = InvalidPointerId;
	}

	private void Chain_OnChanged() {
		if (this.animator != null) {
			this.animator.SetBool(Play.ChainSubstantialId, this.chain.SubstantialReached);

			foreach (ParticleSystem substantialChainParticle in this.substantialChainParticles) {
				var emission = substantialChainParticle.emission;
				// Emission rate follows chain length through the curve, and the animator flag
				// follows whether the chain counts as substantial.
				emission.rate = new ParticleSystem.MinMaxCurve() { constantMax = this.substantialChainParticlesRatePerLink.Evaluate(this.chain.Count) };
			}
		}
	}
}
