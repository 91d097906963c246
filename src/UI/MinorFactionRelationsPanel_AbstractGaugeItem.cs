/*
 * Abstract base for one patronage gauge bar of a major empire toward the minor faction. BindEmpire
 * sets its color and tooltip title, BindPatronageDefinition sets the shared maximum, and Refresh
 * resizes the outer bar to the projected stock and splits it between a stock part and a net-change
 * part. The tooltip target is refilled from the live snapshot on each refresh. In god mode, a
 * debug button posts an order that forces this empire's stock up by a cheat amount.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// A data friendly unique gauge instance, meant for major empire relation.
    /// </summary>
    public abstract class MinorFactionRelationsPanel_AbstractGaugeItem : UIComponent
    {
        // Description in variable name since it is only exposed at a lower level than the Abstract class, see BindPatronageDefinition()
        /// <summary>
        /// Defines the maximum gauge value that a relation may reach, shared between all gauges.
        /// </summary>
        public FixedPoint MaxValue => this.patronageDefinition?.MaximumPatronGauge ?? (FixedPoint)100;

        #region Fields

        /// <summary>
        /// Shared with subclasses; the panel's Unbind clears it and unbinds the tooltip that reads
        /// it.
        /// </summary>
        protected TooltipTarget tooltipTarget = new TooltipTarget();

        protected int empireIndex = -1;

        /// <summary>
        /// Last stock seen by Refresh, kept only as the base for the debug cheat amount.
        /// </summary>
        private FixedPoint currentStock = FixedPoint.Zero;

        [SerializeField]
        private UIAbstractImage gaugeStock;

        [SerializeField]
        private UIAbstractImage gaugeNet;

        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        private UIButton debugButton;

        // this value is expected to be set time-to-time
        private PatronageDefinition patronageDefinition;

        #endregion
        
        #region IGaugeItem

        /// <summary>
        /// Collapses the bar to zero width until the first Refresh sizes it.
        /// </summary>
        public virtual void BindEmpire(int majorEmpireIndex)
        {
            this.empireIndex = majorEmpireIndex;
            this.gaugeStock.Color = GameUtils.GetEmpireColor(this.empireIndex);

            SetAnchorsPercent(this.UITransform, FixedPoint.Zero, FixedPoint.Zero);

            this.tooltipTarget.Title = GameUtils.GetEmpireName(this.empireIndex);
            this.tooltip.Bind(TooltipUtils.MinorFactionRelationScore, this.tooltipTarget);
        }

        public virtual void BindPatronageDefinition(PatronageDefinition patronageDefinition)
        {
            // Compares definition names, so rebinding the same definition is a no-op.
            if (this.patronageDefinition != null && this.patronageDefinition.Name == patronageDefinition.Name)
            {
                return;
            }

            this.patronageDefinition = patronageDefinition;
            this.tooltipTarget.MaximumRelationScore = this.MaxValue;
        }

        public virtual void Unbind()
        {
            this.empireIndex = -1;
            this.patronageDefinition = null;
            this.currentStock = FixedPoint.Zero;

            this.tooltipTarget.Clear();
            this.tooltip.Unbind(true);
        }

        /// <summary>
        /// The rank argument is not used here; subclasses may override this method to use it.
        /// </summary>
        public virtual void Refresh(ref PatronageRelationWithMajor relation, int rank)
        {
            this.currentStock = relation.PatronageStock;
            this.RefreshGauge(ref relation);
            this.RefreshTooltip();
        }

        #endregion

        #region Events

        protected override void Load()
        {
            // Components
            this.debugButton.LoadIfNecessary();

            base.Load();

            this.debugButton.LeftClick += this.DebugButton_LeftClick;
        }

        protected override void Unload()
        {
            this.debugButton.LeftClick -= this.DebugButton_LeftClick;

            base.Unload();
        }

        #endregion

        #region Draw
        // Copied from MinorFactionRelationsPanel_LocalEmpireGaugeItem cause this code could be generic for all civilisations like Technology dots and Research Gauge
        private static void SetAnchorsPercent(UITransform target, FixedPoint leftBorderPercent, FixedPoint rightBorderPercent)
        {
            UIBorderAnchor rightAnchor = target.RightAnchor;
            rightAnchor.SetPercent((float)rightBorderPercent);
            target.RightAnchor = rightAnchor;

            UIBorderAnchor leftAnchor = target.LeftAnchor;
            leftAnchor.SetPercent((float)leftBorderPercent);
            target.LeftAnchor = leftAnchor;
        }

        /// <summary>
        /// The outer bar spans stock plus any positive net, clamped to MaxValue; the stock part
        /// spans stock minus any negative net, as a share of that. With max 100, stock 40 and net
        /// +10, the bar is 0.5 wide and split at 0.8. With net -10, it is 0.4 wide and split at
        /// 0.75, so the tail shows what will be lost.
        /// </summary>
        private void RefreshGauge(ref PatronageRelationWithMajor relation)
        {
            FixedPoint positiveNet = FixedPoint.Max(relation.PatronageNet, FixedPoint.Zero);
            FixedPoint negativeNet = -FixedPoint.Min(relation.PatronageNet, FixedPoint.Zero);
            FixedPoint gaugeStockProjected = FixedPoint.Clamp(relation.PatronageStock + positiveNet, 0, this.MaxValue);
            FixedPoint gaugeStock = relation.PatronageStock - negativeNet;

            SetAnchorsPercent(this.UITransform, FixedPoint.Zero, gaugeStockProjected / this.MaxValue);
            // Skips the inner split for an empty bar, avoiding a division by zero.
            if (gaugeStockProjected > FixedPoint.Epsilon)
            {
                FixedPoint stockPercent = gaugeStock / gaugeStockProjected;

                this.gaugeNet.Color = relation.PatronageNet >= FixedPoint.Zero ? GameUtils.GetEmpireColor(this.empireIndex) : GameUtils.GetEmpireColor(this.empireIndex);

                SetAnchorsPercent(this.gaugeStock.UITransform, FixedPoint.Zero, stockPercent);
                SetAnchorsPercent(this.gaugeNet.UITransform, stockPercent, FixedPoint.One);
            }
        }

        /// <summary>
        /// MinorEmpireIndex is taken from the settlement cursor despite the local variable's name.
        /// This method requires a bound definition, because the empire's gauge level indexes its
        /// ordered levels.
        /// </summary>
        private void RefreshTooltip()
        {
            int localEmpireIndex = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;

            // Most properties may change depending on the input
            this.tooltipTarget.MinorEmpireIndex = localEmpireIndex;
            this.tooltipTarget.MajorEmpireIndex = this.empireIndex;

            MinorPatronageSnapshot.Data patronageData = Snapshots.MinorPatronageSnapshot.PresentationData;
            this.tooltipTarget.RankedMajorEmpirePatrons = patronageData.RankedMajorEmpirePatron;
            this.tooltipTarget.PatronageRelationWithMajors = patronageData.RelationWithMajors;

            int gaugeLevel = patronageData.RelationWithMajors[this.empireIndex].GaugeLevel;
            this.tooltipTarget.MinorPatronageGaugeLevel = this.patronageDefinition.OrderedPatronageLevels[gaugeLevel];
        }
        #endregion

        #region Cheats
        private void DebugButton_LeftClick(IUIButton _button)
        {
            // Only acts in god mode and for a bound gauge; the requested stock is truncated to int
            // and clamped between 0 and MaxValue.
            if (Cyrotor.Mercury.Presentation.GodMode.Enabled && this.empireIndex >= 0)
            {
                int currentStock = (int)this.currentStock;
                int cheatAmout = CheatUtils.GetCheatAmount();
                SandboxManager.PostOrder(new OrderForcePatronageStock
                {
                    MajorEmpireIndex = (byte)this.empireIndex,
                    MinorEmpireIndex = (byte)Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex,
                    DesiredPatronageStock = Mathf.Clamp(currentStock + cheatAmout, 0, (int)this.MaxValue)
                });
            }
        }
        #endregion
        
        /// <summary>
        /// Data handed to the relation score tooltip; Clear restores the defaults, with both empire
        /// indices set to -1 and the arrays set to null.
        /// </summary>
        protected class TooltipTarget : ITitleProvider, IMinorRelationProvider, IMinorPatronageScoresProvider, IMinorPatronageLevelProvider
        {
            public string Title { get; set; } = string.Empty;

            public int MinorEmpireIndex { get; set; } = -1;

            public int MajorEmpireIndex { get; set; } = -1;

            public FixedPoint MaximumRelationScore { get; set; } = FixedPoint.Zero;

            public int[] RankedMajorEmpirePatrons { get; set; } = null;

            public PatronageRelationWithMajor[] PatronageRelationWithMajors { get; set; } = null;

            public MinorPatronageGaugeLevel MinorPatronageGaugeLevel { get; set; }

            public void Clear()
            {
                this.Title = string.Empty;
                this.MinorEmpireIndex = MajorEmpireIndex = -1;
                this.MaximumRelationScore = FixedPoint.Zero;
                this.RankedMajorEmpirePatrons = null;
                this.PatronageRelationWithMajors = null;
                this.MinorPatronageGaugeLevel = default;
            }
        }
    }
}
