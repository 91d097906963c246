/*
 * Shows the category title and description of a collectible on the highlighted tile. Bind needs a
 * cursor controller and a currently visible tile. GetCollectibleDefinitionAt then scans the
 * snapshot's collectible entries for one on that tile that is available to the local empire, and
 * loads its definition from the database. Unbind empties both labels.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public class CollectibleTooltipBrick : TooltipBrick
  {
    [SerializeField]
    private HorizontalTextSeparator collectibleCategoryTitleLabel;
    [SerializeField]
    private UILabel collectibleCategoryDescriptionLabel;

    public override void Unbind()
    {
      this.collectibleCategoryTitleLabel.Text = string.Empty;
      this.collectibleCategoryDescriptionLabel.Text = string.Empty;
      base.Unbind();
    }

    protected override bool Bind(string message, object target, object context)
    {
      base.Bind(message, target, context);
      if ((UnityEngine.Object) Presentation.Presentation.PresentationCursorController == (UnityEngine.Object) null)
        return false;
      WorldPosition highlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
      // Visibility is required, not just exploration, so a tile that is explored but not visible
      // gives no tooltip.
      if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(highlightedPosition))
        return false;
      CollectibleDefinition collectibleDefinitionAt = this.GetCollectibleDefinitionAt(highlightedPosition);
      if ((UnityEngine.Object) collectibleDefinitionAt == (UnityEngine.Object) null)
        return false;
      StaticString category = collectibleDefinitionAt.Category.ElementName;
      this.collectibleCategoryTitleLabel.Text = Utils.DataUtils.GetTitle(category);
      this.collectibleCategoryDescriptionLabel.Text = Utils.DataUtils.GetDescription(category);
      return true;
    }

    private CollectibleDefinition GetCollectibleDefinitionAt(WorldPosition worldPosition)
    {
      int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      int tileIndex = worldPosition.ToTileIndex();
      ArrayWithFrame<CollectibleInfo> collectibleInfo = Snapshots.GameSnapshot.PresentationData.CollectibleInfo;
      int length = collectibleInfo.Length;
      // A linear scan over all entries where the first match wins, so when several collectibles
      // share a tile only one is shown.
      for (int arrayIndex = 0; arrayIndex < length; ++arrayIndex)
      {
        ref CollectibleInfo info = ref collectibleInfo.Data[arrayIndex];
        // Entries with a negative PoolAllocationIndex are skipped, as are entries not available to
        // the local empire.
        if (info.PoolAllocationIndex >= 0 && info.TileIndex == tileIndex && info.IsAvailableFor(empireIndex))
          return Databases.GetDatabase<CollectibleDefinition>(false).GetValue(info.CollectibleDefinitionName);
      }
      // When no entry matches, this returns null, which makes Bind return false.
      return (CollectibleDefinition) null;
    }
  }
}
