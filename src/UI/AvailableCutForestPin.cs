/*
 * Shows a map pin for a cut-forest action available on one tile. Bind uses the local empire's
 * gradient for the background when the action gives production to a settlement or siege points to
 * a siege, and the lesser empire's colors otherwise. The siege pictogram appears only in the siege
 * case. The tooltip gets localized effect text built from the tile's current terrain and the
 * destination terrain.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class AvailableCutForestPin : Pin<AvailableCutForestInfo>
  {
    [SerializeField]
    private UIRoundImage background;
    [SerializeField]
    private Cyrotor.UI.Interactables.UITooltip tooltip;
    [SerializeField]
    private Cyrotor.UI.UITransform siegePicto;

    public override bool IsBoundTo(AvailableCutForestInfo presentationInfo)
    {
      // Pins match on tile index alone, so two infos for the same tile count as the same binding.
      return this.PresentationInfo.TileIndex == presentationInfo.TileIndex;
    }

    public override void Bind(AvailableCutForestInfo presentationInfo)
    {
      base.Bind(presentationInfo);
      // Each case needs both a non-zero recipient and a positive amount; a recipient with zero or
      // negative gain counts as no recipient.
      bool hasProductionRecipient = presentationInfo.RecipientSettlement != SimulationEntityGUID.Zero && presentationInfo.ProductionGain > 0;
      bool hasSiegeRecipient = presentationInfo.RecipientSiege != SimulationEntityGUID.Zero && presentationInfo.SiegePointNet > 0;
      this.siegePicto.VisibleSelf = hasSiegeRecipient;
      if (hasProductionRecipient || hasSiegeRecipient)
        GameUtils.FillEmpireGradient((int) Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex, this.background.Gradient, false);
      else
        GameUtils.FillGradient(GameUtils.GetLesserEmpireInfo().PrimaryColor, GameUtils.GetLesserEmpireInfo().SecondaryColor, this.background.Gradient);
      ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[(int) presentationInfo.TileIndex];
      // The builder is shared, so it is cleared first; otherwise earlier text would be prepended
      // to this tooltip.
      GameUtils.StringBuilder.Clear();
      GameUtils.ArmyActions.LocalizeCutForestEffects(presentationInfo.Duration, tileInfo.TerrainType, presentationInfo.DestinationTerrainType, presentationInfo.ProductionGain, presentationInfo.RecipientSettlement, presentationInfo.SiegePointNet, presentationInfo.RecipientSiege, GameUtils.StringBuilder);
      this.tooltip.Message = GameUtils.StringBuilder.ToString();
    }
  }
}
