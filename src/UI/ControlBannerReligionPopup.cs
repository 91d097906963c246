/*
 * Displays the local empire's religion state in a popup window and drives its child groups, its
 * two navigation controls and a close button. Load subscribes the button handlers, and PostLoad
 * looks up the religion choice window and follows its visibility. Before showing, the religion UI
 * snapshot is started with the ScreenReligion flag, and the show waits until that snapshot has
 * refreshed. While the window is shown, changes to either religion snapshot mark it dirty, and
 * Refresh rebuilds the buttons, the child groups and the atheism and secularism markers. Hiding
 * reverses these steps in the opposite order.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI;
	using static Cyrotor.Mercury.UI.Utils;

using Cyrotor;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System;
using System.Collections;
using System.Text;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using Cyrotor.Graphics.Text;

public class ControlBannerReligionPopup : GameWindow
{
    #region Serialize Attributes
    [SerializeField]
    private ControlBannerReligionPopup_LocalReligionOverview localReligionOverview;
    [SerializeField]
    private ControlBannerReligionPopup_FollowersRepartitionGroup followersRepartitionGroup;
    [SerializeField]
    private ControlBannerReligionPopup_TenetsGroup tenetsGroup;
    [SerializeField]
    private ControlBannerReligionPopup_NextReligionTenetGroup nextTenetGroup;
    [SerializeField]
    private ControlBannerReligionPopup_ReformationGroup reformationGroup;
    [SerializeField]
    private UITransform atheismGroup;
    [SerializeField]
    private UITransform secularismGroup;
    [SerializeField]
    private UITransform goToReligionChoiceGroup;
    [SerializeField]
    private UIToggle goToReligionChoiceToggle;
    [NonSerialized]
    private ReligionChoiceWindow religionChoiceWindow;
    [SerializeField]
    private UIButton goToTenetButton;
    [SerializeField]
    private UIButton closeButton;
    #endregion

    #region Public properties

    public Vector2 CursorSnapPosition => goToTenetButton.UITransform.GlobalPosition;

    #endregion

    /// <summary>
    /// The base window gets the first chance at every input event. After that only exit events are
    /// handled, and each of them is consumed.
    /// </summary>
    public override bool CatchInputEvent(ref InputEvent inputEvent)
    {
        if(base.CatchInputEvent(ref inputEvent))
        {
            return true;
        }

        // An exit first goes to the rename component, so a pending rename takes the exit instead
        // of the popup. Otherwise the presentation cursor steps back.
        if(inputEvent.IsExitEvent())
        {
            //Need to consume exit event while floater buffer has focus
            if(this.localReligionOverview.RenameEntityComponent.CatchNextExitEventIFN())
            {
                return true;
            }
            Presentation.PresentationCursorController.CurrentCursor.Back();
            return true;
        }

        return false;
    }

    public override IEnumerator OnPresentationStarted()
    {
        yield return base.OnPresentationStarted();
        // Tenet items are reserved once per presentation session and released by Clear in
        // OnPresentationShuttingDown, and also in OnEndHide.
        yield return tenetsGroup.DoReserveTenetItems();
        yield break;
    }

    public override void OnPresentationShuttingDown()
    {
        base.OnPresentationShuttingDown();
        tenetsGroup.Clear();
    }

    /// <summary>
    /// Returns false while the local religion is in reformation or while no religion can be picked.
    /// Unlike RefreshGoToReligionChoiceButton, it does not look at the liege, atheism or secularism
    /// state.
    /// </summary>
    internal static bool CanChangeReligion()
    {
        if(Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation)
        {
            return false;
        }
        else if(!ReligionChoiceWindow.AnyPickableReligion())
        {
            return false;
        }

        return true;
    }

    protected override IEnumerator PostLoad()
    {
        yield return base.PostLoad();

        // The window reference is cached so that its VisibilityChange event can keep the toggle in
        // step with the window, even when something else opens or closes it. PreUnload
        // unsubscribes and clears the reference behind a null check.
        religionChoiceWindow = WindowsUtils.GetWindow<ReligionChoiceWindow>();
        this.localReligionOverview.PostLoad();

        religionChoiceWindow.VisibilityChange += this.ReligionChoiceWindow_VisibilityChange;
    }

    protected override void PreUnload()
    {
        localReligionOverview.PreUnload();
        if(religionChoiceWindow != null)
        {
            this.religionChoiceWindow.VisibilityChange -= this.ReligionChoiceWindow_VisibilityChange;
            this.religionChoiceWindow = null;
        }
        base.PreUnload();
    }

    protected override void Load()
    {
        // Child controls are loaded before base.Load, and handlers are attached after it. Unload
        // detaches the same three handlers.
        goToTenetButton.LoadIfNecessary();
        goToReligionChoiceToggle.LoadIfNecessary();
        closeButton.LoadIfNecessary();
        
        base.Load();

        goToTenetButton.LeftClick += this.GoToTenetButton_LeftClick;
        goToReligionChoiceToggle.Switch += this.GoToReligionChoiceButton_LeftClick;
        closeButton. LeftClick += this.CloseButton_LeftClick;
    }

    protected override void Unload()
    {
        closeButton.LeftClick -= this.CloseButton_LeftClick;
        goToTenetButton.LeftClick -= this.GoToTenetButton_LeftClick;
        goToReligionChoiceToggle.Switch -= this.GoToReligionChoiceButton_LeftClick;

        base.Unload();
    }

    protected override void OnPreShow()
    {
        base.OnPreShow();

        // Paired with Stop using the same flag in OnEndHide. IsReadyForShowing holds the show
        // until the snapshot reports a refresh since this Start, so the first Refresh reads
        // current data.
        Snapshots.ReligionUISnapshot.Start(ReligionUISnapshot.ActivationFlags.ScreenReligion);
    }

    protected override bool IsReadyForShowing()
    {
        return Snapshots.ReligionUISnapshot.HasBeenRefreshedSinceStarted;
    }

    protected override void OnBeginShow(bool instant)
    {
        base.OnBeginShow(instant);

        // These subscriptions exist only between OnBeginShow and OnBeginHide, so data changes
        // while the window is hidden never mark it dirty.
        Snapshots.ReligionSnapshot.PresentationDataChanged += this.Dirtyfy;
        Snapshots.ReligionUISnapshot.PresentationDataChanged += this.Dirtyfy;

        // Refresh later sets this same group's visibility again from the atheism and secularism
        // flags.
        goToReligionChoiceGroup.VisibleSelf = ScenarioUtils.IsReligionReformationEnabled;
    }
    
    protected override void OnBeginHide(bool instant)
    {
        base.OnBeginHide(instant);

        Snapshots.ReligionSnapshot.PresentationDataChanged -= this.Dirtyfy;
        Snapshots.ReligionUISnapshot.PresentationDataChanged -= this.Dirtyfy;

        // Hiding the choice window fires its VisibilityChange, which turns the toggle off through
        // ReligionChoiceWindow_VisibilityChange.
        WindowsUtils.HideWindow<ReligionChoiceWindow>(instant);
    }

    protected override void OnEndHide(bool instant)
    {
        base.OnEndHide(instant);

        Snapshots.ReligionUISnapshot.Stop(ReligionUISnapshot.ActivationFlags.ScreenReligion);

        followersRepartitionGroup.Clear();
        tenetsGroup.Clear();
    }

    protected override void Refresh()
    {
        base.Refresh();
        
        RefreshGoToTenetsButton();
        RefreshGoToReligionChoiceButton();

        localReligionOverview.Refresh();
        
        followersRepartitionGroup.Refresh();
        // The group's height is set after its Refresh so that it matches the preferred height of
        // the content that was just built.
        followersRepartitionGroup.UITransform.Height = followersRepartitionGroup.PreferredHeight;

        tenetsGroup.Refresh();
        nextTenetGroup.Refresh();
        reformationGroup.Refresh();

        EmpireInfo empInfo = GameUtils.GetCurrentEmpireInfo();
        // Each marker is shown only while its flag is set in the current empire's MiscFlags.
        atheismGroup.VisibleSelf = (empInfo.MiscFlags & EmpireInfoFlags.Atheist) != 0;
        secularismGroup.VisibleSelf = (empInfo.MiscFlags & EmpireInfoFlags.Secularism) != 0;
    }

    private void RefreshGoToTenetsButton()
    {
        // Collects one failure flag per blocking condition. The button is interactive only when no
        // flag is set. For example, an atheist empire with religion unlocked and no reformation
        // ends with just Atheist, so the button is disabled and the tooltip lists that single
        // reason.
        ReligionFailureFlags failureFlags = 0;
        ref EmpireInfo empInfo = ref GameUtils.GetCurrentEmpireInfo();

        if((empInfo.MiscFlags & EmpireInfoFlags.ReligionUnlocked) == 0)
        {
            failureFlags |= ReligionFailureFlags.ReligionUnlock;
        }
        if(Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation)
        {
            failureFlags |= ReligionFailureFlags.Reformation;
        }
        if((empInfo.MiscFlags & EmpireInfoFlags.Atheist) != default)
        {
            failureFlags |= ReligionFailureFlags.Atheist;
        }
        if((empInfo.MiscFlags & EmpireInfoFlags.Secularism) != default)
        {
            failureFlags |= ReligionFailureFlags.Secularism;
        }

        goToTenetButton.UITransform.InteractiveSelf = failureFlags == ReligionFailureFlags.None;

        UITooltip tooltip = goToTenetButton.GetTooltip();
        if(tooltip != null)
        {
            // The shared StringBuilder is cleared before use, and the tooltip becomes the
            // localized description followed by the translated failures.
            GameUtils.StringBuilder.Clear();
            GameUtils.StringBuilder.Append(TextUtils.Localize("%ControlBannerReligionPopupGoToTenetsScreenButtonDescription"));
            FailureUtils.GenerateFailures(failureFlags).Translate(GameUtils.StringBuilder, append: true);
            tooltip.Message = GameUtils.StringBuilder.ToString();
        } 
    }

    private void RefreshGoToReligionChoiceButton()
    {
        // The whole group is hidden for atheist or secular empires, and the rest of the method is
        // skipped in that case.
        bool showButton = ((GameUtils.GetCurrentEmpireInfo().MiscFlags & (EmpireInfoFlags.Atheist | EmpireInfoFlags.Secularism)) == 0);
        goToReligionChoiceGroup.VisibleSelf = showButton;
        if (!showButton)
        {
            return;
        }

        bool isInReformation = Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation;
        bool anyPickableReligion = ReligionChoiceWindow.AnyPickableReligion();
        // A non-negative liege index means the empire has a liege. In that case changing religion
        // is blocked.
        bool canLoseFavor = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.OwnerLiegeIndex >= 0;

        bool enableButton = !isInReformation && anyPickableReligion && !canLoseFavor;
        goToReligionChoiceToggle.UITransform.InteractiveSelf = enableButton;

        // The tutorial tag is present only while the toggle is enabled, because the tags are
        // cleared on every refresh.
        goToReligionChoiceToggle.Stamp.ClearTags();
        if(enableButton)
        {
            goToReligionChoiceToggle.Stamp.AddTag(TutorialTags.ReligionChoiceAvailableTag);
        }

        UITooltip tooltip = goToReligionChoiceToggle.GetTooltip();
        if(tooltip != null)
        {
            GameUtils.StringBuilder.Clear();
            GameUtils.StringBuilder.Append(TextUtils.Localize("%ControlBannerReligionPopupChangeStateReligionButtonDescription"));
            // The reformation reason is appended on its own. The liege reason takes precedence
            // over "not yet available". For example, an empire that is in reformation, has a liege
            // and has no pickable religion gets the reformation and vassal-favor lines, but not
            // the initial-religion line.
            if(isInReformation || !anyPickableReligion || canLoseFavor)
            {
                GameUtils.StringBuilder.AppendLine();
                if(isInReformation)
                {
                    ReligionFailureFlags.Reformation.GenerateFailures().Translate(GameUtils.StringBuilder, append: true);
                }
                if(canLoseFavor)
                {
                    ReligionFailureFlags.ReligionChoiceCausesVassalFavorLoss.GenerateFailures().Translate(GameUtils.StringBuilder, append: true);
                }
                else if(!anyPickableReligion)
                {
                    UIFailureFlags.InitialReligionNotYetAvailable.GenerateFailures().Translate(GameUtils.StringBuilder, append: true);
                }
            }
            tooltip.Message = GameUtils.StringBuilder.ToString();
        }
    }

    private void GoToReligionChoiceButton_LeftClick(IUIToggle source, bool state)
    {
        // The tutorial is told about the interaction through the toggle's stamp. The choice window
        // is then shown or hidden to match the new toggle state.
        Presentation.PresentationTutorialController.OnUIComponentInteraction(ref goToReligionChoiceToggle.Stamp);
        WindowsUtils.UpdateWindowVisibility<ReligionChoiceWindow>(state);
    }

    private void ReligionChoiceWindow_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
    {
        // This keeps the toggle mirroring the choice window, including when the window closes
        // without the toggle being used.
        goToReligionChoiceToggle.State = source.Shown;
    }

    private void GoToTenetButton_LeftClick(IUIButton source)
    {
        WindowsUtils.ShowWindow<ReligionTenetsScreen>();
    }

    private void CloseButton_LeftClick(IUIButton source)
    {
        // Closing asks the control banner to return to its none state. If no ControlBanner window
        // is found, nothing happens.
        WindowsUtils.GetWindow<ControlBanner>()?.RequestNoneState();
    }
}
