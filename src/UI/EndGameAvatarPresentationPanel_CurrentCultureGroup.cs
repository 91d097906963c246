/*
 * Shows the culture an empire held in a given era, using its label from the faction's UI mapper
 * title, or the raw faction name when there is no mapper, and its card artwork, or none.
 */
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
  public class EndGameAvatarPresentationPanel_CurrentCultureGroup : UIComponent
  {
    [UnityEngine.SerializeField]
    private UIAbstractImage artwork;
    [UnityEngine.SerializeField]
    private UILabel cultureLabel;
    [UnityEngine.SerializeField]
    private UITransform transcendanceGroup;

    public void Refresh(
      ref Mercury.Interop.CivilizationInfo civilizationInfo,
      int eraIndex)
    {
      StaticString elementName = civilizationInfo.EraSummariesByEraIndex[eraIndex].FactionDefinitionName;
      FactionUIMapper uiMapper = Utils.DataUtils.GetUIMapper<FactionUIMapper>(elementName);
      this.cultureLabel.Text = uiMapper?.Title ?? elementName.ToString();
      this.artwork.Texture = uiMapper?.GetImage(DataUtils.ImageSize.FactionCard) ?? UITexture.None;
      bool isTranscendance = civilizationInfo.EraSummariesByEraIndex[eraIndex].EraStartType == Mercury.Interop.EraSummaryInfo.StartType.Transcendance;
      // The transcendance group is optional; when it is assigned, it shows only for eras whose
      // start type is Transcendance.
      if (!((UnityEngine.Object) this.transcendanceGroup != (UnityEngine.Object) null))
        return;
      this.transcendanceGroup.VisibleSelf = isTranscendance;
    }
  }
}
