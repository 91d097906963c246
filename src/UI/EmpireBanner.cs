/*
 * Shows the local empire's banner: culture and era titles, a calendar date, a fame pennant, and
 * either the prehistory or the regular era content. Refresh rebuilds all of these, and Dirtyfy is
 * subscribed to snapshot presentation changes and calendar setting changes. Calendar periods are
 * precomputed from the calendar definition and the game speed. The current turn is then mapped to
 * a period and interpolated to a date. PostLoad and OnPresentationStarted set up the toggle,
 * subscriptions and calendar data, and PreUnload and OnPresentationShuttingDown undo them.
 * BottomPositionChange reports the lower edge of the banner and pennant.
 */
using System;
using System.Collections;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics.Styles;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EmpireBanner : GameWindow, IEmpireBanner
    {
        /// <summary>
        /// A contiguous turn range, starting at StartingTurn and ending before EndingTurn, paired
        /// with the dates at its two ends. Each period starts where the previous one ended.
        /// </summary>
        public struct CalendarPeriod
        {
            public int StartingTurn;
            public int EndingTurn;
            public float StartingDate;
            public float EndingDate;
        }

        /// <summary>
        /// Receives the lowest y of the banner, extended by the fame pennant when it is shown; it
        /// is raised only by ComputeNewBottomPosition.
        /// </summary>
        public event Action<float> BottomPositionChange;

        /// <summary>
        /// A negative value marks that Refresh has not run since construction or shutdown. Refresh
        /// reads it as hasUnlockedNewEra before storing the empire's real count.
        /// </summary>
        public FixedPoint CurrentNumberOfGainedEraStars { get; private set; } = (FixedPoint)(-1);
        public UIToggle Toggle => this.empireToggle.Toggle;
        public MercuryTooltip ToggleTooltip => this.empireToggle.Tooltip;

        private CalendarDefinition calendarDefinition;
        private ListOfStruct<CalendarPeriod> calendarPeriods = new ListOfStruct<CalendarPeriod>();
        /// <summary>
        /// -1 never matches a real turn, so the next RefreshCalendarDate recomputes the date.
        /// </summary>
        private int lastCalendarTurn = -1;

        [SerializeField]
        private UILabel cultureTitle = null;
        [SerializeField]
        private UILabel eraTitle = null;
        [SerializeField]
        private UILabel calendarDateLabel = null;
        [SerializeField]
        private EmpireBanner_FamePennant famePennant = null;
        [SerializeField]
        private EmpireBanner_PrehistoryContent prehistoryContent = null;
        [SerializeField]
        private EmpireBanner_Content content = null;
        [SerializeField]
        private UIAnimatorComponent eraUnlockedAnimator = null;
        [SerializeField]
        private StyleAdditionalTagListeners backgroundTagListeners;

        [Header("Toggle")]
        [SerializeField]
        private UITransform empireToggleGroup = null;
        [SerializeField]
        private PrefabReference empireTogglePrefab = default;
        [NonSerialized]
        private EmpireToggle empireToggle = null;

        [Header("Tooltips")]
        [SerializeField]
        private UITooltip tooltip = null;
        /// <summary>
        /// Bound to the tooltip once in Load; Refresh then rewrites its title and description in
        /// place.
        /// </summary>
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        private StringBuilder stringBuilder = new StringBuilder();

        private ControlBanner controlBanner;

        /// <summary>
        /// Example: speed factor 2 and a first period of 10 turns at 5 years per turn from date
        /// -4000. yearPerTurnFactor is 0.5, so the period covers turns 0–10 and dates -4000 to
        /// -4000+10*5*0.5 = -3975. The next period then starts at turn 10 and date -3975.
        /// </summary>
        private void ReloadCalendarData(StaticString calendarDefinitionName)
        {
            // An empty name, a missing database or a missing entry leaves the definition null. The
            // periods are then cleared, and RefreshCalendarDate hides the date.
            this.calendarDefinition = (!StaticString.IsNullOrEmpty(calendarDefinitionName)) ?
                        Databases.GetDatabase<CalendarDefinition>(false)?.GetValue(calendarDefinitionName) :
                        null;
            this.lastCalendarTurn = -1;

            if (this.calendarDefinition == null)
            {
                this.calendarPeriods.Clear();
                return;
            }

            StaticString gameSpeedName = Snapshots.GameSnapshot.PresentationData.GameSpeedDefinitionName;
            GameSpeedDefinition gameSpeedDef = (!StaticString.IsNullOrEmpty(gameSpeedName)) ?
                Databases.GetDatabase<GameSpeedDefinition>(false)?.GetValue(gameSpeedName) :
                null;
            // Falls back to a factor of 1 when no game speed definition is found.
            float speedFactor = gameSpeedDef?.CalendarSpeedFactor ?? 1.0f;

            int startingTurn = 0;
            float startingDate = this.calendarDefinition.StartingDate;
            float yearPerTurnFactor = 1.0f / speedFactor;

            int periodCount = this.calendarDefinition.Periods.Length;
            // The list is resized to the period count, then each entry is overwritten in place by
            // ref.
            this.calendarPeriods.Resize(periodCount);
            for (int i = 0; i < periodCount; i++)
            {
                ref CalendarPeriod periodData = ref this.calendarPeriods.Data[i];
                ref var perioDef = ref this.calendarDefinition.Periods[i];

                periodData.StartingTurn = startingTurn;
                periodData.StartingDate = startingDate;
                periodData.EndingTurn = startingTurn + perioDef.NumberOfTurns;
                periodData.EndingDate = startingDate + (perioDef.NumberOfTurns * perioDef.YearsPerTurn * yearPerTurnFactor);

                startingTurn = periodData.EndingTurn;
                startingDate = periodData.EndingDate;
            }
        }

        private void UnloadCalendarData()
        {
            this.lastCalendarTurn = -1;
            this.calendarDefinition = null;
            this.calendarPeriods.Clear();
        }

        private void RefreshCalendarDate(ref EmpireInfo empireInfo)
        {
            // When the calendar is locked, the label is hidden and lastCalendarTurn is reset.
            // Unlocking it later redraws the date even on the same turn.
            if ((empireInfo.MiscFlags & EmpireInfoFlags.IsCalendarUnlocked) != 0)
                RefreshCalendarDate();
            else
            {
                this.calendarDateLabel.UITransform.VisibleSelf = false;
                this.lastCalendarTurn = -1;
            }
        }

        private void RefreshCalendarDate() 
        {
            int currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            if (currentTurn == this.lastCalendarTurn)
                return; // early out no need to refresh.

            // lastCalendarTurn is not updated on this path, so the check repeats on every refresh
            // until a definition is loaded.
            if (this.calendarDefinition == null)
            {
                this.calendarDateLabel.UITransform.VisibleSelf = false;
                return; // no calendar definition, don't update the display.
            }

            this.lastCalendarTurn = currentTurn;
            // Add the offset turn
            int startingEraIndex = Snapshots.GameSnapshot.PresentationData.StartingEraIndex;
            if (startingEraIndex >= 0 && startingEraIndex < this.calendarPeriods.Length)
                currentTurn += this.calendarPeriods.Data[startingEraIndex].StartingTurn;
            currentTurn--;

            int periodIndex = IndexOfPeriod(currentTurn);
            ref CalendarPeriod perioInfo = ref this.calendarPeriods.Data[periodIndex];
            // Example: a period spanning turns 10–20 and dates -3975 to -3900 at turn 12 gives
            // ratio 0.2 and -3975+0.2*75 = -3960. Because the lerp is unclamped, turns beyond the
            // last period's end extrapolate past its EndingDate. The int cast truncates toward
            // zero.
            float ratio = (float)(currentTurn - perioInfo.StartingTurn) / (perioInfo.EndingTurn - perioInfo.StartingTurn);
            float convertedDate = Mathf.LerpUnclamped(perioInfo.StartingDate, perioInfo.EndingDate, ratio);

            this.calendarDateLabel.Text = this.LocalizeDate((int)convertedDate);
            this.calendarDateLabel.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Linear scan that returns the last period whose StartingTurn is not after the turn. Turns
        /// beyond the final period map to that period. A turn before period 0, or an empty list,
        /// returns -1.
        /// </summary>
        private int IndexOfPeriod(int turn)
        {
            int index = -1; // The value is not valid by default.
            int count = this.calendarPeriods.Length;
            for (int i = 0; i < count; i++)
            {
                if (this.calendarPeriods.Data[i].StartingTurn > turn)
                    break;
                index = i;
            }

            return index;
        }

        /// <summary>
        /// A negative date uses the negative-case text when the definition has one. With
        /// UnsignedNegativeValue set, the magnitude is shown instead, so -3960 is formatted as
        /// 3960.
        /// </summary>
        private string LocalizeDate(int date)
        {
            string localization = this.calendarDefinition.Localization;
            string strDate = date.FormatAmount();

            if (date < 0 && this.calendarDefinition.HasNegativeCase)
            {
                localization = this.calendarDefinition.LocalizationNegative;

                // We check if the value has been negative.
                if (this.calendarDefinition.UnsignedNegativeValue)
                    strDate = (date * -1).FormatAmount();
            }

            var localizationParameters = TextUtils.LocalizationParametersByLength[1];
            // Slot 0 of the one-element parameter array is overwritten on every call. The
            // formatted date goes both as the second Localize argument and as that parameter.
            localizationParameters[0] = new LocalizedStringParameter { StringValue = strDate };

            return UIServiceAccessManager.LocalizationService.Localize(localization, strDate, localizationParameters);
        }

        //---------------------------------------------------------------
        // IPresentableImplementation
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Refreshes the pennant and toggle for the current local empire and marks the window
            // dirty before calendar data is loaded.
            this.OnLocalEmpireChange(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);

            var gameplaySettings = Services.GetService<IGameplaySettingsService>();
            if (gameplaySettings != null)
            {
                // Later changes to the calendar setting reload the periods and mark the window
                // dirty; the handler is removed in OnPresentationShuttingDown.
                gameplaySettings.CalendarDefinitionNameChanged += GameplaySettings_CalendarDefinitionNameChanged;
                ReloadCalendarData(gameplaySettings.CalendarDefinitionName);
            }
            else
                this.calendarDateLabel.UITransform.VisibleSelf = false;

            this.famePennant.OnPresentationStarted(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            // Gives listeners an initial bottom position; later updates come only from pennant
            // size changes.
            ComputeNewBottomPosition();

            GameSnapshot snapshot = Snapshots.GameSnapshot;
            snapshot.PresentationDataChanged += Dirtyfy;
        }

        //---------------------------------------------------------------
        // Events
        public override void OnPresentationShuttingDown()
        {
            GameSnapshot snapshot = Snapshots.GameSnapshot;
            snapshot.PresentationDataChanged -= Dirtyfy;

            famePennant.OnPresentationShuttingDown();

            UnloadCalendarData();

            var gameplaySettings = Services.GetService<IGameplaySettingsService>();
            if (gameplaySettings != null)
                gameplaySettings.CalendarDefinitionNameChanged -= GameplaySettings_CalendarDefinitionNameChanged;

            // Restores the sentinel so that the first Refresh of the next session passes
            // hasUnlockedNewEra as true.
            CurrentNumberOfGainedEraStars = (FixedPoint)(-1);

            base.OnPresentationShuttingDown();
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            this.famePennant.Refresh(localEmpireIndex);
            this.empireToggle.Refresh(localEmpireIndex);
            this.prehistoryContent.Clear();
            Dirtyfy();
        }

        //---------------------------------------------------------------
        // UIImplementation
        protected override void Load()
        {
            // The tooltip is loaded before base.Load and bound to tooltipTarget after it.
            this.tooltip.LoadIfNecessary();
            base.Load();

            this.tooltip.Bind(this.tooltipTarget, this);
            this.backgroundTagListeners.Reload();
        }

        protected override void Unload()
        {
            this.backgroundTagListeners.Unload();
            this.tooltip.Unbind();
            this.tooltipTarget.Clear();

            base.Unload();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            // The toggle is created only when missing, so a reload of the window reuses the
            // existing one. The weak reference is filled by the instantiation coroutine.
            if (empireToggle == null)
            {
                WeakReference<UITransform> child = new WeakReference<UITransform>(null);
                yield return this.empireToggleGroup.DoInstantiateChild(this.empireTogglePrefab.Transform, child, "_MyEmpireToggle");
                this.empireToggle = child.Target?.GetComponent<EmpireToggle>();
                this.empireToggle.LoadIfNecessary();

                empireToggle.UITransform.InteractiveSelf = true;
                // The toggle's tooltip is anchored to the whole banner rather than to the toggle,
                // flipping vertically to fit.
                empireToggle.Tooltip.Anchor = this.UITransform;
                empireToggle.Tooltip.AnchorMode = UITooltipAnchorMode.FlipVertically;
                empireToggle.Tooltip.VisualAnchorPosition = 0.1f;
                empireToggle.Tooltip.VisualAnchor = TooltipVisualAnchor.Top;
            }

            // Kept in a field so PreUnload unsubscribes from the same instance.
            this.controlBanner = WindowsUtils.GetWindow<ControlBanner>();
            this.controlBanner.StateChanged += ControlBanner_StateChanged;
            
            this.content.PostLoad(this);
            this.prehistoryContent.PostLoad(this);

            this.famePennant.UITransform.PositionOrSizeChange += FamePennant_PositionOrSizeChange;
        }

        protected override void PreUnload()
        {
            this.famePennant.UITransform.PositionOrSizeChange -= FamePennant_PositionOrSizeChange;
            
            if (this.controlBanner != null)
            {
                this.controlBanner.StateChanged -= ControlBanner_StateChanged;
                this.controlBanner = null;
            }

            this.content.PreUnload();
            this.prehistoryContent.PreUnload();
            base.PreUnload();

        }

        /// <summary>
        /// Showing waits until the snapshot has been refreshed once, so Refresh reads populated
        /// presentation data.
        /// </summary>
        protected override bool IsReadyForShowing()
        {
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void Refresh()
        {
            base.Refresh();

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            ref EmpireInfo localEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();

            // update content
            this.empireToggle.Refresh(localEmpireIndex);

            FactionDefinition factionDefinition = GameUtils.GetFactionDefinition(localEmpireIndex);

            UIMapper factionMapper = DataUtils.GetUIMapper(localEmpireInfo.CurrentFactionDefinitionName);
            // The UI mapper title is preferred, with the faction definition name as the fallback.
            this.cultureTitle.Text = factionMapper?.Title ?? factionDefinition.Name.ToString();

            this.tooltipTarget.Title = factionMapper?.Title ?? factionDefinition.Name.ToString();
            this.stringBuilder.Append(factionMapper != null ? TextUtils.Localize(factionMapper.Description) : "Missing UIMapper");
            // The builder is cleared right after use so that the next refresh starts empty.
            this.tooltipTarget.Description = this.stringBuilder.ToString();
            this.stringBuilder.Clear();

            EraDefinition eraDefinition = GameUtils.GetEraDefinitionFromEmpireIndex(localEmpireIndex);
            EraUIMapper eraMapper = DataUtils.GetUIMapper<EraUIMapper>(eraDefinition.Name);
            this.eraTitle.Text = eraMapper?.EraFullName ?? TextUtils.ErrorText($"Missing UIMapper for EraDefinition: {eraDefinition.Name}.");

            RefreshCalendarDate(ref localEmpireInfo);
            this.famePennant.Refresh(localEmpireIndex, immediately: true);

            // Read before CurrentNumberOfGainedEraStars is updated at the end of Refresh, so it is
            // true only on the first refresh after start or shutdown.
            bool hasUnlockedNewEra = CurrentNumberOfGainedEraStars < FixedPoint.Zero;
            // Era index 0 is prehistory. Exactly one of the two content panels is made visible
            // below.
            bool isPrehistory = eraDefinition.EraIndex == 0;

            if (isPrehistory)
            {
                this.prehistoryContent.Refresh(hasUnlockedNewEra);
            }
            else
            {
                this.content.Refresh(hasUnlockedNewEra);
                this.prehistoryContent.Clear();
            }

            this.prehistoryContent.UITransform.VisibleSelf = isPrehistory;
            this.content.UITransform.VisibleSelf = !isPrehistory;

            RefreshEraUnlockedAnimation();
            RefreshBackgroundTags();
            RefreshStampsTags();

            // Stored last so that the hasUnlockedNewEra check above sees the previous value.
            this.CurrentNumberOfGainedEraStars = localEmpireInfo.EraStarsCount;
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            this.famePennant.SpecificUpdate();
        }

        private void RefreshBackgroundTags()
        {
            this.backgroundTagListeners.ClearTags(false);

            // Looked up again here instead of using the field. This keeps the method usable before
            // PostLoad has stored the field.
            ControlBanner controlBanner = WindowsUtils.GetWindow<ControlBanner>();
            if (controlBanner != null && controlBanner.State == ControlBanner.ControlBannerState.Diplomacy)
            {
                this.backgroundTagListeners.AddTag(StyleAdditionalTagsIdentifiers.OverDiplomacyScreen, false);
            }

            this.backgroundTagListeners.ApplyTags();
        }

        //---------------------------------------------------------------
        // Animation
        private void RefreshEraUnlockedAnimation()
        {
            ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();

            // With no unlocked next factions and no next faction name, the animation is reset to
            // its start so it can play again later.
            if (empireInfo.NextUnlockedFactionsCount <= 0 && StaticString.IsNullOrEmpty(empireInfo.NextFactionName))
            {
                this.eraUnlockedAnimator.ResetAtRatio(0.0f, applyValueNow: true);
                return;
            }

            // don't start again then wait for the end of the running animation
            if (this.eraUnlockedAnimator.InProgress || Mathf.Approximately(this.eraUnlockedAnimator.ComputeCurrentRatio(), 1.0f))
                return;
            this.eraUnlockedAnimator.Play();
        }

        //---------------------------------------------------------------
        // HelpLayer
        private void RefreshStampsTags()
        {
            EmpireInfo empireInfo = GameUtils.GetCurrentEmpireInfo();
            // EraIndex 0 selects the zero tag for the help layer stamp; any other era selects the
            // not-zero tag.
            StampUtils.RefreshTagsIfLoaded(ref Stamp, (empireInfo.EraIndex == 0) ? HelpLayerTags.ZeroTag : HelpLayerTags.NotZeroTag);
        }

        //---------------------------------------------------------------
        // Logic
        private void ComputeNewBottomPosition()
        {
            // With no subscribers, nothing needs to be computed.
            if (BottomPositionChange == null)
                return;

            float bottom = UITransform.Bottom;
            if (this.famePennant.Shown)
                bottom = Mathf.Max(bottom, UITransform.Y + this.famePennant.UITransform.Bottom);

            BottomPositionChange(bottom);
        }

        //---------------------------------------------------------------
        // Events
        private void FamePennant_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            // A move alone does not change the reported bottom, so only size changes trigger the
            // recomputation.
            if (!sizeChanged)
                return;

            ComputeNewBottomPosition();
        }

        private void ControlBanner_StateChanged(ControlBanner.ControlBannerState state)
        {
            // The background tag depends only on whether the control banner is in its diplomacy
            // state.
            RefreshBackgroundTags();
        }

        private void GameplaySettings_CalendarDefinitionNameChanged(StaticString calendarDefinitionName)
        {
            // Rebuilds the periods for the new calendar, then marks the window dirty. The
            // lastCalendarTurn reset inside the reload makes the date redraw on the current turn.
            ReloadCalendarData(calendarDefinitionName);
            Dirtyfy();
        } 
    }
}
