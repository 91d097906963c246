/*
 * Runs the avatar editor panel of the profile screen. It builds one tab toggle per
 * AvatarEditorTabUIMapper found in the UI mapper database and one toggle per available preset. For
 * the selected tab it builds one setting group per category, filled from two pools of setting
 * items. A pick from a group or a preset goes through ChangeSetting or ChangePreset, which stores
 * indices in avatarContent (or in avatarPresetContent for presets that cannot be edited), forwards
 * the change to the avatar customization service, and marks the panel dirty so Refresh redraws
 * tabs, titles and buttons. DoPostLoad must finish before the first show, and PreUnload undoes it.
 * A customization session is opened when showing begins and closed when hiding ends.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ProfileScreenAvatarEditorPanel : UIPanel, IAvatarEditorWindow, ProfileScreen.IPanel, ProfileOverviewPanel.IAvatarDataProvider
    {
        /// <summary>
        /// Number of color setting items DoPostLoad pre-creates in the color pool before the panel
        /// is used.
        /// </summary>
        public const int ReservedColorSettingItemsCount = 24;
        /// <summary>
        /// Number of common setting items DoPostLoad pre-creates in the common pool;
        /// RandomizeAvatarItems also uses it as the starting capacity of its shared index list.
        /// </summary>
        public const int ReservedCommonSettingItemsCount = 32;
        /// <summary>
        /// Gates the shuffle feature. With false, DoPostLoad hides the shuffle button and makes it
        /// non-interactive, and Load and Unload skip building or clearing the category list that
        /// randomization walks.
        /// </summary>
        private static readonly bool EnableShuffleButton = false;

        #region Serialized Private Variables

        /// <summary>
        /// DoPostLoad hides this image's parent and aligns the parent's Title and Description
        /// siblings with the hidden element's left offset.
        /// </summary>
        [Header("Header")]
        [SerializeField]
        private UIAbstractImage avatarImage;

        [Header("Avatar Editor Buttons")]
        [SerializeField]
        private UIButton saveButton;
        [SerializeField]
        private UIButton resetButton;
        [SerializeField]
        private UIButton shuffleButton;
        /// <summary>
        /// DoPostLoad forces this on and hides it. Its state goes into every setting group bind,
        /// and switching it rebuilds the current tab.
        /// </summary>
        [SerializeField]
        private UIToggle unlockedOnlyToggle;

        /// <summary>
        /// Receives one reserved tab toggle per tab mapper; the toggle order matches tabUIMappers.
        /// </summary>
        [Header("Avatar Setting Tabs")]
        [SerializeField]
        private UITransform tabsTable;
        [SerializeField]
        private Transform tabTogglePrefab;

        /// <summary>
        /// Holds one group per category of the selected tab; groups are reserved from
        /// settingGroupPrefab and rebound each time ChangeTab opens a tab.
        /// </summary>
        [Header("Avatar Setting Groups")]
        [SerializeField]
        private UIShowable settingGroupShowable;
        [SerializeField]
        private UITransform settingGroupsTable;
        [SerializeField]
        private Transform settingGroupPrefab;

        /// <summary>
        /// Color and common items come from separate pools; each pool is loaded from its container
        /// and sample in DoPostLoad.
        /// </summary>
        [Header("Avatar Setting Items")]
        [SerializeField]
        private UITransform commonSettingItemsPoolContainer;
        [SerializeField]
        private AvatarEditorSettingItem commonSettingItemSample;
        [SerializeField]
        private UITransform colorSettingItemsPoolContainer;
        [SerializeField]
        private AvatarEditorSettingItem colorSettingItemSample;

        /// <summary>
        /// Preset browsing UI, open while selectedTabIndex is -1; presetTitle shows a fixed text or
        /// the checked preset's title.
        /// </summary>
        [Header("Presets")]
        [SerializeField]
        private UIToggle presetsToggle;
        [SerializeField]
        private UIShowable presetGroupShowable;
        [SerializeField]
        private UITransform presetTable;
        [SerializeField]
        private Transform presetPrefab;
        [SerializeField]
        private UILabel presetTitle;

        /// <summary>
        /// Connection controls, shown only in the first-time flow while presets are browsed, and
        /// hidden whenever the OpenDev command-line flag is set.
        /// </summary>
        [Header("FTUX and G2G")]
        [SerializeField]
        private UITransform g2gGroup;
        [SerializeField]
        private UIButton connectToG2GButton;
        [SerializeField]
        private UILabel connectedToG2GLabel;
        [SerializeField]
        private UIButton debugDisconnectFromG2GButton;

        #endregion

        #region Private Variables

        /// <summary>
        /// Given by DoPostLoad; bound to avatarId on every show and unbound on every hide.
        /// </summary>
        private IAvatarPreview avatarEditorPreview;
        /// <summary>
        /// Fetched from Services on first need by BindAvatarCustomizationServiceIfNecessary and set
        /// back to null in PreUnload.
        /// </summary>
        private IAvatarCustomizationService avatarCustomizationService;
        /// <summary>
        /// Handle of the open customization session; Allocated tells whether one is open, and
        /// OnEndHide frees it.
        /// </summary>
        private AvatarId avatarId = new AvatarId();

        /// <summary>
        /// Avatar being edited, held as indices into the AvatarManager definition arrays and kept
        /// in step with the service by UpdateSetting, ChangePreset and RevertChanges.
        /// </summary>
        private Cyrotor.Mercury.Avatar.AvatarManager.AvatarContent avatarContent = new Cyrotor.Mercury.Avatar.AvatarManager.AvatarContent();
        // This is used to store the status and the parts of the non-editable preset (that would be otherwise overwritten by avatarContent).
        private Cyrotor.Mercury.Avatar.AvatarManager.AvatarContent avatarPresetContent = new Cyrotor.Mercury.Avatar.AvatarManager.AvatarContent();

        /// <summary>
        /// Created by DoPostLoad in tab order; CurrentTabToggle indexes it with selectedTabIndex.
        /// </summary>
        private AvatarEditorTabToggle[] tabToggles;
        /// <summary>
        /// Sorted once in DoPostLoad; its order gives the tab index used by tabToggles, ChangeTab
        /// and RefreshAvatarEditorTabs.
        /// </summary>
        private List<AvatarEditorTabUIMapper> tabUIMappers = new List<AvatarEditorTabUIMapper>();
        private List<AvatarEditorPresetToggle> presetToggles = new List<AvatarEditorPresetToggle>();
        /// <summary>
        /// Index of the open settings tab, or -1 while the preset list is open.
        /// </summary>
        private int selectedTabIndex;
        /// <summary>
        /// Preset recorded at the last save or show, or -1 for none; RevertAvatarChanges goes back
        /// to it.
        /// </summary>
        private int savedPresetIndex = -1;
        /// <summary>
        /// Preset chosen or matched, or -1 for none; any manual setting change resets it to -1.
        /// </summary>
        private int selectedPresetIndex = -1;

        private Pool<AvatarEditorSettingItem> commonSettingItemsPool = new Pool<AvatarEditorSettingItem>();
        private Pool<AvatarEditorSettingItem> colorSettingItemsPool = new Pool<AvatarEditorSettingItem>();

        /// <summary>
        /// Item whose setting is being previewed under the mouse; cleared on show and when hiding
        /// ends.
        /// </summary>
        private AvatarEditorSettingItem hoveredSettingItem;
        /// <summary>
        /// Marks unsaved edits: Refresh enables Save and Reset with it, and RequestLeaveMenu asks
        /// to save or discard while it is set.
        /// </summary>
        private bool hasChanged;
        private bool isBrowsingPresets;
        /// <summary>
        /// True when the chosen preset cannot be edited. The preset then lives in
        /// avatarPresetContent, and the tabs are drawn non-interactive with a
        /// ContainerProprietaryPart failure.
        /// </summary>
        private bool hasNonEditablePresetSelected;

        /// <summary>
        /// Set by DoPostLoad. The profile service below is fetched only in the first-time flow, so
        /// it stays null otherwise.
        /// </summary>
        private bool isFtuxScreen;
        private IPlayerProfileService playerProfileService;

        /// <summary>
        /// Built by Load only when EnableShuffleButton is true. It holds every category except
        /// None, Description and Body.
        /// </summary>
        private List<AvatarEditorSettingCategory> allCategoriesValidForRandomization;

        #endregion

        #region ProfileScreen Protocol
		/// <summary>
		/// Implementation of <see cref="ProfileScreen.IPanel.Hide(bool)"/>
		/// </summary>
        void ProfileScreen.IPanel.Hide(bool instant)
        {
            // These three members forward the profile screen's interface calls to the UIPanel
            // behavior.
            base.Hide(instant);
        }
        /// <summary>
		/// Implementation of <see cref="ProfileScreen.IPanel.Show(bool)"/>
		/// </summary>
        void ProfileScreen.IPanel.Show(bool instant)
        {
            base.Show(instant);
        }
        /// <summary>
		/// Implementation of <see cref="ProfileScreen.IPanel.UpdateVisibility(bool, bool)"/>
		/// </summary>
       void ProfileScreen.IPanel.UpdateVisibility(bool value, bool instant)
        {
            base.UpdateVisibility(value, instant);
        }
        #endregion

        #region AvatarEditorLogic
		/// <summary>
		/// Implementation of <see cref="IAvatarEditorWindow.RequestLeaveMenu(out Action, out Action)"/>
		/// </summary>
        public bool RequestLeaveMenu(out Action saveCallback, out Action discardCallback)
        {
            // With unsaved edits, the caller must not leave yet and gets the save and discard
            // actions to offer. With none, leaving is allowed and both callbacks are null.
            if (hasChanged)
            {
                saveCallback = SaveEditedAvatar;
                discardCallback = RevertAvatarChanges;
                return false;
            }

            saveCallback = null;
            discardCallback = null;
            return true;
        }

        public event Action OnAvatarSave;

        /// <summary>
        /// Reserves one child per tab mapper under parentContainer. Each toggle is bound either as
        /// a clickable tab wired back to this panel or as read-only information. The returned array
        /// is indexed like tabUIMappers and must be kept for refresh and unbind.
        /// </summary>
        public AvatarEditorTabToggle[] CreateAndBindAvatarEditorTabs(UITransform parentContainer, bool isToggle, bool stamped)
        {
            int tabCount = this.tabUIMappers.Count;
            parentContainer.ReserveChildren(tabCount, this.tabTogglePrefab, "Item");

            // Indexing up to tabCount assumes the reserved children are the AvatarEditorTabToggle
            // components found under the container, in tab order.
            AvatarEditorTabToggle[] tabsArray = parentContainer.GetComponentsInChildren<AvatarEditorTabToggle>();

            if (isToggle)
            {
                for (int i = 0; i < tabCount; i++)
                {
                    tabsArray[i].BindAsToggle(this, tabUIMappers[i], i, stamped);
                }
            }
            else
            {
                for (int i = 0; i < tabCount; i++)
                {
                    tabsArray[i].BindAsInformation(tabUIMappers[i]);
                }
            }

            return tabsArray;
        }

        /// <summary>
        /// Unbinds every toggle in the given array; the array itself is left to the caller.
        /// </summary>
        public void UnbindAvatarEditorTabs(AvatarEditorTabToggle[] tabsArray)
        {
            int tabCount = tabsArray.Length;
            for (int i = 0; i < tabCount; i++)
            {
                tabsArray[i].Unbind();
            }
        }

        /// <summary>
        /// For each tab, applies interactivity and failure flags, then scans the tab's categories
        /// in order to show at most one color and one other setting on its toggle.
        /// </summary>
        public void RefreshAvatarEditorTabs(AvatarEditorTabToggle[] tabsArray, bool interactivity, UIFailureFlags failures = UIFailureFlags.None)
        {
            // Variables that should be set in the second loop of 'i'.
            DatatableElementWithByteKey definition = null;
            AvatarColorDefinition colorDefinition = null;
            int tabCount = this.tabUIMappers.Count;

            for (int tabIndex = 0; tabIndex < tabCount; tabIndex++)
            {
                AvatarEditorTabToggle tabToggle = tabsArray[tabIndex];
                tabToggle.RefreshInteractivity(interactivity, failures);

                definition = null;
                colorDefinition = null;
                
                int categoryCount = this.tabUIMappers[tabIndex].Categories.Length;
                for (int categoryIndex = 0; categoryIndex < categoryCount; categoryIndex++)
                {
                    // Stops once both are found. Example: categories [ColorSkin, Body, ColorEyes]
                    // apply the skin color, then the body, then break before ColorEyes.
                    if (colorDefinition != null && definition != null)
                        break;

                    DatatableElementWithByteKey tabDefinition =
                        this.GetSelectedSettingByCategory(this.tabUIMappers[tabIndex].Categories[categoryIndex]);

                    // Only the first color takes the color path. A later color category falls to
                    // the setting path if no setting was found yet, so [ColorSkin, ColorEyes]
                    // sends eyes through ApplyAvatarSetting.
                    if (colorDefinition == null) {
                        colorDefinition = tabDefinition as AvatarColorDefinition;

                        if (colorDefinition != null)
                        {
                            tabToggle.ApplyAvatarColor(colorDefinition);
                            continue;
                        }
                    }

                    if (definition == null)
                    {
                        definition = tabDefinition;
                        tabToggle.ApplyAvatarSetting(definition);
                    }
                }
            }
        }

        /// <summary>
        /// Closes whatever is open, using the old selectedTabIndex, then opens the preset list for
        /// -1 or the settings tab at tabIndex. Passing the current index closes and rebuilds that
        /// same tab, which is how other methods refresh the groups.
        /// </summary>
        public void ChangeTab(int tabIndex, bool instant = false)
        {
            this.isBrowsingPresets = tabIndex == -1;

            // Closing a settings tab hides its panel and unbinds each group, which also removes
            // the group's hover handler.
            if (this.selectedTabIndex == -1)
            {
                presetsToggle.State = false;
                presetGroupShowable.Hide(true);
            }
            else
            {
                // CurrentTabToggle still points at the old tab here, because selectedTabIndex is
                // only updated below.
                this.CurrentTabToggle.Toggle.State = false;
                settingGroupShowable.Hide(true);
                settingGroupsTable.HideChildren<AvatarEditorSettingItemGroup>(UnbindSettingGroup);
            }

            this.selectedTabIndex = tabIndex;
            if (this.isBrowsingPresets)
            {
                presetsToggle.State = true;
                presetGroupShowable.Show(instant);
            }
            else
            {
                // One group is reserved and bound per category, in the mapper's order;
                // BindSettingGroup hides groups that have nothing available.
                AvatarEditorSettingCategory[] categories = this.tabUIMappers[tabIndex].Categories;
                settingGroupsTable.ReserveChildren(categories.Length, settingGroupPrefab, "Item");
                settingGroupsTable.RefreshChildren<AvatarEditorSettingItemGroup, AvatarEditorSettingCategory>(categories, BindSettingGroup);

                // Keep this after the child refreshing loop for the power optimization of matches.
                this.CurrentTabToggle.Toggle.State = true;
                settingGroupShowable.Show(instant);
            }

            // Marks the panel for a Refresh pass, which redraws titles, tabs and the Save and
            // Reset buttons.
            base.Dirtyfy();
        }

        /// <summary>
        /// Applies the preset at this position in AvatarManager.AvatarPresets through the service
        /// and counts it as an unsaved change. RevertAvatarChanges reuses this and clears
        /// hasChanged afterwards.
        /// </summary>
        public void ChangePreset(int index, bool instant = false)
        {
            this.selectedPresetIndex = index;
            this.hasChanged = true;

            AvatarPreset preset = AvatarManager.AvatarPresets[this.selectedPresetIndex].AvatarPreset;

            // A non-editable preset is written into avatarPresetContent, so avatarContent keeps
            // the last editable state; GetSelectedSettingByCategory reads the preset copy while
            // presets are browsed.
            this.hasNonEditablePresetSelected = !preset.Editable;
            if (this.hasNonEditablePresetSelected)
            {
                avatarCustomizationService.ApplyAvatarPreset(preset, ref avatarPresetContent);
            }
            else
            {
                avatarCustomizationService.ApplyAvatarPreset(preset, ref avatarContent);
            }

            base.Dirtyfy();
        }

        /// <summary>
        /// UI entry point for a picked setting. Unlike UpdateSetting, it records an unsaved change
        /// and drops the preset selection.
        /// </summary>
        public void ChangeSetting(DatatableElementWithByteKey settingDefinition)
        {
            UpdateSetting(settingDefinition);
            this.hasChanged = true;

            // If the avatar has changed, the present preset might be unselected.
            this.selectedPresetIndex = -1;
        }

        /// <summary>
        /// Takes an item from the color or the common pool and moves it under parent. A null result
        /// is returned without reparenting.
        /// </summary>
        public AvatarEditorSettingItem GetOrCreateSettingItem(bool isColor, UITransform parent)
        {
            AvatarEditorSettingItem settingItem = isColor ? colorSettingItemsPool.GetOrCreateItem(false) : commonSettingItemsPool.GetOrCreateItem(false);;

            if (settingItem != null)
                settingItem.transform.parent = parent.transform;

            return settingItem;
        }

        /// <summary>
        /// Returns the item to the pool that matches its IsColor flag, then reparents it under the
        /// color pool's root transform.
        /// </summary>
        public void ReleaseSettingItem(AvatarEditorSettingItem settingItem)
        {
            if (settingItem.IsColor)
                colorSettingItemsPool.ReleaseItem(settingItem);
            else
                commonSettingItemsPool.ReleaseItem(settingItem);

            // Hide it
            settingItem.transform.parent = colorSettingItemsPool.RootTransform;
        }

        /// <summary>
        /// Fetches the service on first use and opens a customization session either when the
        /// service was just fetched or when editing needs a session and none is allocated.
        /// </summary>
        public void BindAvatarCustomizationServiceIfNecessary(bool isEditingAvatar)
        {
            bool wasBound = this.avatarCustomizationService != null;
            if (!wasBound)
            {
                this.avatarCustomizationService = Services.GetService<IAvatarCustomizationService>();
            }

            // Cases: first call with false opens a session only to fill avatarContent and stops it
            // right away. First call with true opens and keeps it. Later calls with true open one
            // only if avatarId is not allocated. Later calls with false do nothing.
            bool mustStartCustomization = !wasBound || (isEditingAvatar && !this.avatarId.Allocated);
            bool mustStopCustomization = mustStartCustomization && !isEditingAvatar;
            if (mustStartCustomization)
            {
                this.avatarId = this.avatarCustomizationService.StartAvatarCustomization();
                this.avatarCustomizationService.FillAvatarContent(ref this.avatarContent);
                if (isEditingAvatar)
                {
                    // Both content copies start from the service's current avatar. The matching
                    // step then tries to find which preset, if any, this avatar equals.
                    this.avatarCustomizationService.FillAvatarContent(ref this.avatarPresetContent);
                    this.CheckIfAnyPresetIsSelected();
                }
            }

            if (mustStopCustomization)
            {
                this.avatarCustomizationService.StopAvatarCustomization();
                this.avatarId.Free();
            }
        }
        #endregion

        /// <summary>
		/// Loads all the Avatar Editor.
		/// </summary>
        internal IEnumerator DoPostLoad(IAvatarPreview avatarEditorPreview, bool isFtux = false)
        {
            // Coroutine that must finish before the panel is shown. In the first-time flow it
            // waits until the player profile service is bound, because Refresh later reads its
            // connection status.
            this.isFtuxScreen = isFtux;
            this.avatarEditorPreview = avatarEditorPreview;

            if (this.isFtuxScreen)
            {
                yield return Services.DoWaitForBindService<IPlayerProfileService>((service) => this.playerProfileService = service);
            }

            IDatabase<UIMapper> uiMappers = Databases.GetDatabase<UIMapper>();

            // Keeps only the AvatarEditorTabUIMapper entries of the mapper database; after
            // sorting, this order defines every tab index.
            this.tabUIMappers.Clear();
            foreach (UIMapper uiMapper in uiMappers)
            {
                if (uiMapper is AvatarEditorTabUIMapper)
                    this.tabUIMappers.Add((AvatarEditorTabUIMapper)uiMapper);
            }
            this.tabUIMappers.Sort();
            // Tabs are stamped with the profile screen tag except in the first-time flow.
            this.tabToggles = this.CreateAndBindAvatarEditorTabs(this.tabsTable, true, !this.isFtuxScreen);

            // BindPreset refills presetToggles, one entry per preset, in the order of
            // AvatarManager.AvatarPresets.
            this.presetToggles.Clear();
            this.presetTable.ReserveChildren(AvatarManager.AvatarPresets.Count, this.presetPrefab, "PresetItemToggle");
            this.presetTable.RefreshChildren<AvatarEditorPresetToggle, AvatarManager.AvailableAvatarPreset>(AvatarManager.AvatarPresets, this.BindPreset);

            // Each pool is loaded from its container and sample, then pre-filled with its reserved
            // count; the coroutine waits for each reservation to finish.
            this.commonSettingItemsPool.Load(this.commonSettingItemsPoolContainer, this.commonSettingItemSample);
            yield return this.commonSettingItemsPool.DoReserveItems(ProfileScreenAvatarEditorPanel.ReservedCommonSettingItemsCount);

            this.colorSettingItemsPool.Load(this.colorSettingItemsPoolContainer, this.colorSettingItemSample);
            yield return this.colorSettingItemsPool.DoReserveItems(ProfileScreenAvatarEditorPanel.ReservedColorSettingItemsCount);

            this.resetButton.LeftClick += this.ResetButton_LeftClick;
            this.saveButton.LeftClick += this.SaveButton_LeftClick;
            this.shuffleButton.LeftClick += this.ShuffleButton_LeftClick;

            // The connection buttons are hooked only in the first-time flow. PreUnload removes
            // them under the same flag, so isFtuxScreen must not change in between.
            if (this.isFtuxScreen)
            {
                this.connectToG2GButton.LeftClick += this.ConnectToG2GButton_LeftClick;
                this.debugDisconnectFromG2GButton.LeftClick += this.DebugDisconnectButton_LeftClick;
            }

            this.presetsToggle.Switch += this.PresetsToggle_Switch;

            this.shuffleButton.UITransform.VisibleSelf = EnableShuffleButton;
            this.shuffleButton.UITransform.InteractiveSelf = EnableShuffleButton;

            // Unlocked-only filtering is set on and its toggle is hidden, so setting groups are
            // bound with the state true.
            this.unlockedOnlyToggle.State = true;
            this.unlockedOnlyToggle.UITransform.VisibleSelf = false;
            this.unlockedOnlyToggle.Switch += this.UnlockedOnlyToggle_Switch;

            // Stamp tags tie these elements to the profile screen; PreUnload clears them whether
            // or not they were added.
            if (!isFtuxScreen)
            {
                this.Stamp.AddTag(ProfileScreen.StampTag);
                this.settingGroupShowable.Stamp.AddTag(ProfileScreen.StampTag);
                this.saveButton.Stamp.AddTag(ProfileScreen.StampTag);
                this.resetButton.Stamp.AddTag(ProfileScreen.StampTag);
                this.presetsToggle.Stamp.AddTag(ProfileScreen.StampTag);
                this.presetGroupShowable.Stamp.AddTag(ProfileScreen.StampTag);
            }

            // The parent of the avatar image is hidden, and its Title and Description siblings are
            // re-anchored so their left edges start at that hidden element's Left offset.
            UITransform child = this.avatarImage.UITransform.Parent;
            child.VisibleSelf = false;
            UITransform parent = child.UITransform.Parent;

            for (int i = 0; i < parent.Children.Count; i++)
            {
                UITransform transform = parent.Children.Data[i];
                if (transform.name == "Title" || transform.name == "Description")
                {
                    transform.LeftAnchor = transform.LeftAnchor.SetOffset(child.Left);
                }
            }
        }

        /// <summary>
        /// Undoes DoPostLoad: it clears tags, removes button and toggle handlers, unloads both
        /// pools, unbinds tabs and presets, and drops the service references. The customization
        /// session is closed in OnEndHide, not here.
        /// </summary>
        internal void PreUnload()
        {
            // Clear stamp tags
            this.Stamp.ClearTags();
            this.settingGroupShowable.Stamp.ClearTags();
            this.saveButton.Stamp.ClearTags();
            this.resetButton.Stamp.ClearTags();
            this.presetsToggle.Stamp.ClearTags();
            this.presetGroupShowable.Stamp.ClearTags();

            // Deregistration events of panels
            this.presetsToggle.Switch -= this.PresetsToggle_Switch;

            this.saveButton.LeftClick -= this.SaveButton_LeftClick;
            this.resetButton.LeftClick -= this.ResetButton_LeftClick;
            this.shuffleButton.LeftClick -= this.ShuffleButton_LeftClick;
            if(isFtuxScreen)
            {
                this.connectToG2GButton.LeftClick -= this.ConnectToG2GButton_LeftClick;
                this.debugDisconnectFromG2GButton.LeftClick -= this.DebugDisconnectButton_LeftClick;
            }
            this.colorSettingItemsPool.Unload();
            this.commonSettingItemsPool.Unload();

            this.UnbindAvatarEditorTabs(this.tabToggles);
            this.tabToggles = null;

            // HideChildren calls UnbindPreset for each toggle, and that also removes the toggle
            // from presetToggles; Clear then empties whatever remains.
            this.presetTable.HideChildren<AvatarEditorPresetToggle>(this.UnbindPreset);
            this.presetToggles.Clear();

            // Destroys references
            this.tabUIMappers.Clear();

            this.avatarCustomizationService = null;
            this.playerProfileService = null;
        }

        /// <summary>
		/// Overrides <see cref="UIComponent.Load"/>
		/// </summary>
        protected override void Load()
        {
            // With the shuffle feature on, every category of the enum goes into the randomization
            // list except None, Description and Body; RandomizeAvatarItems handles Body separately
            // through its randomizeBody flag.
            base.Load();

            if (EnableShuffleButton)
            {
                AvatarEditorSettingCategory[] categories = System.Enum.GetValues(typeof(AvatarEditorSettingCategory)) as AvatarEditorSettingCategory[];
                int categoryCount = categories.Length;
                this.allCategoriesValidForRandomization = new List<AvatarEditorSettingCategory>(categoryCount);
                for (int i = 0; i < categoryCount; i++)
                {
                    if (categories[i] != AvatarEditorSettingCategory.None &&
                        categories[i] != AvatarEditorSettingCategory.Description &&
                        categories[i] != AvatarEditorSettingCategory.Body
                        )
                        this.allCategoriesValidForRandomization.Add(categories[i]);
                }
            }
        }

        /// <summary>
		/// Overrides <see cref="UIComponent.Unload"/>
		/// </summary>
        protected override void Unload()
        {
            // Drops the randomization list only when Load built it.
            if (EnableShuffleButton)
            {
                this.allCategoriesValidForRandomization = null;
            }

            base.Unload();
        }

        /// <summary>
		/// Overrides <see cref="UIPanel.Refresh"/>
		/// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            // While browsing, the title first gets the choose-preset text; RefreshPresetToggles
            // then replaces it with the checked preset's title if a visible toggle is selected.
            if (this.isBrowsingPresets)
            {
                presetTitle.Text = "%AvatarEditorCustomPresetLabelChoosePresetTitle";
                this.RefreshPresetToggles();
            }
            else
            {
                presetTitle.Text = "%AvatarEditorCustomPresetLabelCustomizeAvatarTitle";
            }

            // While a non-editable preset is selected, tabs are non-interactive and carry
            // ContainerProprietaryPart.
            UIFailureFlags tabFailure = this.hasNonEditablePresetSelected ? UIFailureFlags.ContainerProprietaryPart : UIFailureFlags.None;
            this.RefreshAvatarEditorTabs(this.tabToggles, !this.hasNonEditablePresetSelected, tabFailure);

            // Save and Reset are enabled only while there are unsaved edits.
            this.resetButton.UITransform.InteractiveSelf = this.hasChanged;
            this.saveButton.UITransform.InteractiveSelf = this.hasChanged;
            
            // The connection group shows only in the first-time flow while presets are browsed,
            // and the OpenDev command-line flag always hides it.
            bool showG2GVisual = this.isFtuxScreen && this.isBrowsingPresets;
            if (Application.CommandLineArguments.OpenDev)
                showG2GVisual = false;

            this.g2gGroup.VisibleSelf = showG2GVisual;

            if(showG2GVisual)
            {
                // Only reached in the first-time flow, where DoPostLoad bound
                // playerProfileService. The debug disconnect button additionally needs a
                // connection and a Version.Accessibility not above 0.
                bool isConnectedToG2G = this.playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connected;
                this.connectToG2GButton.UITransform.VisibleSelf = !isConnectedToG2G;
                this.connectedToG2GLabel.UITransform.VisibleSelf = isConnectedToG2G;

                this.debugDisconnectFromG2GButton.UITransform.VisibleSelf = isConnectedToG2G && !(Cyrotor.Framework.Application.Version.Accessibility > 0);
            }

            // Pushes the preset list down by the connection group's height while that group is
            // visible and removes the margin otherwise.
            this.presetGroupShowable.UITransform.TopAnchor = this.presetGroupShowable.UITransform.TopAnchor.SetMargin(showG2GVisual ? this.g2gGroup.Height : 0);
        }

        /// <summary>
		/// Overrides <see cref="UIComponent.OnBeginShow(bool)"/>
		/// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // Initializing the service here only matters if it's unbinded AND we are editing avatars. Otherwise, we might be unnecessarily binding the AvatarCustomizationService.
            this.BindAvatarCustomizationServiceIfNecessary(isEditingAvatar: true);

            // The current preset becomes the one Reset returns to; a -1 selection keeps the
            // earlier savedPresetIndex.
            if (this.selectedPresetIndex >= 0)
                this.savedPresetIndex = this.selectedPresetIndex;

            // The preview is bound to the session handle opened just above.
            this.avatarEditorPreview.Bind(ref this.avatarId);

            UIFailureFlags tabFailure = this.hasNonEditablePresetSelected ? UIFailureFlags.ContainerProprietaryPart : UIFailureFlags.None;
            this.RefreshAvatarEditorTabs(this.tabToggles, !this.hasNonEditablePresetSelected, tabFailure);

            // Every show starts with no unsaved edits and no hover preview, so Save and Reset
            // start disabled.
            this.hoveredSettingItem = null;
            this.hasChanged = false;

            AudioUtils.SendAudioEvent(Audio.AudioEvents.LightMixWindowEntered);

            // Reset tab
            this.ChangeTab(-1, true);
            this.avatarEditorPreview.Show(instant);

            // Profile events only request a redraw; they are attached on each show and detached in
            // OnBeginHide.
            if (this.playerProfileService != null)
            {
                this.playerProfileService.PlayerPersonaGot += PlayerProfileService_ProfileUpdated;
                this.playerProfileService.ConnexionUpdated += PlayerProfileService_ConnexionUpdated;
            }

            base.Dirtyfy();
        }
        

        /// <summary>
		/// Overrides <see cref="UIComponent.OnBeginHide(bool)"/>
		/// </summary>
        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            if (this.playerProfileService != null)
            {
                this.playerProfileService.PlayerPersonaGot -= PlayerProfileService_ProfileUpdated;
                this.playerProfileService.ConnexionUpdated -= PlayerProfileService_ConnexionUpdated;
            }

            // The preview is hidden and unbound here, before OnEndHide stops the session it was
            // bound to.
            this.avatarEditorPreview.Hide(instant);
            this.avatarEditorPreview.Unbind();

            Cyrotor.Mercury.UI.Helpers.AudioUtils.SendAudioEvent(Cyrotor.Mercury.Audio.AudioEvents.LightMixWindowLeft);
        }

        /// <summary>
		/// Overrides <see cref="UIComponent.OnEndHide(bool)"/>
		/// </summary>
        protected override void OnEndHide(bool instant)
        {
            // Closes the session opened on show. Because avatarId is then no longer allocated, the
            // next show opens a new one.
            if (this.avatarId.Allocated)
            {
                avatarCustomizationService.StopAvatarCustomization();
                this.avatarId.Free();
            }

            hoveredSettingItem = null;

            base.OnEndHide(instant);
        }

        /// <summary>
        /// Updates a setting without panel's state machine logic.
        /// </summary>
        private void UpdateSetting(DatatableElementWithByteKey settingDefinition)
        {
            // Dispatches on the runtime type of the definition. Its position in the matching
            // AvatarManager array is stored in avatarContent and sent to the service.
            // Array.IndexOf gives -1 for a definition that is not in the array, and that -1 is
            // passed on as is.
            AvatarBodyDefinition bodyDefinition = settingDefinition as AvatarBodyDefinition;
            if (bodyDefinition != null)
            {
                // A body change makes the service refill the whole content, then rebuilds the
                // current tab so its groups show the refilled selections.
                int index = Array.IndexOf(AvatarManager.AvatarBodyDefinitions, bodyDefinition);
                this.avatarCustomizationService.ChangeBody(index);
                this.avatarCustomizationService.FillAvatarContent(ref this.avatarContent);

                this.ChangeTab(this.selectedTabIndex, true);
            }
            else
            {
                AvatarPersonalityDefinition personalityDefinition = settingDefinition as AvatarPersonalityDefinition;
                if (personalityDefinition != null)
                {
                    int index = Array.IndexOf(AvatarManager.AvatarPersonalityDefinitions, personalityDefinition);
                    this.avatarContent.Personality = index;

                    this.avatarCustomizationService.ChangePersonality(index);
                }
                else
                {
                    AvatarMorphDefinition morphDefinition = settingDefinition as AvatarMorphDefinition;
                    if (morphDefinition != null)
                    {
                        // Morph indices are per slot: the definition is looked up in the sub-array
                        // for its DepictionMorph, and that index is stored for that slot.
                        int index = Array.IndexOf(AvatarManager.AvatarPerMorphDefinitions[(int)morphDefinition.DepictionMorph], morphDefinition);
                        this.avatarContent.SetMorph(morphDefinition.DepictionMorph, index);

                        this.avatarCustomizationService.ChangeMorph(index, morphDefinition.DepictionMorph);
                    }
                    else
                    {
                        AvatarBeardMorphDefinition beardMorphDefinition = settingDefinition as AvatarBeardMorphDefinition;
                        if (beardMorphDefinition != null)
                        {
                            int index = Array.IndexOf(AvatarManager.AvatarBeardMorphDefinitions, beardMorphDefinition);
                            this.avatarContent.BeardMorphIndex = index;

                            this.avatarCustomizationService.ChangeBeardMorph(index);
                        }
                        else
                        {
                            AvatarFragmentDefinition fragmentDefinition = settingDefinition as AvatarFragmentDefinition;
                            if (fragmentDefinition != null)
                            {
                                int index = Array.IndexOf(AvatarManager.AvatarFragmentDefinitions, fragmentDefinition);
                                // Fragments and colors store the index in the slot named by the
                                // definition, while the service receives only the index.
                                this.avatarContent.SetFragment(fragmentDefinition.AvatarFragmentSlot, index);

                                this.avatarCustomizationService.ChangeFragment(index);
                            }
                            else
                            {
                                AvatarColorDefinition colorDefinition = settingDefinition as AvatarColorDefinition;
                                if (colorDefinition != null)
                                {
                                    int index = Array.IndexOf(AvatarManager.AvatarColorDefinitions, colorDefinition);
                                    this.avatarContent.SetColor(colorDefinition.AvatarColorSlot, index);

                                    this.avatarCustomizationService.ChangeColor(index);
                                }
                                else
                                {
                                    // Any other type, or null, is only logged; the content is left
                                    // unchanged, but the panel is still marked dirty below.
                                    Diagnostics.LogError("The setting {0} has an unknown definition.", settingDefinition != null ? settingDefinition.Name.ToString() : "null");
                                }
                            }
                        }
                    }
                }
            }

            this.Dirtyfy();
        }

        /// <summary>
        /// Checks the visible toggle whose Index equals selectedPresetIndex and unchecks the other
        /// visible ones; hidden toggles are left as they are.
        /// </summary>
        private void RefreshPresetToggles()
        {
            int presetCount = presetToggles.Count;
            for (int i = 0; i < presetCount; i++)
            {
                AvatarEditorPresetToggle presetToggle = presetToggles[i];
                if (presetToggle.UITransform.VisibleSelf)
                {
                    bool isChecked = this.selectedPresetIndex == presetToggle.Index;
                    presetToggle.Toggle.State = isChecked;

                    if (isChecked)
                        presetTitle.Text = presetToggle.Title;
                }
            }
        }

        #region Bind / Unbind UI Components

        /// <summary>
        /// Called once per preset by RefreshChildren with its position. Presets are stamped except
        /// in the first-time flow, and each bound toggle is tracked for RefreshPresetToggles.
        /// </summary>
        private void BindPreset(AvatarEditorPresetToggle presetToggle, AvatarManager.AvailableAvatarPreset availablePreset, int index)
        {
            presetToggle.Bind(this, ref availablePreset, index, !isFtuxScreen);
            this.presetToggles.Add(presetToggle);
        }
        private void UnbindPreset(AvatarEditorPresetToggle presetToggle)
        {
            presetToggle.Unbind();
            this.presetToggles.Remove(presetToggle);
        }

        /// <summary>
        /// Hides the group when the category has no available parts, either null or empty.
        /// Otherwise it subscribes the hover handler and binds the group with the selection read
        /// from avatarContent.
        /// </summary>
        private void BindSettingGroup(AvatarEditorSettingItemGroup settingGroup, AvatarEditorSettingCategory category, int index)
        {
            AvatarManager.AvatarPartInfo[] availableParts = GetAvailableByAvatarPartInfos(category);
            if (availableParts == null || availableParts.Length == 0)
            {
                settingGroup.UITransform.VisibleSelf = false;
                return;
            }

            settingGroup.OnItemMouseHoverStateChange += SettingItem_HoverStateChange;

            DatatableElementWithByteKey selectedSetting = GetSelectedSettingByCategory(category, ref avatarContent);
            settingGroup.Bind(GetAvailableByAvatarPartInfos(category), category, selectedSetting, index, this, !isFtuxScreen, this.unlockedOnlyToggle.State);
        }
        /// <summary>
        /// Mirrors BindSettingGroup, including for hidden groups that never subscribed the handler.
        /// </summary>
        private void UnbindSettingGroup(AvatarEditorSettingItemGroup settingGroup)
        {
            settingGroup.Unbind();
            settingGroup.OnItemMouseHoverStateChange -= SettingItem_HoverStateChange;
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Gets the setting in the given category depending on the current state of the editor.
        /// </summary>
        /// <returns>
        /// The setting of selected category of the appropriate avatar content.
        /// If the editor is editing avatars and a non editable preset is selected, returns <see cref="avatarPresetContent"/>; otherwise returns <see cref="avatarContent"/>.
        /// </returns>
        private DatatableElementWithByteKey GetSelectedSettingByCategory(AvatarEditorSettingCategory category)
        {
            // All three conditions must hold. Outside the preset list avatarContent is always
            // read, even when a non-editable preset is selected.
            if (this.isBrowsingPresets && this.selectedPresetIndex >= 0 && this.hasNonEditablePresetSelected)
            {
                return this.GetSelectedSettingByCategory(category, ref avatarPresetContent);
            }

            return this.GetSelectedSettingByCategory(category, ref avatarContent);
        }

        /// <summary>
        /// Gets the setting in the given category of the given avatar content.
        /// </summary>
        /// <returns>The setting of selected category of given AvatarManager.AvatarContent</returns>
        private DatatableElementWithByteKey GetSelectedSettingByCategory(AvatarEditorSettingCategory category, ref AvatarManager.AvatarContent avatarContent)
        {
            // Each category reads an index from the given content and returns the definition at
            // that position; morph categories first pick the per-slot sub-array. Categories
            // without a case, such as None or Description, give null.
            switch (category)
            {
                case AvatarEditorSettingCategory.Body:
                    return AvatarManager.AvatarBodyDefinitions[avatarContent.Body];
                case AvatarEditorSettingCategory.Personality:
                    return AvatarManager.AvatarPersonalityDefinitions[avatarContent.Personality];
                case AvatarEditorSettingCategory.MorphFace:
                    return AvatarManager.AvatarPerMorphDefinitions[(int)DepictionMorphSlot.NeckBase][avatarContent.MorphPerSlot[(int)DepictionMorphSlot.NeckBase]];
                case AvatarEditorSettingCategory.MorphChest:
                    return AvatarManager.AvatarPerMorphDefinitions[(int)DepictionMorphSlot.ChestTop][avatarContent.MorphPerSlot[(int)DepictionMorphSlot.ChestTop]];
                case AvatarEditorSettingCategory.MorphLegs:
                    return AvatarManager.AvatarPerMorphDefinitions[(int)DepictionMorphSlot.PelvisCenter][avatarContent.MorphPerSlot[(int)DepictionMorphSlot.PelvisCenter]];
                case AvatarEditorSettingCategory.MorphGlutes:
                    return AvatarManager.AvatarPerMorphDefinitions[(int)DepictionMorphSlot.GlutesBack][avatarContent.MorphPerSlot[(int)DepictionMorphSlot.GlutesBack]];
                case AvatarEditorSettingCategory.MorphBeard:
                    return AvatarManager.AvatarBeardMorphDefinitions[avatarContent.BeardMorphIndex];
                case AvatarEditorSettingCategory.FragmentHair:
                    return AvatarManager.AvatarFragmentDefinitions[avatarContent.FragmentPerSlot[(int)AvatarFragmentSlot.HeadHair]];
                case AvatarEditorSettingCategory.FragmentHeadRigging:
                    return AvatarManager.AvatarFragmentDefinitions[avatarContent.FragmentPerSlot[(int)AvatarFragmentSlot.HeadRigging]];
                case AvatarEditorSettingCategory.FragmentFaceRigging:
                    return AvatarManager.AvatarFragmentDefinitions[avatarContent.FragmentPerSlot[(int)AvatarFragmentSlot.FaceRigging]];
                case AvatarEditorSettingCategory.FragmentFaceScar:
                    return AvatarManager.AvatarFragmentDefinitions[avatarContent.FragmentPerSlot[(int)AvatarFragmentSlot.FaceScar]];
                case AvatarEditorSettingCategory.FragmentBeard:
                    return AvatarManager.AvatarFragmentDefinitions[avatarContent.FragmentPerSlot[(int)AvatarFragmentSlot.HeadBeard]];
                case AvatarEditorSettingCategory.ColorEyes:
                    return AvatarManager.AvatarColorDefinitions[avatarContent.ColorPerSlot[(int)AvatarColorSlots.Eyes]];
                case AvatarEditorSettingCategory.ColorSkin:
                    return AvatarManager.AvatarColorDefinitions[avatarContent.ColorPerSlot[(int)AvatarColorSlots.Skin]];
                case AvatarEditorSettingCategory.ColorHair:
                    return AvatarManager.AvatarColorDefinitions[avatarContent.ColorPerSlot[(int)AvatarColorSlots.Hair]];
                case AvatarEditorSettingCategory.ColorExtra:
                    return AvatarManager.AvatarColorDefinitions[avatarContent.ColorPerSlot[(int)AvatarColorSlots.Extra]];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the parts in AvatarManager that can be worn in an given category and can be displayed.
        /// </summary>
        /// <returns>The list of AvatarManager.AvatarPartInfo for a given category.</returns>
        private AvatarManager.AvatarPartInfo[] GetAvailableByAvatarPartInfos(AvatarEditorSettingCategory category)
        {
            // Reads the service's available elements through a ref local, so the set is used in
            // place rather than copied.
            ref AvatarManager.AvailableAvatarElements availableElements = ref avatarCustomizationService.AvatarAvailableElements;
            switch (category)
            {
                case AvatarEditorSettingCategory.Body:
                    return availableElements.AllowedBodies;
                case AvatarEditorSettingCategory.Personality:
                    return availableElements.AllowedPersonalities;
                case AvatarEditorSettingCategory.MorphFace:
                    return availableElements.AllowedMorphPerDepictionMorph[(int)DepictionMorphSlot.NeckBase];
                case AvatarEditorSettingCategory.MorphChest:
                    return availableElements.AllowedMorphPerDepictionMorph[(int)DepictionMorphSlot.ChestTop];
                case AvatarEditorSettingCategory.MorphLegs:
                    return availableElements.AllowedMorphPerDepictionMorph[(int)DepictionMorphSlot.PelvisCenter];
                case AvatarEditorSettingCategory.MorphGlutes:
                    return availableElements.AllowedMorphPerDepictionMorph[(int)DepictionMorphSlot.GlutesBack];
                case AvatarEditorSettingCategory.MorphBeard:
                    return availableElements.AllowedBeardMorph;
                case AvatarEditorSettingCategory.FragmentHair:
                    return availableElements.AllowedFragmentsPerSlot[(int)AvatarFragmentSlot.HeadHair];
                case AvatarEditorSettingCategory.FragmentHeadRigging:
                    return availableElements.AllowedFragmentsPerSlot[(int)AvatarFragmentSlot.HeadRigging];
                case AvatarEditorSettingCategory.FragmentFaceRigging:
                    return availableElements.AllowedFragmentsPerSlot[(int)AvatarFragmentSlot.FaceRigging];
                case AvatarEditorSettingCategory.FragmentFaceScar:
                    return availableElements.AllowedFragmentsPerSlot[(int)AvatarFragmentSlot.FaceScar];
                case AvatarEditorSettingCategory.FragmentBeard:
                    return availableElements.AllowedFragmentsPerSlot[(int)AvatarFragmentSlot.HeadBeard];
                case AvatarEditorSettingCategory.ColorEyes:
                    return availableElements.AllowedColorPerSlot[(int)AvatarColorSlots.Eyes];
                case AvatarEditorSettingCategory.ColorSkin:
                    return availableElements.AllowedColorPerSlot[(int)AvatarColorSlots.Skin];
                case AvatarEditorSettingCategory.ColorHair:
                    return availableElements.AllowedColorPerSlot[(int)AvatarColorSlots.Hair];
                case AvatarEditorSettingCategory.ColorExtra:
                    return availableElements.AllowedColorPerSlot[(int)AvatarColorSlots.Extra];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs only when no preset is selected. It takes the index and editability of the first
        /// preset whose body, personality, beard morph, colors, fragments and morphs all match
        /// avatarContent.
        /// </summary>
        private void CheckIfAnyPresetIsSelected()
        {
            if (this.selectedPresetIndex >= 0)
                return;

            int presetCount = AvatarManager.AvatarPresets.Count;
            for (int i = 0; i < presetCount; i++)
            {
                AvatarPreset preset = AvatarManager.AvatarPresets[i].AvatarPreset;
                // Single definitions are compared by reference with the definition at the
                // content's index; per-slot arrays go through EqualPreset.
                if (preset.BodyDefinition == AvatarManager.AvatarBodyDefinitions[this.avatarContent.Body] &&
                    preset.AvatarPersonalityDefinition == AvatarManager.AvatarPersonalityDefinitions[this.avatarContent.Personality] &&
                    preset.BeardMorphDefinition == AvatarManager.AvatarBeardMorphDefinitions[this.avatarContent.BeardMorphIndex] &&
                    this.EqualPreset(preset.ColorDefinitionsPerSlot, AvatarManager.AvatarColorDefinitions, this.avatarContent.ColorPerSlot) &&
                    this.EqualPreset(preset.FragmentDefinitionsPerSlot, AvatarManager.AvatarFragmentDefinitions, this.avatarContent.FragmentPerSlot) &&
                    this.EqualPreset(preset.MorphDefinitionsPerSlot, AvatarManager.AvatarPerMorphDefinitions, this.avatarContent.MorphPerSlot))
                {
                    this.hasNonEditablePresetSelected = !preset.Editable;
                    this.selectedPresetIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Evaluates equality between an given preset and an arbitrary avatar content, such as <see cref="avatarContent"/> or <see cref="avatarPresetContent"/>.
        /// </summary>
        /// <typeparam name="T">The type of definition that each element of the preset is. Must extend <see cref="AvatarAbstractDefinition"/></typeparam>
        /// <param name="presetDefinitions">The definition of each part of the <see cref="AvatarManager.AvatarPreset"/>.</param>
        /// <param name="avatarManagerDefinitions">The AvatarManager's complete definitions of a certain part, in the most appropriate array data structure.</param>
        /// <param name="avatarContentIndices">The indices stored in the <see cref="AvatarManager.AvatarContent"/>.</param>
        /// <returns>bool indicating whether the preset and the content are equal.</returns>
        private bool EqualPreset<T>(T[] presetDefinitions, System.Array avatarManagerDefinitions, int[] avatarContentIndices) where T : AvatarAbstractDefinition
        {
            // Arrays of different lengths never match.
            int length = presetDefinitions.Length;
            if (length != avatarContentIndices.Length)
                return false;

            // Flat arrays, used for colors and fragments: preset slot i is compared with the
            // definition at the content's index for slot i. A mismatch is accepted when the preset
            // entry is a Costume color or a costume-dependent fragment. Example: preset [A,
            // costume color B] against content pointing to [A, C] still matches.
            if (avatarManagerDefinitions is T[])
            {
                T[] avatarDefinitions = avatarManagerDefinitions as T[];

                for (int i = 0; i < length; i++)
                {
                    if (presetDefinitions[i] != avatarDefinitions[avatarContentIndices[i]])
                    {
                        AvatarColorDefinition definition = presetDefinitions[i] as AvatarColorDefinition;
                        if (definition == null || definition.AvatarColorSlot != AvatarColorSlots.Costume)
                        {
                            AvatarFragmentDefinition fragDefinition = presetDefinitions[i] as AvatarFragmentDefinition;
                            if (fragDefinition == null || !fragDefinition.IsCostumeDependant)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            else if (avatarManagerDefinitions is T[][])
            {
                T[][] avatarDefinitions = avatarManagerDefinitions as T[][];

                for (int i = 0; i < length; i++)
                {
                    if (presetDefinitions[i] != avatarDefinitions[i][avatarContentIndices[i]])
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Any other array type is logged as a warning, and the method then returns true.
                Diagnostics.LogWarning("[ProfileScreen] Invalid call to EqualPreset: 'avatarManagerDefinitions' is neither type of " + typeof(T[]).Name + " nor " + typeof(T[][]).Name + ".");
            }

            return true;
        }

        /// <summary>
        /// Randomizes Body when asked, then each category in allCategoriesValidForRandomization,
        /// which Load builds only when EnableShuffleButton is true. A single index list is shared
        /// and cleared for each category.
        /// </summary>
        private void RandomizeAvatarItems(bool randomizeBody)
        {
            PerformanceList<int> availableIndices = new PerformanceList<int>(ReservedCommonSettingItemsCount);

            if (randomizeBody)
                this.RandomizeAvatarItemForCategory(AvatarEditorSettingCategory.Body, ref availableIndices);

            int categoryCount = this.allCategoriesValidForRandomization.Count;
            for (int i = 0; i < categoryCount; i++)
            {
                this.RandomizeAvatarItemForCategory(this.allCategoriesValidForRandomization[i], ref availableIndices);
            }
        }

        /// <summary>
        /// Collects the positions of parts that have no failure flags and are not hidden, picks one
        /// with Random.Range (upper bound exclusive), and applies it through UpdateSetting; nothing
        /// changes if none qualify. Example: flags [None, some flag, None] give [0, 2], and a roll
        /// of 1 applies part 2.
        /// </summary>
        private void RandomizeAvatarItemForCategory(AvatarEditorSettingCategory category, ref PerformanceList<int> availablePartIndices)
        {
            availablePartIndices.Clear();

            AvatarManager.AvatarPartInfo[] availableParts = this.GetAvailableByAvatarPartInfos(category);
            int categoryLength = availableParts != null ? availableParts.Length : 0;
            for (int i = 0; i < categoryLength; i++)
            {
                if (availableParts[i].FailureFlags == AvatarPartFailureFlags.None && !availableParts[i].Element.Hidden)
                {
                    availablePartIndices.Add(i);
                }
            }

            if (availablePartIndices.Count == 0)
                return;

            int randomIndexOfAvailableParts = UnityEngine.Random.Range(0, availablePartIndices.Count);
            AvatarManager.AvatarPartInfo availablePart = availableParts[availablePartIndices.Data[randomIndexOfAvailableParts]];

            this.UpdateSetting(availablePart.Element);
        }

        #endregion

        #region UI Callbacks

        /// <summary>
        /// Previews the hovered item's setting and puts back the group's selected setting when the
        /// mouse leaves. Hovering is ignored while the preview is being dragged or the item is not
        /// interactive.
        /// </summary>
        private void SettingItem_HoverStateChange(bool isHovered, AvatarEditorSettingItem settingItem)
        {
            if (this.avatarEditorPreview.IsDragging)
                return;
            if(!settingItem.Toggle.IsInteractive)
                return;

            DatatableElementWithByteKey definition;
            if (isHovered)
            {
                this.hoveredSettingItem = settingItem;
                definition = settingItem.SettingDefinition;
            }
            else if (this.hoveredSettingItem == settingItem)
            {
                this.hoveredSettingItem = null;
                definition = settingItem.Group.SelectedSettingItem.SettingDefinition;
            }
            else
            {
                return;
            }

            // Body and personality are not previewed on hover; a body change through UpdateSetting
            // would also refill the content and rebuild the tab. Previews never set hasChanged.
            if (definition is AvatarBodyDefinition)
                return;
            if (definition is AvatarPersonalityDefinition)
                return;

            this.UpdateSetting(definition);
        }

        /// <summary>
        /// Asks for confirmation first; only the Ok choice reverts.
        /// </summary>
        private void ResetButton_LeftClick(IUIButton button)
        {
            MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
            {
                Title = "%AvatarEditorResetConfirmationTitle",
                Description = Utils.TextUtils.Localize("%AvatarEditorResetConfirmationDescription", false),
                Buttons = new MessageBoxButton.Data[]
                {
                        new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
                        new MessageBoxButton.Data(MessageBox.Choice.Ok, () => { this.RevertAvatarChanges(); return true; }, false),
                }
            });
        }

        /// <summary>
        /// With a saved preset, it reapplies that preset through ChangePreset; otherwise it clears
        /// the preset selection and lets the service restore avatarContent. Both paths end with no
        /// unsaved edits and the current tab rebuilt.
        /// </summary>
        private void RevertAvatarChanges()
        {
            if (this.savedPresetIndex >= 0)
            {
                this.ChangePreset(this.savedPresetIndex, false);
            }
            else
            {
                // savedPresetIndex is negative on this path, so this clears the selection.
                this.selectedPresetIndex = this.savedPresetIndex;
                this.hasNonEditablePresetSelected = false;
                this.avatarCustomizationService.RevertChanges(ref this.avatarContent);
            }

            this.hasChanged = false;
            this.ChangeTab(this.selectedTabIndex, false);
        }

        /// <summary>
        /// Randomizes every category, Body included, and records the result as unsaved.
        /// </summary>
        private void ShuffleButton_LeftClick(IUIButton button)
        {
            RandomizeAvatarItems(true);
            this.hasChanged = true;
            base.Dirtyfy();
        }

        private void SaveButton_LeftClick(IUIButton button)
        {
            this.SaveEditedAvatar();
        }

        /// <summary>
        /// Rebuilds the current tab so its groups are rebound with the new toggle state.
        /// </summary>
        private void UnlockedOnlyToggle_Switch(IUIToggle unlockedOnlyToggle, bool state)
        {
            this.ChangeTab(this.selectedTabIndex, true);
        }
        #endregion

        #region Manual feedbacks

        /// <summary>
        /// Commits through the service. While presets are browsed, avatarContent is then refilled
        /// from the service's state after the save. The current preset becomes the saved one,
        /// unsaved edits are cleared, and OnAvatarSave subscribers are notified last.
        /// </summary>
        private void SaveEditedAvatar()
        {
            this.avatarCustomizationService.SaveChanges();

            if (this.isBrowsingPresets)
            {
                this.avatarCustomizationService.RevertChanges(ref this.avatarContent);
            }

            this.savedPresetIndex = this.selectedPresetIndex;

            this.hasChanged = false;
            base.Dirtyfy();

            this.OnAvatarSave?.Invoke();
        }

        /// <summary>
        /// Either switch of the presets toggle, on or off, opens the preset list.
        /// </summary>
        private void PresetsToggle_Switch(IUIToggle toggle, bool state)
        {
            ChangeTab(-1);
        }

        private void ConnectToG2GButton_LeftClick(IUIButton button)
        {
            WindowsUtils.ShowWindow<G2GConnectionScreen>();
        }

        /// <summary>
        /// Disconnects and redraws, so Refresh shows the connect button again in place of the
        /// connected label.
        /// </summary>
        private void DebugDisconnectButton_LeftClick(IUIButton button)
        {
            this.playerProfileService.Disconnect();
            base.Dirtyfy();
        }

        /// <summary>
        /// Both profile events only request a redraw, which reads the connection status again in
        /// Refresh.
        /// </summary>
        private void PlayerProfileService_ConnexionUpdated(Cyrotor.Mercury.HttpRequest.ResponseState responseState)
        {
            base.Dirtyfy();
        }

        private void PlayerProfileService_ProfileUpdated(Cyrotor.Mercury.HttpRequest.ResponseState responseState)
        {
            base.Dirtyfy();
        }
        #endregion

        /// <summary>
        /// Indexes tabToggles directly, so it throws for -1; callers read it only when a settings
        /// tab is open.
        /// </summary>
        private AvatarEditorTabToggle CurrentTabToggle
        {
            get
            {
                return this.tabToggles[this.selectedTabIndex];
            }
        }

        /// <summary>
        /// The 3D preview the panel drives: it is bound to the session handle and shown on show,
        /// hidden and unbound on hide, and IsDragging turns off hover previews.
        /// </summary>
        public interface IAvatarPreview
        {
            bool IsDragging
            {
                get;
            }

            void Show(bool instant);
            void Hide(bool instant);
            void Bind(ref AvatarId avatarId);
            void Unbind();
        }
    }
}
