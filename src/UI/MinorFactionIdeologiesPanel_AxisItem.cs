  /*
   * Shows one ideological axis as a strip with an icon and tooltip at each end and a row of
   * section items between them. It also marks where the local empire and a minor empire sit on
   * that strip. Bind reads the axis definition, fills both end tooltips from the axis UI mapper,
   * and lays out the sorted sections. Refresh must follow a Bind because it reads the axis minimum
   * and the range that Bind stores. Refresh moves the cursors and sets one style tag from the
   * minor empire's leaning.
   */
  using Cyrotor;
  using Cyrotor.Mercury.Data;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using Cyrotor.UI.Text;
  using Cyrotor.UI.TextTable;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using Cyrotor.Mercury.UI.Tooltips;

  namespace Cyrotor.Mercury.UI
  {
    public class MinorFactionIdeologiesPanel_AxisItem : UIComponent
    {
      [SerializeField]
      private UIImage leftIcon;
      [SerializeField]
      private UIImage rightIcon;
      [SerializeField]
      private UITooltip leftTooltip;
      [SerializeField]
      private UITooltip rightTooltip;
      [SerializeField]
      private UITransform sectionItemsTable;
      [SerializeField]
      private Transform sectionItemPrefab;
      [SerializeField]
      private MinorFactionIdeologiesPanel_AxisCursors activeSectionItem;
      [SerializeField]
      private StyleAdditionalTagListeners styleTagsListeners;
      /// <summary>
      /// Set by Bind and nulled by Unbind; Refresh and RebuildListsOfOrientationsAndSections
      /// dereference it, so they need a bound axis.
      /// </summary>
      private IdeologicalAxisDefinition axisDefinition;
      /// <summary>
      /// Width of the axis in value units, for example MinValue -5 and MaxValue 5 give 10; section
      /// items and cursors receive it together with the table width.
      /// </summary>
      private int axisRange;
      /// <summary>
      /// Scratch lists that are cleared and refilled on each rebuild rather than reallocated.
      /// </summary>
      private List<IdeologicalOrientationDefinition> orientations = new List<IdeologicalOrientationDefinition>();
      private List<IdeologicalSectionDefinition> sections = new List<IdeologicalSectionDefinition>();
      /// <summary>
      /// The end tooltips are bound to these same instances, so Bind fills them before binding and
      /// Unbind clears them.
      /// </summary>
      private TitleAndDescription leftTooltipData = new TitleAndDescription();
      private TitleAndDescription rightTooltipData = new TitleAndDescription();

      public StaticString AxisName => ((OdinDatatableElement) axisDefinition).Name;

      public void Bind(IdeologicalAxisDefinition definition)
      {
        axisDefinition = definition;
        axisRange = axisDefinition.MaxValue - axisDefinition.MinValue;
        // The mapper is looked up by axis name; when none exists, the icons are blanked and both
        // tooltips carry error text plus debug info naming the axis and side.
        IdeologicalAxisUIMapper UIMapper = Utils.DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(((OdinDatatableElement) axisDefinition).Name);
        if ((Object) UIMapper != (Object) null)
        {
          ((UIAbstractImage) leftIcon).Texture = UIMapper.LeftIcon;
          ((UIAbstractImage) rightIcon).Texture = UIMapper.RightIcon;
          this.leftTooltipData.Title = UIMapper.LeftTitle;
          this.leftTooltipData.Description = UIMapper.LeftDescription;
          this.rightTooltipData.Title = UIMapper.RightTitle;
          this.rightTooltipData.Description = UIMapper.RightDescription;
        }
        else
        {
          ((UIAbstractImage) leftIcon).Texture = UITexture.None;
          ((UIAbstractImage) rightIcon).Texture = UITexture.None;
          this.leftTooltipData.Title = Utils.TextUtils.ErrorText("Missing  UIMapper");
          this.leftTooltipData.Description = Utils.TextUtils.ErrorText($"Missing IdeologicalAxisUIMapper: '{((OdinDatatableElement) axisDefinition).Name}'");
          this.leftTooltipData.DebugInfo = $"{((OdinDatatableElement) axisDefinition).Name} : Left";
          this.rightTooltipData.Title = Utils.TextUtils.ErrorText("Missing  UIMapper");
          this.rightTooltipData.Description = Utils.TextUtils.ErrorText($"Missing IdeologicalAxisUIMapper: '{((OdinDatatableElement) axisDefinition).Name}'");
          this.rightTooltipData.DebugInfo = $"{((OdinDatatableElement) axisDefinition).Name} : Right";
        }
        leftTooltip.Bind(Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, this.leftTooltipData);
        rightTooltip.Bind(Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, this.rightTooltipData);
        RebuildListsOfOrientationsAndSections();
        // With no sections the table's children are not touched at all.
        if (this.sections.Count == 0)
          return;
        ShowSectionItems();
      }

      public void Unbind()
      {
        leftTooltip.Unbind();
        this.leftTooltipData.Clear();
        rightTooltip.Unbind();
        this.rightTooltipData.Clear();
        axisDefinition = (IdeologicalAxisDefinition) null;
        this.orientations.Clear();
        this.sections.Clear();
      }

      public void Refresh(
        int localEmpireIndex,
        int minorEmpireIndex,
        ref IdeologicalAxisInfo localEmpireAxisInfo,
        ref IdeologicalAxisInfo minorEmpireAxisInfo)
      {
        activeSectionItem.RefreshEmpires(localEmpireIndex, minorEmpireIndex);
        // The value is shifted so MinValue maps to 0, for example MinValue -5 and Value 3 give 8.
        int localEmpireIdeologyValue = localEmpireAxisInfo.Value - axisDefinition.MinValue;
        // -1 stays when the minor empire is neutral; shifted values are 0 or more whenever Value
        // is at least MinValue, so -1 cannot clash with them.
        int minorEmpireIdeologyValue = -1;
        // Value is an int, so only exactly 0 counts as neither left nor right.
        bool leansLeft = minorEmpireAxisInfo.Value <= -1;
        bool leansRight = minorEmpireAxisInfo.Value >= 1;
        if (leansLeft || leansRight)
          minorEmpireIdeologyValue = minorEmpireAxisInfo.Value - axisDefinition.MinValue;
        activeSectionItem.RefreshValues(localEmpireIdeologyValue, minorEmpireIdeologyValue, axisRange, sectionItemsTable.Width);
        // The flags are mutually exclusive and the third is their joint negation, so exactly one
        // tag gets applied.
        RefreshStyleTags(leansLeft, leansRight, !leansLeft && !leansRight);
      }

      protected override void Load()
      {
        base.Load();
        // The tag listeners are reloaded after the base load and unloaded before the base unload.
        styleTagsListeners.Reload();
      }

      protected override void Unload()
      {
        styleTagsListeners.Unload();
        base.Unload();
      }

      private void RebuildListsOfOrientationsAndSections()
      {
        this.orientations.Clear();
        this.sections.Clear();
        // An axis with no orientations leaves both lists empty.
        int length = axisDefinition.Orientations.Length;
        if (length == 0)
          return;
        for (int index = 0; index < length; ++index)
          this.orientations.Add(axisDefinition.Orientations[index]);
        // Uses the definition type's default comparer; sections are gathered in this sorted
        // orientation order.
        this.orientations.Sort();
        for (int index = 0; index < length; ++index)
        {
          IdeologicalSectionDefinition[] sections = this.orientations[index].Sections;
          int sectionCount = sections.Length;
          for (int sectionIndex = 0; sectionIndex < sectionCount; ++sectionIndex)
            this.sections.Add(sections[sectionIndex]);
        }
        if (this.sections.Count == 0)
          return;
        // The final sort runs over sections from all orientations together, so it decides the
        // displayed order.
        this.sections.Sort();
      }

      private void ShowSectionItems()
      {
        int sectionCount = this.sections.Count;
        // Existing children are hidden and unbound first, so reused items from an earlier axis
        // keep no old binding.
        sectionItemsTable.HideChildren<SectionItem>((UITransform.UpdateChildDelegate<SectionItem>) (sectionItem => sectionItem.Unbind()));
        sectionItemsTable.ReserveChildren(sectionCount, this.sectionItemPrefab, "Section");
        sectionItemsTable.RefreshChildren<SectionItem, IdeologicalSectionDefinition>((IList<IdeologicalSectionDefinition>) this.sections, new UITransform.RefreshChildDelegate<SectionItem, IdeologicalSectionDefinition>(BindSectionItem));
      }

      private void BindSectionItem(
        SectionItem sectionItem,
        IdeologicalSectionDefinition sectionDefinition,
        int index)
      {
        sectionItem.Bind(sectionDefinition, sectionItemsTable.Width, axisRange);
        // Only the last item hides its end separator, for example with 3 sections, indices 0 and 1
        // show it and 2 does not.
        sectionItem.EndSeparator.VisibleSelf = index < this.sections.Count - 1;
      }

      private void UnbindSectionItem(UITransform sectionTransform)
      {
        sectionTransform.GetTooltip().Unbind();
      }

      private void RefreshStyleTags(bool isLeft, bool isRight, bool isInactive)
      {
        // Clearing first stops tags from the previous refresh from accumulating.
        styleTagsListeners.ClearTags();
        if (isLeft)
          styleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Left);
        if (isRight)
          styleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Right);
        if (isInactive)
          styleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Inactive);
        styleTagsListeners.ApplyTags();
      }
    }
  }
