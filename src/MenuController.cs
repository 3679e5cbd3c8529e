/*
 * Keeps a stack of menus and dialogs: showing a non-dialog menu empties the stack and pushes it,
 * showing a dialog pushes it on top, and hiding a dialog pops the top entry. Before a push onto a
 * non-empty stack, the main camera renders the scene into a cached square texture that the dialog
 * fade image then shows just beneath the new top. After changes, shared elements follow the top
 * entry (KeyMenu), while the background and play panel follow the bottom entry (BaseMenu). Clicks
 * go to back handling, then down the stack, then to the counters, and the coin and gem counters
 * can be animated toward amounts or the player's balances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MenuController : Singleton<MenuController>, BasicButton.IClickHandler
{
  /// <summary>
  /// Animator parameter ids are hashed once so each SetBool skips a string lookup.
  /// </summary>
  readonly static int IsBackButtonVisibleId = Animator.StringToHash("IsBackButtonVisible");
  readonly static int IsAccountExperienceCounterVisibleId = Animator.StringToHash("IsAccountExperienceCounterVisible");
  readonly static int IsCoinCounterVisibleId = Animator.StringToHash("IsCoinCounterVisible");
  readonly static int IsGemCounterVisibleId = Animator.StringToHash("IsGemCounterVisible");
  readonly static int IsPlayPanelVisibleId = Animator.StringToHash("IsPlayPanelVisible");

  [SerializeField] BasicButton backButton;
  [SerializeField] RectTransform backgroundContent = default;
  [SerializeField] UnityEngine.UI.RawImage dialogFade;
  [SerializeField] AccountExperienceCounter accountExperienceCounter = default;
  [SerializeField] CoinCounter coinCounter;
  [SerializeField] GemCounter gemCounter;
  [SerializeField] LifeCounter lifeCounter;
  [SerializeField] FooterButton leftFooterButton;
  [SerializeField] FooterButton rightFooterButton;
  [SerializeField] CanvasGroup playPanelGroup;
  [SerializeField] Animator topLevelSharedElementsAnimator;
  [SerializeField] Animator keySharedElementsAnimator;
  [SerializeField] float economyAnimationDuration;

  /// <summary>
  /// Filled in Start and used there to deactivate every listed menu.
  /// </summary>
  Menu[] menus;
  /// <summary>
  /// Index 0 is the base menu and the last entry is the key menu, which gets back presses and
  /// drives the shared elements.
  /// </summary>
  List<Menu> stack;

  SharedElementsConfiguration sharedElementsConfiguration;

  /// <summary>
  /// One texture per stack depth, created lazily and never released; index n holds the snapshot
  /// taken when a push lands on a stack of n + 1 entries.
  /// </summary>
  List<RenderTexture> suspendedDialogTargets;
  /// <summary>
  /// Awake creates every texture up to and including this index, so the default of 0 creates one.
  /// </summary>
  [SerializeField] int suspendedDialogTargetWarming = 0;
  [SerializeField] int suspendedDialogTargetDownscaling;
  [SerializeField] LayerMask keySharedLayer;

  /// <summary>
  /// The back sources are checked first, then the stacked menus from the top down, then the
  /// counters; a counter press reports handled even when the tutorial blocks its dialog.
  /// </summary>
  bool BasicButton.IClickHandler.OnClicked(BasicButton source)
  {
    // Earlier hack to allow us to quickly enable/disable the back button and
    // still have it send events
    if (source.gameObject == dialogFade.gameObject || source == backButton)
    {
      OnBackClicked();
      return true;
    }

    // Propagate the event to the current set of menus, in reverse
    bool handled = HandleMenuEvent<BasicButton.IClickHandler>(x => x.OnClicked(source));
    if (handled)
      return true;

    if (source.gameObject == coinCounter.gameObject)
    {
      // Purchase dialogs open only in full navigation mode, and outside of play any selected
      // boosts are cleared first.
      if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Full)
      {
        if (Singleton<Game>.Shared.State != Game.States.Playing)
          Singleton<Boosts>.Shared.Clear();
        Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Coins);
      }

      return true;
    }
    else if (source.gameObject == gemCounter.gameObject)
    {
      if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Full)
      {
        if (Singleton<Game>.Shared.State != Game.States.Playing)
          Singleton<Boosts>.Shared.Clear();
        Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Gems);
      }

      return true;
    }
    else if (source == lifeCounter.BuyButton)
    {
      if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Full)
      {
        if (Singleton<Game>.Shared.State != Game.States.Playing)
          Singleton<Boosts>.Shared.Clear();
        Singleton<NoLivesDialog>.Shared.Show();
      }

      return true;
    }

    // Reached only when no menu and no counter claims the press.
    Debug.LogWarningFormat(source, "Unhandled button press");
    return false;
  }

  public CoinCounter CoinCounter => coinCounter;
  public GemCounter GemCounter => gemCounter;
  public LifeCounter LifeCounter => lifeCounter;

  /// <summary>
  /// Null when the stack is empty, which turns back presses into no-ops.
  /// </summary>
  public Menu KeyMenu => stack.Count == 0 ? null : stack[stack.Count - 1];

  public Menu BaseMenu => stack.Count == 0 ? null : stack[0];

  protected void Awake()
  {
    Register();
    stack = new List<Menu>();

    suspendedDialogTargets = new List<RenderTexture>();
    // Pre-creates textures so the first pushes don't allocate them.
    GetSuspendedDialogTarget(suspendedDialogTargetWarming);
  }

  RenderTexture GetSuspendedDialogTarget(int index)
  {
    // Every missing index up to the requested one is filled, so asking for index 2 on an empty
    // list creates three textures. For a 1920x1080 screen with downscaling 4: 1920 / 4 = 480, the
    // next power of two is 512, and the clamp to [32, 1024] keeps 512. Downscaling must be
    // non-zero because it divides integers.
    while (suspendedDialogTargets.Count <= index)
    {
      // Widest-input scaling, Power-of-two, Clamped-size scaling
      int size = Mathf.Clamp(Mathf.NextPowerOfTwo(Mathf.Max(Screen.width, Screen.height) / suspendedDialogTargetDownscaling), 32, 1024);
      // Size is fixed when the texture is created, so later screen changes don't resize existing
      // targets; the 24-bit depth buffer lets the camera render with depth.
      var texture = new RenderTexture(size, size, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
      suspendedDialogTargets.Add(texture);
    }

    return suspendedDialogTargets[index];
  }

  protected void Start()
  {
    menus = new Menu[]
    {
      Singleton<TitleMenu>.Shared.GetComponent<Menu>(),
      Singleton<TeamSelectionMenu>.Shared.GetComponent<Menu>(),
      Singleton<PlayMenu>.Shared.GetComponent<Menu>(),
      Singleton<CollectionDialog>.Shared.GetComponent<Menu>(),
      Singleton<PostGameMenu>.Shared.GetComponent<Menu>(),
      Singleton<BuyDialog>.Shared.GetComponent<Menu>(),
      Singleton<UnjarDialog>.Shared.GetComponent<Menu>(),
      Singleton<SettingsDialog>.Shared.GetComponent<Menu>(),
      Singleton<InboxDialog>.Shared.GetComponent<Menu>(),
      Singleton<MailDialog>.Shared.GetComponent<Menu>(),
      Singleton<ScanDialog>.Shared.GetComponent<Menu>(),
      Singleton<ProfileDialog>.Shared.GetComponent<Menu>(),
      Singleton<ContinueDialog>.Shared.GetComponent<Menu>(),
      Singleton<NoLivesDialog>.Shared.GetComponent<Menu>(),
      Singleton<PendingPurchaseDialog>.Shared.GetComponent<Menu>(),
      Singleton<PauseDialog>.Shared.GetComponent<Menu>(),
      Singleton<AdvertisingInformationDialog>.Shared.GetComponent<Menu>(),
      Singleton<MoreGamesDialog>.Shared.GetComponent<Menu>(),
    };

    for (int i = 0; i < menus.Length; ++i)
    {
      menus[i].gameObject.SetActive(false);
    }
  }

  protected void Update()
  {
    // Android's back key arrives as Escape and takes the same path as the on-screen back button.
    if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
      OnBackClicked();
  }

  public void OnBackClicked()
  {
    var menu = KeyMenu;
    if (menu)
      menu.NotifyBackClicked();
  }

  public void Show(Component com)
  {
    Show(com.GetComponent<Menu>());
  }

  /// <summary>
  /// Popping for a non-dialog menu skips the shared-element update, so a single update runs after
  /// the final push.
  /// </summary>
  public void Show(Menu menu)
  {
    if (menu.IsDialog)
    {
      Push(menu, /* updateShared: */ true);
    }
    else
    {
      while (stack.Count > 0)
        Pop( /* updateShared: */ false);

      Push(menu, /* updateShared: */ true);
    }
  }

  public void Hide(Component com)
  {
    Hide(com.GetComponent<Menu>());
  }

  public void Hide(Menu menu)
  {
    // Non-dialog menus are ignored here, and a dialog hide removes the top entry whichever dialog
    // is passed.
    if (menu.IsDialog)
    {
      Pop( /* updateShared: */ true);
    }
  }

  void Push(Menu menu, bool updateShared)
  {
    var top = KeyMenu;
    // The snapshot index is the current count minus one: a push onto a stack of one menu renders
    // into texture 0, and onto two into texture 1.
    if (stack.Count > 0)
    {
      // Render the background
      Debug.LogFormat(this, "Rendering background to suspended dialog target {0}", stack.Count - 1);
      var target = GetSuspendedDialogTarget(stack.Count - 1);
      var camera = Camera.main;
      camera.targetTexture = target;
      // The key shared layer is culled so shared elements aren't baked into the snapshot; both the
      // camera's target and its mask are restored after the render.
      camera.cullingMask &= ~keySharedLayer.value;
      camera.Render();
      camera.targetTexture = null;
      camera.cullingMask |= keySharedLayer.value;

      dialogFade.texture = target;
      dialogFade.gameObject.SetActive(true);
    }
    else
    {
      // The first push onto an empty stack has nothing behind it, so the fade stays hidden.
      dialogFade.gameObject.SetActive(false);
    }

    // The old top is suspended before the new menu is added, so it is never suspended after the
    // new one begins.
    if (top)
      top.NotifySuspended();

    stack.Add(menu);

    // Each entry above the base moves to the end of its sibling list in stack order, and the fade
    // moves just before the newest entry, so it covers everything except the new top.
    for (int i = 1; i < stack.Count; ++i)
    {
      var current = stack[i];
      if (i == stack.Count - 1)
        dialogFade.transform.SetAsLastSibling();

      current.transform.SetAsLastSibling();
    }

    menu.NotifyBegan();

    if (updateShared)
      UpdateSharedElements();
  }

  /// <summary>
  /// The stack must be non-empty, since the top is read without a check.
  /// </summary>
  void Pop(bool updateShared)
  {
    var previous = stack[stack.Count - 1];
    previous.NotifyEnded();

    stack.RemoveAt(stack.Count - 1);
    // With two or more entries left, the fade shows the snapshot taken when the remaining top was
    // pushed; popping from three to two uses texture 0. Taking the top's sibling index pushes that
    // top one place up, so the fade sits just beneath it.
    if (stack.Count > 1)
    {
      dialogFade.texture = GetSuspendedDialogTarget(stack.Count - 2);
      dialogFade.transform.SetSiblingIndex(stack[stack.Count - 1].transform.GetSiblingIndex());
    }
    else
    {
      dialogFade.gameObject.SetActive(false);
    }

    var current = KeyMenu;
    if (current)
      current.NotifyResumed();

    if (updateShared)
      UpdateSharedElements();
  }

  /// <summary>
  /// Visibility goes through animator bools, while counters are made interactive only in
  /// Interactable mode, and enabling the fade's button makes a tap on it go back.
  /// </summary>
  public void ChangeSharedElements(SharedElementsConfiguration sharedElements)
  {
    keySharedElementsAnimator.SetBool(IsBackButtonVisibleId, sharedElements.BackButton);
    dialogFade.GetComponent<BasicButton>().enabled = sharedElements.BackViaDialogFade;
    keySharedElementsAnimator.SetBool(IsAccountExperienceCounterVisibleId, sharedElements.AccountExperienceCounter);
    accountExperienceCounter.SetActivation( true, sharedElements.AccountExperienceCounter );
    keySharedElementsAnimator.SetBool(IsCoinCounterVisibleId, sharedElements.CoinCounter != ElementModes.NotVisible);
    coinCounter.SetActivation(true, sharedElements.CoinCounter == ElementModes.Interactable);
    keySharedElementsAnimator.SetBool(IsGemCounterVisibleId, sharedElements.GemCounter != ElementModes.NotVisible);
    gemCounter.SetActivation(true, sharedElements.GemCounter == ElementModes.Interactable);
    leftFooterButton.Change(sharedElements.LeftFooterButton);
    rightFooterButton.Change(sharedElements.RightFooterButton);
  }

  public void UpdateSharedElements()
  {
    var baseMenu = BaseMenu;
    if (baseMenu != null)
    {
      // The background and play panel can show only while the base menu is alone, so any stacked
      // dialog hides them.
      backgroundContent.gameObject.SetActive(stack.Count <= 1 && baseMenu.UsesStandardBackground);
      topLevelSharedElementsAnimator.SetBool(IsPlayPanelVisibleId, stack.Count <= 1 && baseMenu.PlayPanel);
    }

    var keyMenu = KeyMenu;
    if (keyMenu != null)
    {
      ChangeSharedElements(keyMenu.SharedElements);
      playPanelGroup.interactable = keyMenu.PlayPanel;
    }
  }

  /// <summary>
  /// Call a method on event handlers starting at the top menu/dialog in the stack and moving down. Return value indicates whether the event was handled.
  /// </summary>
  bool HandleMenuEvent<HandlerTy>(Func<HandlerTy, bool> emit) where HandlerTy : class
  {
    List<HandlerTy> responders = new List<HandlerTy>();
    // Menus without a handler of the requested type are skipped, and the rest are collected top
    // first.
    for (int i = stack.Count - 1; i >= 0; --i)
    {
      var next = stack[i];
      var responder = next.GetComponent<HandlerTy>();
      if (responder != null)
        responders.Add(responder);
    }
    return Hierarchy.HandleEvent(responders, emit);
  }

  /// <summary>
  /// The target is the counter's value plus count times direction; with 200 coins, a count of 50
  /// and a direction of -1, the counter animates to 150. A zero count ends at once, and other
  /// currencies do nothing.
  /// </summary>
  public IEnumerator AnimateEconomyAmount(EconomyAmount amount, int direction, float? duration = null)
  {
    if (amount.Count == 0)
      yield break;

    switch (amount.Currency)
    {
      case Currencies.Coins:
        yield return coinCounter.AnimateTo(coinCounter.Value + amount.Count * direction, duration.HasValue ? duration.Value : economyAnimationDuration);
        break;
      case Currencies.Gems:
        yield return gemCounter.AnimateTo(gemCounter.Value + amount.Count * direction, duration.HasValue ? duration.Value : economyAnimationDuration);
        break;
    }
  }

  public EndPromise AnimateEconomyUpdate()
  {
    EndPromise.Invokable promise = new EndPromise.Invokable();

    // Counts the counter animations still running; with both counters changing it goes 2, 1, 0,
    // and the promise ends when it reaches 0.
    int waits = 0;
    Action onCounterAnimationEnded = delegate
    {
      --waits;
      if (waits == 0)
      {
        promise.RaiseDidEnd();
      }
    };

    if (coinCounter.Value != Singleton<Player>.Shared.Coins)
    {
      ++waits;
      coinCounter.AnimateTo(Singleton<Player>.Shared.Coins, economyAnimationDuration).DidEnd(onCounterAnimationEnded);
    }
    
    if (gemCounter.Value != Singleton<Player>.Shared.Gems)
    {
      ++waits;
      gemCounter.AnimateTo(Singleton<Player>.Shared.Gems, economyAnimationDuration).DidEnd(onCounterAnimationEnded);
    }
    
    // If both counters already match the player, nothing is to wait for and the promise ends now.
    if (waits == 0)
    {
      promise.RaiseDidEnd();
    }
    return promise;
  }
}
