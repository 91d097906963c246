/*
 * Profile window that switches between four panels (overview, avatar editor, persona and
 * achievements), plus a shared persona sheet and avatar preview, all instantiated from prefabs on
 * first load. A ProfileScreenMode value is the index into both allProfilePanels and
 * allProfilePanelToggles, so the slot order filled in PostLoad must match the enum. Switching
 * modes and closing the window both go through RequestLeaveCurrentMode. It lets the persona sheet
 * and the current panel refuse, and then offers save, discard or cancel in a modal. RequestShow
 * either opens the window in a given mode, or, when the window is already shown, switches mode
 * after that check; OnBeginShow applies the stored mode.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using System;
  using System.Collections;
  using Cyrotor.Graphics.Downloading;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Windows;
  using UnityEngine;

  public class ProfileScreen : UIWindow
  {
    /// <summary>
    /// Hides the base StampTag with this window's own tag.
    /// </summary>
    public new static readonly StaticString StampTag = new StaticString("ProfileScreen");
    public const bool TemporaryHideAvatarImage = true;

    [SerializeField]
    private UIButton mainMenuButton;

    [SerializeField]
    private UITransform profilePanelsContainer;

    [Header("Avatar Preview")]
    [SerializeField]
    private UITransform avatarEditorPreviewContainer;

    [SerializeField]
    private PrefabReference avatarEditorPreviewPrefab;

    [Header("Persona Sheet")]
    [SerializeField]
    private PersonaSheet personaSheet;

    [Header("Overview Panel")]
    [SerializeField]
    private UIToggle overviewPanelToggle;

    [SerializeField]
    private PrefabReference overviewPanelPrefab;

    [SerializeField]
    private ProfileScreen_ChestOpenerPanel chestOpenerPanel;

    [Header("Avatar Panel")]
    [SerializeField]
    private UIToggle avatarPanelToggle;

    [SerializeField]
    private PrefabReference avatarEditorPanelPrefab;

    [Header("Persona Panel")]
    [SerializeField]
    private UIToggle personaPanelToggle;

    [SerializeField]
    private PrefabReference personaPanelPrefab;

    [Header("Achievement Panel")]
    [SerializeField]
    private UIToggle achievementsPanelToggle;

    [SerializeField]
    private PrefabReference achievementsPanelPrefab;

    private ProfileScreenAvatarEditorPreview avatarEditorPreview;
    private ProfileOverviewPanel overviewPanel;
    private ProfileScreenAvatarEditorPanel avatarEditorPanel;
    private ProfilePersonaPanel personaPanel;
    private ProfileAchievementsPanel achievementsPanel;
    private IPanel[] allProfilePanels;
    private IUIToggle[] allProfilePanelToggles;
    /// <summary>
    /// Index into both panel arrays; it starts at Overview and is reset to Overview at the end of
    /// PostLoad.
    /// </summary>
    private ProfileScreenMode currentMode;

    /// <summary>
    /// Does nothing when no ProfileScreen window exists. A hidden window only stores the mode,
    /// which OnBeginShow then applies through SetMode. A shown window switches only once the leave
    /// request is confirmed, possibly through the modal, and choosing Cancel there leaves the mode
    /// unchanged.
    /// </summary>
    public static void RequestShow(ProfileScreenMode newMode, bool instant = false)
    {
      ProfileScreen window = WindowsUtils.GetWindow<ProfileScreen>();
      if ((UnityEngine.Object) window == (UnityEngine.Object) null)
        return;
      if (!window.Shown)
      {
        window.currentMode = newMode;
        WindowsUtils.ShowWindow((UIWindow) window, instant);
      }
      else
        window.RequestLeaveCurrentMode((System.Action) (() => window.SetMode(newMode)));
    }

    public override bool CatchInputEvent(ref InputEvent inputEvent)
    {
      // The chest opener panel sees each event first, so an exit event it consumes does not close
      // the screen.
      if (this.chestOpenerPanel.CatchInputEvent(ref inputEvent))
        return true;
      if (inputEvent.IsExitEvent())
      {
        this.RequestLeaveCurrentMode((System.Action) (() => WindowsUtils.HideWindow((UIWindow) this)));
        return true;
      }
      return base.CatchInputEvent(ref inputEvent);
    }

    protected override System.Collections.IEnumerator PostLoad()
    {
      ProfileScreen profileScreen = this;
      yield return (object) base.PostLoad();
      // Each element is created only while its field is still null, so a repeated PostLoad reuses
      // the existing instances.
      profileScreen.LoadProfileScreenElementIfNecessary<ProfileScreenAvatarEditorPreview>(ref profileScreen.avatarEditorPreview, profileScreen.avatarEditorPreviewContainer, profileScreen.avatarEditorPreviewPrefab);
      profileScreen.LoadProfileScreenElementIfNecessary<ProfileOverviewPanel>(ref profileScreen.overviewPanel, profileScreen.profilePanelsContainer, profileScreen.overviewPanelPrefab);
      profileScreen.LoadProfileScreenElementIfNecessary<ProfileScreenAvatarEditorPanel>(ref profileScreen.avatarEditorPanel, profileScreen.profilePanelsContainer, profileScreen.avatarEditorPanelPrefab);
      profileScreen.LoadProfileScreenElementIfNecessary<ProfilePersonaPanel>(ref profileScreen.personaPanel, profileScreen.profilePanelsContainer, profileScreen.personaPanelPrefab);
      profileScreen.LoadProfileScreenElementIfNecessary<ProfileAchievementsPanel>(ref profileScreen.achievementsPanel, profileScreen.profilePanelsContainer, profileScreen.achievementsPanelPrefab);
      // Post-loads run in dependency order: the editor panel receives the already post-loaded
      // preview, and the overview panel receives the already post-loaded editor and achievements
      // panels plus the chest opener.
      yield return (object) profileScreen.personaSheet.DoPostLoad();
      yield return (object) profileScreen.avatarEditorPreview.DoPostLoad();
      yield return (object) profileScreen.avatarEditorPanel.DoPostLoad(profileScreen.avatarEditorPreview);
      yield return (object) profileScreen.personaPanel.DoPostLoad();
      yield return (object) profileScreen.achievementsPanel.DoPostLoad();
      yield return (object) profileScreen.overviewPanel.DoPostLoad(profileScreen.avatarEditorPanel, profileScreen.achievementsPanel, profileScreen.chestOpenerPanel);
      // Slots follow ProfileScreenMode: 0 Overview, 1 AvatarEdition, 2 PersonaEdition, 3
      // Achievements; the length 4 equals Count.
      int length = 4;
      Array.Resize<IPanel>(ref profileScreen.allProfilePanels, length);
      profileScreen.allProfilePanels[0] = (IPanel) profileScreen.overviewPanel;
      profileScreen.allProfilePanels[1] = (IPanel) profileScreen.avatarEditorPanel;
      profileScreen.allProfilePanels[2] = (IPanel) profileScreen.personaPanel;
      profileScreen.allProfilePanels[3] = (IPanel) profileScreen.achievementsPanel;
      Array.Resize<IUIToggle>(ref profileScreen.allProfilePanelToggles, length);
      profileScreen.allProfilePanelToggles[0] = (IUIToggle) profileScreen.overviewPanelToggle;
      profileScreen.allProfilePanelToggles[1] = (IUIToggle) profileScreen.avatarPanelToggle;
      profileScreen.allProfilePanelToggles[2] = (IUIToggle) profileScreen.personaPanelToggle;
      profileScreen.allProfilePanelToggles[3] = (IUIToggle) profileScreen.achievementsPanelToggle;
      int toggleCount = profileScreen.allProfilePanelToggles != null ? profileScreen.allProfilePanelToggles.Length : 0;
      for (int index = 0; index < toggleCount; ++index)
      {
        IUIToggle allProfilePanelToggle = profileScreen.allProfilePanelToggles[index];
        if (allProfilePanelToggle != null)
          allProfilePanelToggle.Switch += new System.Action<IUIToggle, bool>(profileScreen.ProfilePanelToggle_Switch);
      }
      profileScreen.mainMenuButton.LeftClick += new System.Action<IUIButton>(profileScreen.MenuButton_LeftClick);
      // The persona sheet and persona panel are wired to each other's events in both directions;
      // PreUnload removes the same handlers.
      profileScreen.personaSheet.OnCustomizePersonaEvent += new System.Action(profileScreen.personaPanel.PersonaSheet_CustomizePersonaEvent);
      profileScreen.personaPanel.OnPersonaItemInteraction += new System.Action(profileScreen.personaSheet.PersonaMenu_PersonaItemInteraction);
      profileScreen.currentMode = ProfileScreen.ProfileScreenMode.Overview;
    }

    /// <summary>
    /// Unsubscribes in mirror of PostLoad, then nulls the arrays, so later SetMode and OnEndHide
    /// calls skip the panels through their null checks.
    /// </summary>
    protected override void PreUnload()
    {
      this.personaSheet.OnCustomizePersonaEvent -= new System.Action(this.personaPanel.PersonaSheet_CustomizePersonaEvent);
      this.personaPanel.OnPersonaItemInteraction -= new System.Action(this.personaSheet.PersonaMenu_PersonaItemInteraction);
      this.mainMenuButton.LeftClick -= new System.Action<IUIButton>(this.MenuButton_LeftClick);
      int? length = this.allProfilePanelToggles?.Length;
      if (length.HasValue)
      {
        for (int index = 0; index < length.Value; ++index)
        {
          IUIToggle allProfilePanelToggle = this.allProfilePanelToggles[index];
          if (allProfilePanelToggle != null)
            allProfilePanelToggle.Switch -= new System.Action<IUIToggle, bool>(this.ProfilePanelToggle_Switch);
        }
      }
      this.allProfilePanels = (IPanel[]) null;
      this.allProfilePanelToggles = (IUIToggle[]) null;
      this.overviewPanel.PreUnload();
      this.avatarEditorPanel.PreUnload();
      this.personaPanel.PreUnload();
      this.achievementsPanel.PreUnload();
      this.personaSheet.PreUnload();
      this.avatarEditorPreview.PreUnload();
      base.PreUnload();
    }

    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      this.avatarEditorPanel.BindAvatarCustomizationServiceIfNecessary(false);
      this.achievementsPanel.UpdateTrophyData();
      this.SetMode(this.currentMode);
    }

    protected override void OnEndShow(bool instant)
    {
      base.OnEndShow(instant);
      // The screen is listed in ScreensThatHideBackground from the end of showing until the start
      // of hiding.
      UIRenderPipelineAsset.ScreensThatHideBackground.Add((UIAbstractShowable) this);
    }

    protected override void OnBeginHide(bool instant)
    {
      UIRenderPipelineAsset.ScreensThatHideBackground.Remove((UIAbstractShowable) this);
      base.OnBeginHide(instant);
    }

    protected override void OnEndHide(bool instant)
    {
      // Hides the current panel instantly once the window has finished hiding; after PreUnload the
      // null array skips this.
      this.allProfilePanels?[(int) this.currentMode]?.Hide(true);
      base.OnEndHide(instant);
    }

    protected override void SpecificUpdate()
    {
      base.SpecificUpdate();
      this.chestOpenerPanel.SpecificUpdate();
    }

    /// <summary>
    /// Cancel has no callback, so the leave action never runs; SaveAndClose runs onClickYes and
    /// DiscardAndClose runs onClickNo.
    /// </summary>
    private void DisplayExitConfirmationModalWindow(Func<bool> onClickYes, Func<bool> onClickNo)
    {
      MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
      {
        Title = "%ProfileScreenExitConfirmationTitle",
        Description = TextUtils.Localize("%ProfileScreenExitConfirmationDescription"),
        Buttons = new MessageBoxButton.Data[3]
        {
          new MessageBoxButton.Data(MessageBox.Choice.Cancel, (Func<bool>) null, true),
          new MessageBoxButton.Data(MessageBox.Choice.SaveAndClose, onClickYes, false),
          new MessageBoxButton.Data(MessageBox.Choice.DiscardAndClose, onClickNo, false)
        }
      });
    }

    /// <summary>
    /// onLeaveConfirmedCallback runs at once when no element needs confirmation; otherwise it runs
    /// only from the modal's save or discard button.
    /// </summary>
    private void RequestLeaveCurrentMode(System.Action onLeaveConfirmedCallback)
    {
      System.Action saveCallback;
      System.Action discardCallback;
      // A true result means leaving needs no confirmation. The persona sheet is asked first, and
      // only when it agrees is the current panel asked, whose callbacks then replace the sheet's.
      bool fromMenu = this.personaSheet.RequestLeaveMenu(out saveCallback, out discardCallback);
      // The range check keeps Count or out-of-range values from indexing allProfilePanels.
      if (fromMenu && this.currentMode >= ProfileScreen.ProfileScreenMode.Overview && this.currentMode < ProfileScreen.ProfileScreenMode.Count)
      {
        IPanel currentPanel = this.allProfilePanels[(int) this.currentMode];
        if (currentPanel != null)
          fromMenu = currentPanel.RequestLeaveMenu(out saveCallback, out discardCallback);
      }
      if (fromMenu)
      {
        onLeaveConfirmedCallback.Invoke();
      }
      else
      {
        // Save runs the refusing element's save callback before leaving; the discard callback may
        // be null and is then skipped.
        Func<bool> onClickYes = (Func<bool>) (() =>
        {
          saveCallback.Invoke();
          onLeaveConfirmedCallback.Invoke();
          return true;
        });
        Func<bool> onClickNo = (Func<bool>) (() =>
        {
          System.Action action = discardCallback;
          if (action != null)
            action();
          onLeaveConfirmedCallback.Invoke();
          return true;
        });
        this.DisplayExitConfirmationModalWindow(onClickYes, onClickNo);
      }
    }

    /// <summary>
    /// Example: PersonaEdition (2) turns on only toggle 2, makes only panel 2 visible and shows the
    /// persona sheet in PersonaEdition mode. Toggle states change here rather than on click,
    /// because ProfilePanelToggle_Switch reverts each click.
    /// </summary>
    private void SetMode(ProfileScreenMode newMode)
    {
      int modeIndex = (int) newMode;
      int? toggleLength = this.allProfilePanelToggles?.Length;
      int count;
      if (toggleLength.HasValue)
      {
        count = toggleLength.Value;
        for (int toggleIndex = 0; toggleIndex < count; ++toggleIndex)
        {
          IUIToggle profilePanelToggle = this.allProfilePanelToggles[toggleIndex];
          if (profilePanelToggle != null)
            profilePanelToggle.State = toggleIndex == modeIndex;
        }
      }
      int? panelLength = this.allProfilePanels?.Length;
      if (panelLength.HasValue)
      {
        count = panelLength.Value;
        for (int panelIndex = 0; panelIndex < count; ++panelIndex)
          this.allProfilePanels[panelIndex]?.UpdateVisibility(panelIndex == modeIndex);
      }
      PersonaSheet.SheetMode personaSheetMode;
      bool showPersonaSheet = this.ShouldShowPersonaSheet(newMode, out personaSheetMode);
      this.personaSheet.UpdateVisibility(showPersonaSheet);
      if (showPersonaSheet)
        this.personaSheet.SetMode(personaSheetMode);
      this.currentMode = newMode;
    }

    /// <summary>
    /// Overview and AvatarEdition hide the sheet, PersonaEdition shows it in PersonaEdition mode,
    /// and Achievements shows it in Default mode. Count or any other value logs an error and hides
    /// the sheet.
    /// </summary>
    private bool ShouldShowPersonaSheet(
      ProfileScreenMode targetMode,
      out PersonaSheet.SheetMode personaSheetMode)
    {
      personaSheetMode = PersonaSheet.SheetMode.Default;
      switch (targetMode)
      {
        case ProfileScreenMode.Overview:
        case ProfileScreenMode.AvatarEdition:
          return false;
        case ProfileScreenMode.PersonaEdition:
          personaSheetMode = PersonaSheet.SheetMode.PersonaEdition;
          return true;
        case ProfileScreenMode.Achievements:
          return true;
        default:
          Diagnostics.LogError(string.Format("[ProfileScreen] Invalid mode targeted : '{0}'", (object) targetMode));
          return false;
      }
    }

    private void LoadProfileScreenElementIfNecessary<T>(
      ref T uiElement,
      UITransform parent,
      PrefabReference prefab)
      where T : UIComponent
    {
      // Uses Unity's null comparison, so a destroyed component also counts as missing and is
      // recreated.
      if ((UnityEngine.Object) uiElement != (UnityEngine.Object) null)
        return;
      uiElement = parent.InstantiateChild(prefab.Transform).GetComponent<T>();
      uiElement.LoadIfNecessary();
    }

    private void MenuButton_LeftClick(IUIButton button) => this.RequestLeaveCurrentMode((System.Action) (() => WindowsUtils.HideWindow((UIWindow) this)));

    /// <summary>
    /// The toggle's position in allProfilePanelToggles gives the requested mode. Its state is
    /// flipped back at once, so toggles change only through SetMode after the leave request is
    /// confirmed; clicking the current mode's toggle does nothing more.
    /// </summary>
    private void ProfilePanelToggle_Switch(IUIToggle toggle, bool state)
    {
      ProfileScreenMode newMode = (ProfileScreenMode) Array.IndexOf<IUIToggle>(this.allProfilePanelToggles, toggle);
      toggle.State = !state;
      if (newMode == this.currentMode)
        return;
      ProfileScreen.RequestShow(newMode);
    }

    /// <summary>
    /// RequestLeaveMenu returns true when the panel can be left at once; otherwise it returns false
    /// with the callbacks for the save and discard choices.
    /// </summary>
    public interface IPanel
    {
      void Hide(bool instant = false);

      void Show(bool instant = false);

      void UpdateVisibility(bool value, bool instant = false);

      bool RequestLeaveMenu(out System.Action saveCallback, out System.Action discardCallback);
    }

    /// <summary>
    /// Values double as panel and toggle indices; Count is the number of panels and serves as an
    /// upper bound, not as a mode.
    /// </summary>
    public enum ProfileScreenMode
    {
      Overview,
      AvatarEdition,
      PersonaEdition,
      Achievements,
      Count,
    }
  }
}
