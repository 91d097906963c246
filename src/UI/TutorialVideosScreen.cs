/*
 * Window listing tutorial videos. PostLoad collects every non-hidden TutorialVideoUIMapper from
 * DataUtils.AllUIMappers, sorts them by SortPriority and binds one TutorialVideoItem to each.
 * PreUnload unbinds the items and empties the list. The origin set through SetOrigin before
 * showing chooses the back button's text and what leaving does: MainMenu hides this window
 * instantly, while FTUX asks the FTUX screen to step back.
 */
namespace Cyrotor.Mercury.UI
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using Cyrotor.Mercury.Animation;
  using Cyrotor.Mercury.UI.Helpers;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using Cyrotor.UI.Windows;
  using UnityEngine;

  public class TutorialVideosScreen : UIWindow
  {
    [SerializeField]
    private UIButton mainMenuButton;

    [SerializeField]
    private UILabel mainMenuButtonTitle;

    [SerializeField]
    private UITooltip mainMenuButtonTooltip;

    [SerializeField]
    private UITransform tutorialVideoItemsTable;

    [SerializeField]
    private Transform tutorialVideoItemSample;

    /// <summary>
    /// PostLoad appends to this list, so clearing it in PreUnload keeps a later reload from
    /// duplicating entries.
    /// </summary>
    [SerializeField]
    private List<TutorialVideoUIMapper> tutorialVideoUIMappers = new List<TutorialVideoUIMapper>();

    /// <summary>
    /// Defaults to MainMenu, the first enum value, when SetOrigin is never called.
    /// </summary>
    private TutorialVideosScreen.Origin origin;

    public void SetOrigin(TutorialVideosScreen.Origin origin) => this.origin = origin;

    /// <summary>
    /// Only exit events are consumed; every other event returns false without reaching the base
    /// class.
    /// </summary>
    public override bool CatchInputEvent(ref InputEvent inputEvent)
    {
      if (!inputEvent.IsExitEvent())
        return false;
      this.ExitWindow();
      return true;
    }

    protected override void Load()
    {
      ((UIBehaviour) this.mainMenuButton).LoadIfNecessary();
      base.Load();
      this.mainMenuButton.LeftClick += new System.Action<IUIButton>(this.MainMenuButton_LeftClick);
    }

    protected override void Unload()
    {
      this.mainMenuButton.LeftClick -= new System.Action<IUIButton>(this.MainMenuButton_LeftClick);
      base.Unload();
    }

    protected override IEnumerator PostLoad()
    {
      TutorialVideosScreen tutorialVideosScreen = this;
      yield return (object) base.PostLoad();
      int count = Utils.DataUtils.AllUIMappers != null ? Utils.DataUtils.AllUIMappers.Length : 0;
      for (int index1 = 0; index1 < count; ++index1)
      {
        if (Utils.DataUtils.AllUIMappers[index1] is TutorialVideoUIMapper tutorialVideoUIMapper && !((UIMapper) tutorialVideoUIMapper).Hidden)
          tutorialVideosScreen.tutorialVideoUIMappers.Add(tutorialVideoUIMapper);
      }
      // With no matching mappers, the table is left unbuilt.
      if (tutorialVideosScreen.tutorialVideoUIMappers.Count != 0)
      {
        tutorialVideosScreen.tutorialVideoUIMappers.Sort(new System.Comparison<TutorialVideoUIMapper>(tutorialVideosScreen.TutorialVideoUIMapperComparison));
        tutorialVideosScreen.tutorialVideoItemsTable.ReserveChildren(tutorialVideosScreen.tutorialVideoUIMappers.Count, tutorialVideosScreen.tutorialVideoItemSample, "Item");
        tutorialVideosScreen.tutorialVideoItemsTable.RefreshChildren<TutorialVideoItem, TutorialVideoUIMapper>((IList<TutorialVideoUIMapper>) tutorialVideosScreen.tutorialVideoUIMappers, (UITransform.RefreshChildDelegate<TutorialVideoItem, TutorialVideoUIMapper>) ((item, uiMapper, index) => item.Bind(uiMapper)));
      }
    }

    protected override void PreUnload()
    {
      this.tutorialVideoItemsTable.HideChildren<TutorialVideoItem>((UITransform.UpdateChildDelegate<TutorialVideoItem>) (item => item.Unbind()));
      this.tutorialVideoUIMappers.Clear();
      base.PreUnload();
    }

    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      switch (this.origin)
      {
        case TutorialVideosScreen.Origin.MainMenu:
          this.mainMenuButtonTitle.Text = "%CommunityScreen_MainMenuButtonTitle";
          this.mainMenuButtonTooltip.Message = "%CommunityScreen_MainMenuButtonDescription";
          break;
        case TutorialVideosScreen.Origin.FTUX:
          this.mainMenuButtonTitle.Text = "%BackButtonTitle";
          this.mainMenuButtonTooltip.Message = "%BackButtonDescription";
          break;
      }
    }

    /// <summary>
    /// Ascending by SortPriority; for example, priorities 2, 0, 1 end up ordered 0, 1, 2. List.Sort
    /// is not stable, so mappers with equal priorities may appear in any order.
    /// </summary>
    private int TutorialVideoUIMapperComparison(TutorialVideoUIMapper lhs, TutorialVideoUIMapper rhs) => lhs.SortPriority.CompareTo(rhs.SortPriority);

    private void ExitWindow()
    {
      switch (this.origin)
      {
        case TutorialVideosScreen.Origin.MainMenu:
          WindowsUtils.HideWindow((UIWindow) this, true);
          break;
        case TutorialVideosScreen.Origin.FTUX:
          ((IFTUXScreen) WindowsUtils.GetWindow<FTUXScreen>()).RequestPrevious();
          break;
      }
    }

    private void MainMenuButton_LeftClick(IUIButton mainMenuButton) => this.ExitWindow();

    public enum Origin
    {
      MainMenu,
      FTUX,
      PauseMenu,
    }
  }
}
