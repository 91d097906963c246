/*
 * Shows one session slot on the loading screen. Bind stores a slot index, and Refresh uses that
 * index to read the slot's name, colour and game client state from the multiplayer presentation
 * helpers. Human slots show the user name, and other slots show their persona's name. The state
 * label and picto are hidden when the state is None. Otherwise they are filled from the state's
 * enum UI mapper, falling back to error text and a white texture.
 */
namespace Cyrotor.Mercury.UI

{
using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Session;
  using Cyrotor.Mercury.UI.Helpers;
  using Cyrotor.UI;
  using Cyrotor.UI.Renderers;

  using UnityEngine;

  public class LoadingScreen_SessionSlotItem : UIComponent
  {
    #region Unity exposed members

    [SerializeField]
    private UILabel playerNameLabel;

    [SerializeField]
    private UILabel gameClientStateLabel;

    [SerializeField]
    private UIAbstractImage gameClientStateImage;

    #endregion


    #region Fields

    /// <summary>
    /// -1 means unbound; Bind sets the index and Unbind restores -1. Refresh looks up every value
    /// it shows by this index, so it only gives meaningful output after Bind.
    /// </summary>
    private int slotIndex = -1;

    #endregion


    #region Methods

    public void Bind(Session session, int slotIndex)
    {
      this.slotIndex = slotIndex;
    }

    public void Unbind()
    {
      this.slotIndex = -1;
    }

    public void Refresh()
    {
      SessionSlot sessionSlot = PresentationUtils.Multiplayer.GetSessionSlot(this.slotIndex);

      this.playerNameLabel.Text = sessionSlot.IsHuman
        ? sessionSlot.UserName
        : sessionSlot.PersonaSummary.PersonaContent.Name;

      this.playerNameLabel.Color = PresentationUtils.Multiplayer.GetSessionSlotColor(this.slotIndex, EmpireColor.Secondary);

      UIGameClientState gameClientState = PresentationUtils.Multiplayer.GetSlotGameClientState(this.slotIndex);
      bool hasGameClientState = gameClientState != UIGameClientState.None;

      this.gameClientStateLabel.UITransform.VisibleSelf = hasGameClientState;
      this.gameClientStateImage.UITransform.VisibleSelf = hasGameClientState;

      if(hasGameClientState == false)
      {
        return;
      }

      UIMapper gameClientStateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(gameClientState);
      this.gameClientStateLabel.Text = gameClientStateMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
      this.gameClientStateImage.Texture = gameClientStateMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
    }

    #endregion
  }
}
