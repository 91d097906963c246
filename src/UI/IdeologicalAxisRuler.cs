/*
 * Draws one ideological axis as a ruler. Bind stores the axis definition and its range, sets the
 * end icons and tooltips from the axis's UI mapper, and gathers the sections of all orientations
 * into one sorted list. It then creates one SectionItem per section in the table. Refresh maps an
 * axis info (and optionally a preview) to its section and clamped value, and rebinds the
 * ActiveSectionItem only when the section or preview section changed. Hovering the debug button
 * raises MouseHover with the axis name. Unbind clears the definition and lists, so Bind must run
 * again before Refresh.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Extensions;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class IdeologicalAxisRuler : UIComponent
    {
        #region Inspector Fields

        [SerializeField]
        private UIImage leftIcon;

        [SerializeField]
        private UIImage rightIcon;

        [SerializeField]
        private UITooltip leftTooltip;

        [SerializeField]
        private UITooltip rightTooltip;

        /// <summary>
        /// Holds one SectionItem per section; its Width is handed to items to size their
        /// graduations.
        /// </summary>
        [SerializeField]
        private UITransform sectionItemsTable;

        [SerializeField]
        private Transform sectionItemPrefab;

        /// <summary>
        /// Single item showing the current section and an optional preview section; Refresh rebinds
        /// it and moves its graduation.
        /// </summary>
        [SerializeField]
        private ActiveSectionItem activeSectionItem;

        [SerializeField]
        private UIMaterialModifier materialModifier;

        /// <summary>
        /// Optional; every use is null-checked. It carries the hover events and the god-mode click.
        /// </summary>
        [SerializeField]
        private UIButton debugRulerButton;

        /// <summary>
        /// Carries the style tags; RefreshStyle adds the Refused tag while another ruler is
        /// hovered.
        /// </summary>
        [SerializeField]
        private StyleAdditionalTagListeners styleAdditionalTagListeners;

        #endregion

        /// <summary>
        /// Set by Bind and nulled by Unbind; AxisName, Refresh and the debug click dereference it.
        /// </summary>
        private IdeologicalAxisDefinition axisDefinition;

        /// <summary>
        /// MaxValue minus MinValue, e.g. an axis from -10 to 10 gives 20; passed to the items to
        /// compute graduation widths.
        /// </summary>
        private float axisRange;

        #region Public API

        /// <summary>
        /// Raised with true on mouse enter and false on mouse leave, together with the axis name.
        /// </summary>
        public event Action<bool, StaticString> MouseHover;

        public StaticString AxisName
        {
            get
            {
                return this.axisDefinition.Name;
            }
        }

        public UIMaterialModifier MaterialModifier
        {
            get
            {
                return materialModifier;
            }
        }

        public void Bind(IdeologicalAxisDefinition definition)
        {
            this.axisDefinition = definition;
            // Computed once per Bind and reused by every section item and by each active-item
            // rebind.
            this.axisRange = this.axisDefinition.MaxValue - this.axisDefinition.MinValue;

            // The mapper may be null, in which case both icons get UITexture.None.
            IdeologicalAxisUIMapper uiMapper = Utils.DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(this.axisDefinition.Name);
            this.leftIcon.Texture = uiMapper != null ? uiMapper.LeftIcon : UITexture.None;
            this.rightIcon.Texture = uiMapper != null ? uiMapper.RightIcon : UITexture.None;
            if (this.leftTooltip != null && uiMapper != null)
            {
                // The icons fall back to UITexture.None when there is no mapper, and the tooltips
                // are only bound when there is one.
                this.leftTooltipData.Title = uiMapper.LeftTitle;
                this.leftTooltipData.Description = uiMapper.LeftDescription;
                this.leftTooltip.Bind(TooltipUtils.TitleAndDescription, this.leftTooltipData, null);
            }
            if (this.rightTooltip != null && uiMapper != null)
            {
                this.rightTooltipData.Title = uiMapper.RightTitle;
                this.rightTooltipData.Description = uiMapper.RightDescription;
                this.rightTooltip.Bind(TooltipUtils.TitleAndDescription, this.rightTooltipData, null);
            }

            // Rebuilt on every Bind so the lists always match the current definition.
            this.RebuildListsOfOrientationsAndSections();
            // With no sections the table is left as it is.
            if (this.sections.Count == 0)
            {
                return;
            }
            this.ShowSectionItems();
        }

        public void Unbind()
        {
            // Both tooltips are optional, hence the null-conditional calls.
            this.leftTooltip?.Unbind(true);
            this.rightTooltip?.Unbind(true);
            this.axisDefinition = null;
            this.orientations.Clear();
            this.sections.Clear();
        }

        /// <summary>
        /// Refresh without preview rebinds when the section differs or a preview section is still
        /// bound, so leaving preview mode drops the preview. int.MinValue is passed where a preview
        /// value would go.
        /// </summary>
        public void Refresh(ref IdeologicalAxisInfo axisInfo)
        {
            int value;
            IdeologicalSectionDefinition sectionDefinition = this.GetSectionDefinition(ref axisInfo, out value);
            if (this.activeSectionItem.SectionDefinition != sectionDefinition || this.activeSectionItem.PreviewSectionDefinition != null)
            {
                this.activeSectionItem.Unbind();
                this.activeSectionItem.Bind(sectionDefinition, this.sectionItemsTable.Width, this.axisRange, this.axisDefinition.MinValue);
            }
            this.activeSectionItem.UpdateActiveGraduation(value, int.MinValue);
        }

        /// <summary>
        /// Refresh with preview resolves both infos and rebinds only if either resolved section
        /// changed; otherwise only the graduation values move.
        /// </summary>
        public void Refresh(ref IdeologicalAxisInfo axisInfo, ref IdeologicalAxisInfo previewAxisInfo)
        {
            int value;
            IdeologicalSectionDefinition sectionDefinition = this.GetSectionDefinition(ref axisInfo, out value);
            int previewValue;
            IdeologicalSectionDefinition previewSectionDefinition = this.GetSectionDefinition(ref previewAxisInfo, out previewValue);
            if (this.activeSectionItem.SectionDefinition != sectionDefinition || this.activeSectionItem.PreviewSectionDefinition != previewSectionDefinition)
            {
                this.activeSectionItem.Unbind();
                this.activeSectionItem.Bind(sectionDefinition, previewSectionDefinition, this.sectionItemsTable.Width, this.axisRange, this.axisDefinition.MinValue);
            }
            this.activeSectionItem.UpdateActiveGraduation(value, previewValue);
        }

        /// <summary>
        /// The style is refreshed first and then the highlight, and both receive the same instant
        /// flag.
        /// </summary>
        public void RefreshHoverState(bool isHovered = false, bool isOtherHovered = false, bool instant = false)
        {
            this.RefreshStyle(isOtherHovered, instant);
            this.activeSectionItem.ShouldHighlightPreview = isHovered;
            this.activeSectionItem.RefreshHighlight(instant);
        }

        public void SpecificUpdate()
        {
            this.activeSectionItem.SpecificUpdate();
        }
        #endregion

        #region Private API

        /// <summary>
        /// The debug button is loaded before base.Load; its handlers are attached only when it is
        /// assigned.
        /// </summary>
        protected override void Load()
        {
            this.debugRulerButton?.LoadIfNecessary();
            base.Load();
            if (this.debugRulerButton != null)
            {
                this.debugRulerButton.LeftClick += this.DebugRulerButton_LeftClick;
                this.debugRulerButton.MouseEnter += this.Ruler_MouseEnter;
                this.debugRulerButton.MouseLeave += this.Ruler_MouseLeave;
            }
            this.styleAdditionalTagListeners.Reload();
        }

        /// <summary>
        /// Mirrors Load: style listeners are unloaded and the handlers detached before base.Unload.
        /// </summary>
        protected override void Unload()
        {
            this.styleAdditionalTagListeners.Unload();
            if (this.debugRulerButton != null)
            {
                this.debugRulerButton.LeftClick -= this.DebugRulerButton_LeftClick;
                this.debugRulerButton.MouseEnter -= this.Ruler_MouseEnter;
                this.debugRulerButton.MouseLeave -= this.Ruler_MouseLeave;
            }
            base.Unload();
        }

        /// <summary>
        /// Tags are cleared without applying them, the Refused tag is added only when another ruler
        /// is hovered, and then everything is applied in one call.
        /// </summary>
        private void RefreshStyle(bool isOtherHover, bool instant = false)
        {
            this.styleAdditionalTagListeners.ClearTags(false, false);
            if (isOtherHover)
            {
                this.styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Refused, false, false);
            }
            this.styleAdditionalTagListeners.ApplyTags(instant);
        }

        /// <summary>
        /// Finds the orientation by name, then the section by index, and clamps the value into that
        /// section. For example, a section from 3 to 7 with value 9 gives 7. An out-of-range
        /// SectionIndex throws.
        /// </summary>
        private IdeologicalSectionDefinition GetSectionDefinition(ref IdeologicalAxisInfo axisInfo, out int processedValue)
        {
            int orientationIndex = this.axisDefinition.GetOrientationIndex(axisInfo.OrientationName);
            IdeologicalSectionDefinition result = this.axisDefinition.Orientations[orientationIndex].Sections[axisInfo.SectionIndex];
            processedValue = Mathf.Clamp(axisInfo.Value, result.MinValue, result.MaxValue);
            return result;
        }

        /// <summary>
        /// Flattens every orientation's sections into one list and sorts it with the default
        /// comparer; both lists are cleared first because they are reused.
        /// </summary>
        private void RebuildListsOfOrientationsAndSections()
        {
            this.orientations.Clear();
            this.sections.Clear();
            int orientationsCount = this.axisDefinition.Orientations.Length;
            if (orientationsCount == 0)
            {
                return;
            }
            for (int i = 0; i < orientationsCount; i++)
            {
                this.orientations.Add(this.axisDefinition.Orientations[i]);
            }
            // Orientations are sorted before their sections are gathered; the final sort then
            // orders all sections together.
            this.orientations.Sort();
            for (int k = 0; k < orientationsCount; k++)
            {
                int sectionsCount = this.orientations[k].Sections.Length;
                for (int l = 0; l < sectionsCount; l++)
                {
                    this.sections.Add(this.orientations[k].Sections[l]);
                }
            }
            if (this.sections.Count == 0)
            {
                return;
            }
            this.sections.Sort();
        }

        /// <summary>
        /// Hides and unbinds the existing items, reserves one child per section, and binds each
        /// child to its section in list order.
        /// </summary>
        private void ShowSectionItems()
        {
            int sectionsCount = this.sections.Count;
            this.sectionItemsTable.HideChildren<SectionItem>(delegate (SectionItem sectionItem)
            {
                sectionItem.Unbind();
            });
            this.sectionItemsTable.ReserveChildren(sectionsCount, this.sectionItemPrefab, "Section");
            this.sectionItemsTable.RefreshChildren(this.sections, new UITransform.RefreshChildDelegate<SectionItem, IdeologicalSectionDefinition>(this.BindSectionItem), null);
        }

        private void BindSectionItem(SectionItem sectionItem, IdeologicalSectionDefinition sectionDefinition, int index)
        {
            sectionItem.Bind(sectionDefinition, this.sectionItemsTable.Width, this.axisRange);
            // Only the last item hides its end separator, e.g. with 4 sections, indices 0 to 2
            // show one.
            sectionItem.EndSeparator.VisibleSelf = (index < this.sections.Count - 1);
        }

        private void UnbindSectionItem(UITransform sectionTransform)
        {
            sectionTransform.GetTooltip().Unbind(true);
        }

        private void Ruler_MouseLeave(IUIControl source, Vector2 mousePosition)
        {
            this.MouseHover?.Invoke(false, this.AxisName);
        }

        private void Ruler_MouseEnter(IUIControl source, Vector2 mousePosition)
        {
            this.MouseHover?.Invoke(true, this.AxisName);
        }

        /// <summary>
        /// Works only in god mode, and posts an order that moves the axis toward the side of the
        /// active graduation where the click landed.
        /// </summary>
        private void DebugRulerButton_LeftClick(IUIButton button)
        {
            if (!GodMode.Enabled)
            {
                return;
            }
            Vector2 uiglobalMousePosition = InputUtils.GetUIGlobalMousePosition();
            Vector2 center = this.activeSectionItem.ActiveGraduation.GlobalRect.center;
            // A click right of the graduation centre gives +1, and anything else gives -1.
            int speed = (uiglobalMousePosition.x > center.x) ? 1 : -1;
            SandboxManager.PostOrder(new OrderModifyIdeologicalAxis
            {
                IdeologicalAxisName = this.axisDefinition.Name,
                Delta = CheatUtils.GetCheatAmount(speed, 5, false)
            });
        }

        /// <summary>
        /// Reused across binds; Bind and Unbind clear it instead of reallocating.
        /// </summary>
        private List<IdeologicalOrientationDefinition> orientations = new List<IdeologicalOrientationDefinition>();

        /// <summary>
        /// The sorted, flattened sections; this list drives the item table and the separator rule.
        /// </summary>
        private List<IdeologicalSectionDefinition> sections = new List<IdeologicalSectionDefinition>();

        /// <summary>
        /// Reused on each Bind, which overwrites their title and description before binding the
        /// tooltip.
        /// </summary>
        private TitleAndDescription leftTooltipData = new TitleAndDescription();

        private TitleAndDescription rightTooltipData = new TitleAndDescription();
        #endregion
    }
}
