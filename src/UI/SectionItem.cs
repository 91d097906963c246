/*
 * Lays out one section of an ideological ruler as a row of graduations. Bind stores the section
 * and the sizes, keeps one visible graduation child per integer value from min to max inclusive,
 * and gives each the same width. It also hides surplus children and binds the tooltip to the
 * section's effects. Subclasses can override the min and max hooks and read the protected
 * accessors to change which values get graduations.
 */
using Cyrotor.Extensions;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SectionItem : UIComponent
    {

        #region Inspector Fields

        [SerializeField]
        private UITransform graduationsTable;

        [SerializeField]
        private Transform graduationPrefab;

        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        private UITransform endSeparator;
        #endregion

        private IdeologicalSectionDefinition sectionDefinition;

        #region Public API

        public UITransform EndSeparator
        {
            get
            {
                return this.endSeparator;
            }
        }

        public IdeologicalSectionDefinition SectionDefinition
        {
            get
            {
                return this.sectionDefinition;
            }
        }
        public void Bind(IdeologicalSectionDefinition sectionDefinition, float sectionsTableWidth, float ideologicalAxisRange)
        {
            this.sectionDefinition = sectionDefinition;
            this.sectionsTableWidth = sectionsTableWidth;
            this.ideologicalAxisRange = ideologicalAxisRange;
            // The count is inclusive, e.g. min 2 and max 5 gives 4 graduations.
            int range = this.GetMaxValue() - this.GetMinValue() + 1;
            this.graduationsTable.ReserveChildren(range, this.graduationPrefab, "Item");
            // Spreads range+1 graduations with range gaps over the whole table width; e.g. width
            // 230, range 20 and spacing 1 gives round(210/21) = 10.
            float width = Mathf.Round((this.sectionsTableWidth - ideologicalAxisRange * this.graduationsTable.GetComponent<UITable1D>().Spacing) / (ideologicalAxisRange + 1f));
            for (int i = 0; i < range; i++)
            {
                UITransform uitransform = this.graduationsTable.Children.Data[i];
                uitransform.Width = width;
                uitransform.VisibleSelf = true;
            }
            // Hides children left over from an earlier bind with a larger range.
            for (int j = this.graduationsTable.Children.Count - 1; j >= range; j--)
            {
                this.graduationsTable.Children.Data[j].VisibleSelf = false;
            }
            // The tooltip reads the section's effects through the nested provider below.
            this.tooltip?.Bind(new SectionItem.SectionTooltipTarget(sectionDefinition), null);
        }

        public virtual void Unbind()
        {
            this.tooltip?.Unbind(true);
            this.sectionDefinition = null;
            // Resets the range to the same default 20 as the field initializer.
            this.ideologicalAxisRange = 20f;
        }
        
        /// <summary>
        /// Virtual so a subclass can change which values get graduations.
        /// </summary>
        protected virtual int GetMinValue()
        {
            return this.sectionDefinition.MinValue;
        }
        
        protected virtual int GetMaxValue()
        {
            return this.sectionDefinition.MaxValue;
        }

        protected UITransform GraduationsTable
        {
            get
            {
                return this.graduationsTable;
            }
        }

        protected float SectionsTableWidth
        {
            get
            {
                return this.sectionsTableWidth;
            }
        }

        protected float IdeologicalAxisRange
        {
            get
            {
                return this.ideologicalAxisRange;
            }
        }

        #endregion

        /// <summary>
        /// Exposes the section's effects array through the explicit interface property, keeping the
        /// reference taken at construction.
        /// </summary>
        private class SectionTooltipTarget : ISimulationEventEffectsProvider
        {
            public SectionTooltipTarget(IdeologicalSectionDefinition ideologicalSectionDefinition)
            {
                this.effects = ideologicalSectionDefinition.Effects;
            }

            SimulationEventEffect[] ISimulationEventEffectsProvider.SimulationEventEffects
            {
                get
                {
                    return this.effects;
                }
            }

            private SimulationEventEffect[] effects;
        }

        private float sectionsTableWidth = 230f;

        private float ideologicalAxisRange = 20f;
    }
}
