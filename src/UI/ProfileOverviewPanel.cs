/*
 * Runs the profile overview panel, which shows avatar editor tabs, persona attributes, a
 * droppable-chest progress gauge with unlock buttons, and recent trophies. DoPostLoad must run
 * first. It stores the providers, waits for four services to bind, builds the avatar tabs and
 * trophy slots, and subscribes to droppable and trophy events; PreUnload undoes this. Each Refresh
 * rebuilds the avatar, persona and droppable groups, but it rebuilds trophies only after the
 * trophy provider has signalled an update. The unlock buttons send OpenChest requests.
 * DroppablesGot either refreshes the group or, during unlock-all, sends the next cached chest
 * request, and DroppableDropped passes the looted chest's definition to the chest opener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Achievements;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ProfileOverviewPanel : UIPanel, ProfileScreen.IPanel
    {
        /// <summary>
        /// Supplies the avatar editor tab toggles. The panel creates them once in DoPostLoad,
        /// refreshes them as non-interactive on every Refresh, and unbinds them in PreUnload.
        /// </summary>
        public interface IAvatarDataProvider
        {
            AvatarEditorTabToggle[] CreateAndBindAvatarEditorTabs(UITransform parentContainer, bool isToggle, bool stamped);
            void UnbindAvatarEditorTabs(AvatarEditorTabToggle[] tabToggles);
            void RefreshAvatarEditorTabs(AvatarEditorTabToggle[] toggles, bool interactivity, UIFailureFlags failures = 0uL);
        }

        /// <summary>
        /// TrophyDataUpdated marks the trophy group dirty. RefreshRecentTrophiesIfAny fills the
        /// given slots, and its return value decides whether the slots or the "none unlocked" label
        /// is shown.
        /// </summary>
        public interface ITrophyDataProvider
        {
            event Action TrophyDataUpdated;

            bool RefreshRecentTrophiesIfAny(ProfileAchievementsPanel_TrophyItem[] items);
        }

        /// <summary>
        /// Receives the definition of a chest that DroppableDropped reports while the panel is
        /// shown.
        /// </summary>
        public interface IDroppableChestOpener
        {
            void OpenChest(DroppableDefinition droppableDefinition);
        }

        [HeaderAttribute("Avatar")]
        [SerializeField]
        private UIAbstractImage avatarImage;

        [SerializeField]
        private UITable2D avatarItemsTable;

        [SerializeField]
        private UIButton avatarEditorButton;

        [HeaderAttribute("Persona")]
        [SerializeField]
        private UILabel personaQualityLabel;

        [SerializeField]
        private ProfileScreen_PersonaAttributesGroup personaAttributesGroup;

        [SerializeField]
        private UIButton personaEditorButton;

        [SerializeField]
        private UILabel personaEditorButtonLabel;

        [SerializeField]
        private UIButton personaShareButton;

        [HeaderAttribute("Droppables")]
        [SerializeField]
        private UITransform droppableGroup;

        [SerializeField]
        private UILabel droppableEventTitle;

        [SerializeField]
        private UILabel droppableEventDescription;

        [SerializeField]
        private LinearGauge droppablesGauge;

        [SerializeField]
        private UITooltip droppablesGaugeTooltip;

        [SerializeField]
        private ProfileScreen_ChestMedal droppablesChestMedal;

        [SerializeField]
        private UILabel droppablesCountLabel;

        [SerializeField]
        private UIButton droppablesUnlockOneButton;

        [SerializeField]
        private UIButton droppablesUnlockAllButton;

        [SerializeField]
        private PrefabReference trophyItemPrefab;

        /// <summary>
        /// Read only in DoPostLoad, where this many trophy slots are reserved.
        /// </summary>
        [HeaderAttribute("Trophy")]
        [SerializeField]
        private int trophyItemsMaxCount = 3;

        [SerializeField]
        private UITransform trophyItemsTable;

        [SerializeField]
        private UITransform trophyNoneUnlockedLabel;

        [SerializeField]
        private UIButton trophiesButton;

        private IAvatarDataProvider avatarProvider;

        private AvatarEditorTabToggle[] avatarItems;

        private IPersonaService personaService;

        private IPlayerProfileService playerProfileService;

        private ICustomPersonaeService customPersonaeService;

        private PersonaInfo personaInfo;

        private IDroppableChestOpener droppableChestOpener;

        private IDroppableService droppableService;

        /// <summary>
        /// Set by the unlock-all button and read when each DroppablesGot response arrives. It
        /// is cleared once no cached chest remains to open.
        /// </summary>
        private bool isUnlockingAllChests = false;

        /// <summary>
        /// Chosen anew by each UpdateDroppableMedalAndButtons call, starting from Unknown. Both
        /// unlock buttons request this type, and its int value is used as a key into the
        /// chest-count cache.
        /// </summary>
        private DroppableModifiers droppableTypeToOpen = DroppableModifiers.Unknown;

        /// <summary>
        /// Replaced on every droppables refresh with the service's per-type counts, keyed by the
        /// int value of the type. Unlock-all then decrements it locally to track how many chest
        /// requests remain.
        /// </summary>
        private Dictionary<int, int> cachedChestCountPerDroppableType = new Dictionary<int, int>();

        /// <summary>
        /// Bound to the gauge tooltip once in DoPostLoad. UpdateDroppableGauge edits this same
        /// object's Description and DebugInfo rather than rebinding.
        /// </summary>
        private TitleAndDescription droppablesGaugeTooltipTarget = new TitleAndDescription();

        private static readonly StaticString TurnElapsedSinceLastUnlockStat = new StaticString("StatNumberOfTurnSinceUnlock");

        private ITrophyDataProvider trophyProvider;

        /// <summary>
        /// Starts false, so the trophy slots are not filled until the provider raises its first
        /// update. RefreshTrophyGroup clears it.
        /// </summary>
        private bool trophyGroupIsDirty;

        private ProfileAchievementsPanel_TrophyItem[] trophyItems;

        /// <summary>
        /// This panel holds no unsaved edits, so leaving is always allowed and no save or discard
        /// callbacks are needed.
        /// </summary>
        bool ProfileScreen.IPanel.RequestLeaveMenu(out Action saveCallback, out Action discardCallback)
        {
            saveCallback = null;
            discardCallback = null;
            return true;
        }

        /// <summary>
        /// The service waits run in sequence, and each yield resumes only after that service is
        /// bound. Everything after them relies on the fields being set, including the droppable
        /// event subscriptions.
        /// </summary>
        public IEnumerator DoPostLoad(IAvatarDataProvider avatarProvider, ITrophyDataProvider trophyProvider, IDroppableChestOpener droppableChestOpener)
        {
            this.avatarProvider = avatarProvider;
            this.trophyProvider = trophyProvider;
            this.droppableChestOpener = droppableChestOpener;
            yield return Services.DoWaitForBindService<IPersonaService>(delegate(IPersonaService service)
            {
                personaService = service;
            });
            yield return Services.DoWaitForBindService<IPlayerProfileService>(delegate(IPlayerProfileService service)
            {
                playerProfileService = service;
            });
            yield return Services.DoWaitForBindService<ICustomPersonaeService>(delegate(ICustomPersonaeService service)
            {
                customPersonaeService = service;
            });
            yield return Services.DoWaitForBindService<IDroppableService>(delegate(IDroppableService service)
            {
                droppableService = service;
            });
            // The two false arguments are isToggle and stamped, so the tabs are created as plain
            // non-toggle display items.
            avatarItems = avatarProvider.CreateAndBindAvatarEditorTabs(avatarItemsTable.UITransform, false, false);
            UpdateAvatarItemsTableWidth();
            personaAttributesGroup.Bind(personaQualityLabel);
            droppableGroup.VisibleSelf = false;
            droppablesGaugeTooltip.Bind(TooltipUtils.TitleAndDescription, droppablesGaugeTooltipTarget);
            droppableService.DroppablesGot += DroppableService_DroppablesGot;
            droppableService.DroppableDropped += DroppableDropped;
            droppablesChestMedal.Show(instant: true);
            // Creates trophyItemsMaxCount children named "Item" from the prefab, then collects
            // their trophy item components as the slots the provider fills.
            trophyItemsTable.ReserveChildren(trophyItemsMaxCount, trophyItemPrefab.Transform, "Item");
            trophyItems = trophyItemsTable.GetComponentsInChildren<ProfileAchievementsPanel_TrophyItem>();
            trophyProvider.TrophyDataUpdated += TrophyProvider_TrophyDataRefreshed;
            personaShareButton.UITransform.VisibleSelf = false;
            // Hides the avatar image's parent container. The sibling named "Description" then gets
            // its left anchor offset set to that container's Left, so it takes over the freed
            // space. If no such child exists, Find returns null and the GetComponent call fails.
            UITransform parent = avatarImage.UITransform.Parent;
            parent.VisibleSelf = false;
            UITransform descriptionTransform = parent.Parent.transform.Find("Description").GetComponent<UITransform>();
            descriptionTransform.LeftAnchor = descriptionTransform.LeftAnchor.SetOffset(parent.Left);
        }

        /// <summary>
        /// Unsubscribes from events before clearing the service and provider fields, so no handler
        /// runs against a nulled reference afterwards.
        /// </summary>
        public void PreUnload()
        {
            trophyProvider.TrophyDataUpdated -= TrophyProvider_TrophyDataRefreshed;
            trophyItems = null;
            droppableService.DroppableDropped -= DroppableDropped;
            droppableService.DroppablesGot -= DroppableService_DroppablesGot;
            droppablesGaugeTooltip.Unbind();
            personaAttributesGroup.Unbind();
            avatarProvider.UnbindAvatarEditorTabs(avatarItems);
            avatarItems = null;
            droppableService = null;
            personaService = null;
            playerProfileService = null;
            customPersonaeService = null;
            droppableChestOpener = null;
            avatarProvider = null;
            trophyProvider = null;
        }

        /// <summary>
        /// The buttons are loaded before base.Load, and their click handlers are attached only
        /// after it.
        /// </summary>
        protected override void Load()
        {
            avatarEditorButton.LoadIfNecessary();
            personaEditorButton.LoadIfNecessary();
            droppablesUnlockOneButton.LoadIfNecessary();
            droppablesUnlockAllButton.LoadIfNecessary();
            trophiesButton.LoadIfNecessary();
            base.Load();
            avatarEditorButton.LeftClick += AvatarEditorButton_LeftClick;
            personaEditorButton.LeftClick += PersonaEditorButton_LeftClick;
            droppablesUnlockOneButton.LeftClick += DroppablesUnlockOneButton_LeftClick;
            droppablesUnlockAllButton.LeftClick += DroppablesUnlockAllButton_LeftClick;
            trophiesButton.LeftClick += TrophiesButton_LeftClick;
        }

        protected override void Unload()
        {
            avatarEditorButton.LeftClick -= AvatarEditorButton_LeftClick;
            personaEditorButton.LeftClick -= PersonaEditorButton_LeftClick;
            droppablesUnlockOneButton.LeftClick -= DroppablesUnlockOneButton_LeftClick;
            droppablesUnlockAllButton.LeftClick -= DroppablesUnlockAllButton_LeftClick;
            trophiesButton.LeftClick -= TrophiesButton_LeftClick;
            base.Unload();
        }

        /// <summary>
        /// The avatar, persona and droppable groups are rebuilt on every call. The trophy group is
        /// rebuilt only while trophyGroupIsDirty is set.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            RefreshAvatarGroup();
            RefreshPersonaGroup();
            RefreshDroppablesGroup();
            if (trophyGroupIsDirty)
            {
                RefreshTrophyGroup();
            }
        }

        private void RefreshAvatarGroup()
        {
            avatarProvider.RefreshAvatarEditorTabs(avatarItems, interactivity: false);
        }

        /// <summary>
        /// Lays the tabs out in two rows, so the column count is the item count divided by two,
        /// rounded up. Every tab is assumed to have the first tab's width. Example: 5 tabs of width
        /// 40 with spacing 8 give 3 columns, so the width is 8*2 + 40*3 = 136. With no tabs, the
        /// width is left unchanged.
        /// </summary>
        private void UpdateAvatarItemsTableWidth()
        {
            int avatarItemCount = avatarItems.Length;
            if (avatarItemCount > 0)
            {
                float width = avatarItems[0].UITransform.Width;
                int columnCount = (avatarItemCount + 1) / 2;
                avatarItemsTable.UITransform.Width = (float)avatarItemsTable.HorizontalSpacing * (float)(columnCount - 1) + width * (float)columnCount;
            }
        }

        /// <summary>
        /// The persona counts as present only if its info can be filled and the attributes group
        /// then reports at least one attribute. Otherwise the quality label is hidden and the
        /// button offers to create a persona instead of editing one.
        /// </summary>
        private void RefreshPersonaGroup()
        {
            bool hasAttributes = OutgameUtils.PlayerProfile.TryFillLocalPersonaInfo(ref personaInfo, customPersonaeService, playerProfileService, personaService);
            if (hasAttributes)
            {
                personaAttributesGroup.Refresh(ref personaInfo);
                hasAttributes = personaAttributesGroup.HasAnyAttribute;
            }
            personaQualityLabel.UITransform.VisibleSelf = hasAttributes;
            personaEditorButtonLabel.Text = (hasAttributes ? "%ProfileScreen_EditPersonaButtonTitle" : "%ProfileScreen_CreatePersonaButtonTitle");
        }

        private void RefreshDroppablesGroup()
        {
            // The current event is always DroppableModifiers.Default. If no UI mapper exists for
            // it, error text is shown for the title and the description.
            IChestService chestService = Services.GetService<IChestService>();
            IStatisticsAndAchievementsService statisticsService = Services.GetService<IStatisticsAndAchievementsService>();
            DroppableModifiers modifier = DroppableModifiers.Default;
            UIMapper eventUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(modifier);
            droppableEventTitle.Text = (eventUIMapper?.Title ?? TextUtils.ErrorText(modifier.ToString()));
            droppableEventDescription.Text = (eventUIMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper"));
            UpdateDroppableGauge(chestService, statisticsService);
            UpdateDroppableMedalAndButtons(modifier, eventUIMapper);
        }

        /// <summary>
        /// The gauge is turns since the last unlock divided by the maximum number of turns, and it
        /// is 0 when that maximum is zero or less. The statistic starts at 0, and a failed fetch
        /// only logs a warning. Example: 5 turns with a maximum of 20 gives 0.25 and the debug text
        /// "5 / 20[turn] (25%)".
        /// </summary>
        private void UpdateDroppableGauge(IChestService chestService, IStatisticsAndAchievementsService statisticsService)
        {
            int maxNumberOfTurnToUnlockDroppable = chestService.MaxNumberOfTurnToUnlockDroppable;
            double result = 0.0;
            if (!statisticsService.TryGetStatistic(TurnElapsedSinceLastUnlockStat, ref result))
            {
                Diagnostics.LogWarning($"[ProfileScreen] Unable to fetch statistic {TurnElapsedSinceLastUnlockStat}.");
            }
            float mainValue = (maxNumberOfTurnToUnlockDroppable <= 0) ? 0f : ((float)result / (float)maxNumberOfTurnToUnlockDroppable);
            droppablesGauge.MainValue = mainValue;
            droppablesGaugeTooltipTarget.Description = TextUtils.StartLocalize("$ProfileScreenNextDroppableGaugeDescription").Translate("Play and earn era star to get a chance to unlock the next droppable!");
            // A local alias of the bound tooltip target, so setting DebugInfo here updates the
            // same object.
            TitleAndDescription titleAndDescription = droppablesGaugeTooltipTarget;
            int turnCount = (int)result;
            float gaugePercent = mainValue * 100f;
            titleAndDescription.DebugInfo = $"{turnCount} / {maxNumberOfTurnToUnlockDroppable}[turn] ({gaugePercent}%)";
        }

        /// <summary>
        /// Scans types 0 to 2, adds up their counts, and picks a type to open. It keeps the last
        /// type that has chests, but once the current event type is picked it is never replaced.
        /// Example: if types 0 and 2 both have chests and neither is the current event, type 2 is
        /// chosen; if type 0 is the current event, type 0 stays.
        /// </summary>
        private void UpdateDroppableMedalAndButtons(DroppableModifiers currentEvent, UIMapper currentEventUIMapper)
        {
            droppableTypeToOpen = DroppableModifiers.Unknown;
            int chestCount = 0;
            cachedChestCountPerDroppableType = droppableService.AvailableChestsByDroppableType;
            for (int i = 0; i < 3; i++)
            {
                int typeChestCount = 0;
                if (cachedChestCountPerDroppableType.TryGetValue(i, out typeChestCount))
                {
                    chestCount += typeChestCount;
                    if (typeChestCount > 0 && droppableTypeToOpen != currentEvent)
                    {
                        droppableTypeToOpen = (DroppableModifiers)i;
                    }
                }
            }
            // An Unknown pick means no chests at all, and then the medal shows the current event
            // using the mapper already fetched.
            if (droppableTypeToOpen == currentEvent || droppableTypeToOpen == DroppableModifiers.Unknown)
            {
                droppablesChestMedal.BindRecto(currentEvent, currentEventUIMapper);
            }
            else
            {
                droppablesChestMedal.BindRecto(droppableTypeToOpen);
            }
            // One chest enables unlock-one. Two or more also show the count label and the
            // unlock-all button. With zero chests, unlock-one stays non-interactive, so Unknown is
            // never requested from the button.
            bool hasEnoughChests = chestCount > 0;
            droppablesChestMedal.RefreshStyle(!hasEnoughChests);
            droppablesUnlockOneButton.UITransform.InteractiveSelf = hasEnoughChests;
            hasEnoughChests = (chestCount > 1);
            droppablesCountLabel.UITransform.VisibleSelf = hasEnoughChests;
            droppablesUnlockAllButton.UITransform.VisibleSelf = hasEnoughChests;
            droppablesUnlockAllButton.UITransform.InteractiveSelf = hasEnoughChests;
            if (hasEnoughChests)
            {
                droppablesCountLabel.Text = FormatUtils.FormatAmount(chestCount);
            }
        }

        private void RefreshTrophyGroup()
        {
            // Cleared before the provider call, so an update raised during that call marks the
            // group dirty again.
            trophyGroupIsDirty = false;
            bool hasRecentTrophies = trophyProvider.RefreshRecentTrophiesIfAny(trophyItems);
            trophyItemsTable.VisibleSelf = hasRecentTrophies;
            trophyNoneUnlockedLabel.VisibleSelf = !hasRecentTrophies;
        }

        private void TrophyProvider_TrophyDataRefreshed()
        {
            trophyGroupIsDirty = true;
            // Only flags the group and asks for a refresh, so the trophy slots are filled during
            // the next Refresh.
            Dirtyfy();
        }

        /// <summary>
        /// When the panel is not shown, the chest is only logged and not opened here. An id with no
        /// matching definition is ignored.
        /// </summary>
        private void DroppableDropped(ushort droppableUniqueId)
        {
            if (!base.Shown)
            {
                Diagnostics.LogWarning($"[ProfileScreen] A droppable chest '{droppableUniqueId}' have been looted while ProfileOverviewPanel is closed.");
            }
            else if (droppableService.TryGetDroppableDefinitionByKey(droppableUniqueId, out DroppableDefinition definition))
            {
                droppableChestOpener.OpenChest(definition);
            }
        }

        /// <summary>
        /// Outside unlock-all, the group simply refreshes. During unlock-all, the first type with a
        /// cached count above zero is decremented and opened. When none remains, the flag is cleared.
        /// </summary>
        private void DroppableService_DroppablesGot(ResponseState response)
        {
            if (!isUnlockingAllChests)
            {
                RefreshDroppablesGroup();
                return;
            }
            // Scans types in key order 0 to 2, not from droppableTypeToOpen. Example: a cache of
            // {0:1, 2:2} with type 2 chosen; the click leaves {0:1, 2:1} and opens type 2, then
            // the responses open type 0, then type 2, then find nothing and end unlock-all, for 3
            // requests in total.
            for (int i = 0; i < 3; i++)
            {
                int typeChestCount = 0;
                if (cachedChestCountPerDroppableType.TryGetValue(i, out typeChestCount) && typeChestCount > 0)
                {
                    droppableTypeToOpen = (DroppableModifiers)i;
                    DroppableModifiers droppableType = droppableTypeToOpen;
                    Dictionary<int, int> chestCounts = cachedChestCountPerDroppableType;
                    typeChestCount = chestCounts[(int)droppableType];
                    chestCounts[(int)droppableType] = typeChestCount - 1;
                    droppableService.OpenChest(droppableTypeToOpen);
                    return;
                }
            }
            isUnlockingAllChests = false;
            RefreshDroppablesGroup();
        }

        private void AvatarEditorButton_LeftClick(IUIButton source)
        {
            ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.AvatarEdition);
        }

        private void PersonaEditorButton_LeftClick(IUIButton source)
        {
            ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.PersonaEdition);
        }

        /// <summary>
        /// Both buttons stay disabled until the next droppables refresh re-evaluates them in
        /// UpdateDroppableMedalAndButtons.
        /// </summary>
        private void DroppablesUnlockOneButton_LeftClick(IUIButton source)
        {
            droppablesUnlockOneButton.UITransform.InteractiveSelf = false;
            droppablesUnlockAllButton.UITransform.InteractiveSelf = false;
            droppableService.OpenChest(droppableTypeToOpen);
        }

        /// <summary>
        /// The click decrements the count for the first request itself, because the DroppablesGot
        /// handler decrements only for the requests it sends. The button is visible only with two
        /// or more chests, which guarantees a chosen type that is a key in the cache.
        /// </summary>
        private void DroppablesUnlockAllButton_LeftClick(IUIButton source)
        {
            droppablesUnlockOneButton.UITransform.InteractiveSelf = false;
            droppablesUnlockAllButton.UITransform.InteractiveSelf = false;
            isUnlockingAllChests = true;
            Dictionary<int, int> chestCounts = cachedChestCountPerDroppableType;
            DroppableModifiers droppableType = droppableTypeToOpen;
            int typeChestCount = chestCounts[(int)droppableType];
            chestCounts[(int)droppableType] = typeChestCount - 1;
            droppableService.OpenChest(droppableTypeToOpen);
        }

        private void TrophiesButton_LeftClick(IUIButton source)
        {
            ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.Achievements);
        }
    }
}
