/*
 * Collection screen that lists characters by recipe group behind tabs and acts on character picks
 * according to a mode. Start builds one RecipeGroupView per recipe group plus a final view with a
 * null group, then selects the tab that has no group. Selecting a tab moves it into the
 * current-tab container, reorders the others and activates only the matching view. BeginShowcase
 * or BeginReplace sets the mode before picks arrive. Showcase opens profiles, and replace puts an
 * owned character into a team slot and closes the dialog. Footer buttons open scanning, subject to
 * camera permission, or the jar store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Menu))]
public class CollectionDialog : Singleton<CollectionDialog>, RecipePartView.IClickHandler, BasicButton.IClickHandler, IMenuListener, Tab.IResponder
{            
    enum Modes
    {
        None,
        Showcase,
        TeamMemberReplace,
    }

    #region Actions
    bool BasicButton.IClickHandler.OnClicked(BasicButton source)
    {
        // Only buttons carrying a FooterButton component are handled; any other button returns
        // false.
        var footerButton = source.GetComponent<FooterButton>();
        if (footerButton != null)
        {
            switch (footerButton.Current)
            {
                case FooterButton.Names.Scan:
                {
                    // Outside normal tutorial navigation the scan button is swallowed: it returns
                    // true but opens nothing.
                    if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Normal)
                    {
                        switch (CameraPermissions.State)
                        {
                            case CameraPermissions.CameraPermissionStates.Allowed:
                                Singleton<MenuController>.Shared.Show(Singleton<ScanDialog>.Shared);
                                break;
                            case CameraPermissions.CameraPermissionStates.NotDetermined:
                                // The permission prompt answers through a callback, and the scan
                                // dialog opens only if access was granted.
                                CameraPermissions.ShowPermissionDialog((wasGranted) => 
                                {
                                    if (wasGranted)
                                    {
                                        Singleton<MenuController>.Shared.Show(Singleton<ScanDialog>.Shared);
                                    }
                                });
                                break;
                            case CameraPermissions.CameraPermissionStates.Denied:
                                // When access is denied or restricted the user only sees an
                                // informational native dialog, and its button callback does
                                // nothing.
                                MobileOS.ShowNativeDialog(
                                    "“Chef Club” Would Like to Access the Camera",
                                    "Camera access must be allowed in Settings to scan Shopkins toys",
                                    "OK",
                                    () => {});
                                break;
                            case CameraPermissions.CameraPermissionStates.Restricted:
                                MobileOS.ShowNativeDialog(
                                    "“Chef Club” Would Like to Access the Camera",
                                    "Camera access must be unrestricted in Settings to scan Shopkins toys",
                                    "OK",
                                    () => {});
                                break;
                        }                        
                    }
                    return true;
                }
                
                case FooterButton.Names.BuyJars:

                    if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Normal)
                    {
                        Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Jars);
                    }
                    return true;
            }
        }
        return false;
    }

    bool RecipePartView.IClickHandler.OnClicked(Character character)
    {                
        // Every pick is reported to analytics before the mode is checked, even in None mode.
        Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);

        // mode stays None until BeginShowcase or BeginReplace is called; in None the pick falls
        // through and is reported as unhandled.
        switch (mode)
        {
            case Modes.None:
                break;
            
            case Modes.Showcase:
            {
                var characterRecord = Player.Shared.GetRecord(character);
                // Characters neither owned nor scanned open nothing, but the click still counts as
                // handled.
                if (characterRecord.IsOwned || characterRecord.IsScanned)
                {
                    Singleton<ProfileDialog>.Shared.Show(character, ProfileDialog.ShowModes.Basic);   
                }
                return true;
            }
            
            case Modes.TeamMemberReplace:

                var record = Player.Shared.GetRecord(character);
                // In the editor any character can be placed on the team, owned or not.
                if (record.IsOwned || UnityEngine.Application.isEditor)
                {
                    ReplaceTeamMember(slotIndex, character);
                    Singleton<MenuController>.Shared.Hide(this);
                }
                else if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Normal)
                {
                    // An unowned character cannot join the team; during normal navigation a
                    // scanned one opens its profile instead.
                    if (record.IsScanned)
                    {
                        Singleton<ProfileDialog>.Shared.Show(character, ProfileDialog.ShowModes.Basic);    
                    }
                }
                return true;
        }        

        return false;       
    }
    #endregion

    #region IMenuListener implementations

    void IMenuListener.OnBackClicked()
    {
        Singleton<MenuController>.Shared.Hide(this);
    }

    void IMenuListener.OnBegan()
    {
    }

    void IMenuListener.OnEnded()
    {
    }

    void IMenuListener.OnResumed()
    {
    }

    void IMenuListener.OnSuspended()
    {
    }
    #endregion

    #region Tab.IResponder implementations

    void Tab.IResponder.OnClicked(Tab source)
    {
        var recipeGroupTab = source.GetComponent<RecipeGroupTab>();
        // Tab clicks change nothing while the tutorial restricts navigation.
        if (Tutorial.State.NavigationMode != Tutorial.NavigationModes.Normal)
        {
            return;
        }

        // The clicked tab is marked pulled and moved to the current-tab container; every other tab
        // goes back to the regular container.
        for (int i = 0; i < tabs.Length; ++i)
        {
            var t = tabs[i];
            if (t == source)
            {
                t.ChangePulled(true);    
                Hierarchy.ChangeParent(t, currentTabContainer, false);
            }
            else
            {
                t.ChangePulled(false);
                Hierarchy.ChangeParent(t, tabContainer, false);
            }
        }

        int currentSortIndex = 0;
        // Walking backwards gives the unselected tabs sibling indices 0, 1, 2 in reverse array
        // order. For example, with tabs A, B, C, D and B clicked, D gets 0, C gets 1 and A gets 2.
        for (int i = tabs.Length - 1; i >= 0; --i)
        {
            var otherTab = tabs[i];
            if (otherTab != source)
            {
                otherTab.transform.SetSiblingIndex(currentSortIndex);
                ++currentSortIndex;
            }
        }
                        
        // Only the view whose group equals the tab's group stays active; a tab with a null group
        // matches the extra view built with a null group.
        for (int i = 0; i < recipeGroupViews.Count; ++i)
        {
            var recipeGroupView = recipeGroupViews[i];
            recipeGroupView.gameObject.SetActive(recipeGroupView.RecipeGroup == recipeGroupTab.RecipeGroup);
        }
    }
    #endregion
        
    [SerializeField] Tab[] tabs;
    [SerializeField] RectTransform tabContainer;
    [SerializeField] RectTransform currentTabContainer;
    [SerializeField] RectTransform container;
    [SerializeField] RecipeGroupView recipeGroupViewPrefab;
    
    Modes mode;
    /// <summary>
    /// Team slot given to BeginReplace, read only in TeamMemberReplace mode.
    /// </summary>
    int slotIndex;
    /// <summary>
    /// Filled in Start in recipe group order, followed by one view for the null group.
    /// </summary>
    List<RecipeGroupView> recipeGroupViews;

    protected void Awake()
    {
        Register();

        recipeGroupViews = new List<RecipeGroupView>();
    }

    protected void Start()
    {
        // The loop runs once past the group count, and the extra pass builds the view with a null
        // group. For example, 3 groups give 4 views, the last one named with "ViewAll".
        for (int i = 0; i < Shopdex.Main.RecipeGroups.Length + 1; ++i)
        {
            RecipeGroup recipeGroup;
            if (i < Shopdex.Main.RecipeGroups.Length)
            {
                recipeGroup = Shopdex.Main.RecipeGroups[i];
            }
            else
            {
                recipeGroup = null;
            }

            var recipeGroupView = Instantiate(recipeGroupViewPrefab);
            recipeGroupViews.Add(recipeGroupView);
            recipeGroupView.name = recipeGroupViewPrefab.name + " (" + (recipeGroup == null ? "ViewAll" : recipeGroup.name) + ")";
            recipeGroupView.Init(recipeGroup);
            Hierarchy.ChangeParent(recipeGroupView, container, false);
        }

        for (int i = 0; i < tabs.Length; ++i)
        {
            var tab = tabs[i];
            var recipeGroupTab = tab.GetComponent<RecipeGroupTab>();
            if (recipeGroupTab != null)
            {
                // A tab without a recipe group shows all groups and is selected first.
                if (recipeGroupTab.RecipeGroup == null)
                {
                    ((Tab.IResponder)this).OnClicked(tab);
                }
            }
        }
    }

    /// <summary>
    /// Unloads the portraits of every character in the catalog, not only those shown, each time the
    /// dialog is disabled.
    /// </summary>
    protected void OnDisable()
    {
        // Clean-up.
        var characters = Shopdex.Main.Characters;
        for (int i = 0; i < characters.Length; ++i)
        {
            var character = characters[i];
            character.UnloadPortraits();
        }
    }

    /// <summary>
    /// Sets the target slot for the next pick; the mode stays until another Begin call changes it.
    /// </summary>
    public void BeginReplace(int slotIndex)
    {
        mode = Modes.TeamMemberReplace;
        this.slotIndex = slotIndex;
    }

    public void BeginShowcase()
    {
        mode = Modes.Showcase;
    }

    /// <summary>
    /// Finds the picked character's current slot, or -1. If slotIndex is at or past MemberCount,
    /// the character is appended, but only when it is not already on the team and the team is below
    /// MemberLimit. Otherwise nothing changes. Inside the team, a character already in a different
    /// slot swaps places with the target; otherwise it replaces the target. For example, with team
    /// [A,B,C] and slot 0, picking C gives [C,B,A] and picking D gives [D,B,C].
    /// </summary>
    void ReplaceTeamMember(int slotIndex, Character character)
    {
        // find to see if we're a team member
        int sourceSlotIndex = -1;
        for (int i = 0; i < Team.Shared.MemberCount; ++i)
        {
            if (Team.Shared.GetMember(i) == character)
            {
                sourceSlotIndex = i;
                break;
            }
        }

        if (slotIndex >= Team.Shared.MemberCount)
        {
            if (Team.Shared.Contains(character))
            {
            }
            else if (Team.Shared.MemberCount < Team.Shared.MemberLimit)
            {
                Team.Shared.AddMember(character);
            }
        }
        else
        {
            if (sourceSlotIndex >= 0 && sourceSlotIndex != slotIndex)
            {
                Team.Shared.SwapMembers(slotIndex, sourceSlotIndex);
            }
            else
            {
                // Reached when the character is not on the team or already sits in the target
                // slot, in which case it replaces itself.
                Team.Shared.ReplaceMember(Mathf.Min(slotIndex, Team.Shared.MemberCount), character);    
            }
        }
    }                           

    /// <summary>
    /// Unlike the footer buttons, these open the jar page and the scan dialog without the tutorial
    /// and camera-permission checks.
    /// </summary>
    public void OnBuyBlindJarClicked()
    {
        Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Jars);
    }

    public void OnScanClicked()
    {
        Singleton<MenuController>.Shared.Show(Singleton<ScanDialog>.Shared);
    }
}
