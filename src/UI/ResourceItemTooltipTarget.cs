/*
 * Holds the data a resource tooltip reads and exposes it through the provider interfaces it
 * implements. Title, description, image and debug text come from a UIMapper, which is looked up by
 * name when only a name or a definition is known. The other properties are assigned directly by
 * the owner. Clear returns every field to its empty value before the base reset.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using Cyrotor.Framework;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Data.Simulation.Costs;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.UI.Tooltips;
  using Cyrotor.UI;
  using UnityEngine;

  public class ResourceItemTooltipTarget : TitleAndDescription, IImageProvider, IResourceDefinitionProvider, IResourceTypeProvider, IResourcePrerequisitesProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IEmpireIndexProvider
  {
    /// <summary>
    /// Public field so the owner can set it; -1 means no empire, as after Clear.
    /// </summary>
    public int EmpireIndex = -1;

    //--

    public UITexture Image { get; set; }

    public ResourceDefinition ResourceDefinition { get; set; }

    public ResourceType ResourceType
    {
      // Yields ResourceType.Count when no definition is set.
      get { return this.ResourceDefinition?.ResourceType ?? ResourceType.Count; }
    }

    public ResourceAccessInfo[] ResourceAccessInfos { get; set; }

    /// <summary>
    /// Kept separately from the array length; Clear sets it to -1.
    /// </summary>
    public int ResourceAccessInfosCount { get; set; }

    public ProductionCostType ProductionCostType { get; set; }

    public FixedPoint ProductionCost { get; set; }

    public FixedPoint MoneyInstantCost { get; set; }

    public FixedPoint CultureInstantCost { get; set; }

    public bool CanAffordCultureCost { get; set; }

    public FixedPoint PopulationInstantCost { get; set; }

    public bool CanAffordPopulationCost { get; set; }

    int IEmpireIndexProvider.EmpireIndex => this.EmpireIndex;

    //--

    public void Refresh(ResourceDefinition resourceDefinition)
    {
      // Looks up the mapper by the definition's name first, then stores the definition, which the
      // other two overloads leave untouched.
      this.Refresh(resourceDefinition.Name);
      this.ResourceDefinition = resourceDefinition;
    }

    public void Refresh(StaticString uiMapperName)
    {
      UIMapper uiMapper = DataUtils.GetUIMapper(uiMapperName);
      if (uiMapper != null)
      {
        this.Refresh(uiMapper);
      }
      else
      {
        // Without a mapper, the raw name becomes the title and the description carries an error
        // text, so the tooltip still has content.
        this.Title = uiMapperName.ToString();
        this.Description = TextUtils.ErrorText("Missing UIMapper");
        this.Image = UITexture.None;
        this.DebugInfo = string.Empty;
      }
    }

    public void Refresh(UIMapper uiMapper)
    {
      // Takes a non-null mapper; the name overload is the one that handles a missing mapper.
      this.Title = uiMapper.Title;
      this.Description = uiMapper.Description;
      // Uses the tooltip-size image, while resource items use the picto size.
      this.Image = uiMapper.GetImage(DataUtils.ImageSize.Tooltip);
      this.DebugInfo = uiMapper.Name.ToString();
    }

    //--

    public override void Clear()
    {
      this.Image = UITexture.None;
      this.ResourceDefinition = null;
      this.ResourceAccessInfos = null;
      this.ResourceAccessInfosCount = -1;
      this.ProductionCostType = ProductionCostType.Undefined;
      this.ProductionCost = FixedPoint.Zero;
      this.MoneyInstantCost = FixedPoint.Zero;
      this.CultureInstantCost = FixedPoint.Zero;
      this.CanAffordCultureCost = false;
      this.PopulationInstantCost = FixedPoint.Zero;
      this.CanAffordPopulationCost = false;
      this.EmpireIndex = -1;

      base.Clear();
    }
  }
}
