/*
 * A tab button for one constructible section that turns a toggle click into a Switch event
 * carrying that section. Bind resolves the section's UI mapper and tooltip description. Refresh
 * shows a picto and a count-localized title, except on the Dashboard tab, which shows its plain
 * title and no picto. Reduce shrinks the title to a bracketed count, and ComputeWantedWidth
 * measures the tab for layout.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
    public class SettlementScreen_ConstructibleSectionTabItem : UIComponent {
        #region Inspector

        [SerializeField] private UITable1D layout = null;
        [SerializeField] private UIAbstractImage picto = null;
        [SerializeField] private UILabel title = null;

        [SerializeField] private UIToggle toggle = null;
        [SerializeField] private UITooltip tooltip = null;

        #endregion

        #region Fields

        /// <summary>
        /// Reused tooltip data: Bind sets the description, Refresh sets the title, and Unbind
        /// clears it.
        /// </summary>
        [System.NonSerialized] private TitleAndDescription tooltipTarget = new TitleAndDescription();

        [System.NonSerialized] private ConstructibleSection constructibleSection = ConstructibleSection.None;
        private ConstructibleSectionUIMapper constructibleSectionUIMapper = null;

        #endregion

        #region Properties

        public ConstructibleSection ConstructibleSection { get { return this.constructibleSection; } }

        #endregion

        #region Events

        /// <summary>
        /// Raised on every toggle switch, on or off, with the bound section (None after Unbind).
        /// </summary>
        public event System.Action<ConstructibleSection> Switch;

        #endregion

        #region Public API

        public void Bind(ConstructibleSection constructibleSection) {
            this.constructibleSection = constructibleSection;

            this.constructibleSectionUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<ConstructibleSectionUIMapper>(constructibleSection);
            this.tooltipTarget.Description = this.constructibleSectionUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper '" + constructibleSection.ToString() + "'");
            this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);
        }

        public void Unbind() {
            this.constructibleSection = ConstructibleSection.None;
            this.constructibleSectionUIMapper = null;

            this.tooltipTarget.Clear();
            this.tooltip.Unbind(true);
        }

        public void SetState(bool value) {
            this.toggle.State = value;
        }

        /// <summary>
        /// With no mapper the tab is always shown; otherwise only statuses in the mapper's list
        /// show it, and a null or empty list hides it.
        /// </summary>
        public bool ShouldBeShown(Cyrotor.Mercury.Data.Simulation.SettlementStatuses currentSettlementStatus) {
            if (this.constructibleSectionUIMapper == null) {
                return true;
            }
            var shownForSectionCount = this.constructibleSectionUIMapper.ShownForTheseSettlementStatuses?.Length ?? 0;
            for (int shownForSectionIndex = 0; shownForSectionIndex < shownForSectionCount; ++shownForSectionIndex) {
                if (this.constructibleSectionUIMapper.ShownForTheseSettlementStatuses[shownForSectionIndex] == currentSettlementStatus) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The count is used only for non-Dashboard tabs. The tooltip title copies whatever text
        /// ends up in the label.
        /// </summary>
        public void Refresh(int count) {
            var isDashboard = (this.constructibleSection == ConstructibleSection.Dashboard);
            this.picto.UITransform.VisibleSelf = !isDashboard;
            if (isDashboard) {
                this.title.Text = this.constructibleSectionUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            } else {
                this.picto.Texture = this.constructibleSectionUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
                this.title.Text = (this.constructibleSectionUIMapper != null) ? Utils.TextUtils.Localize(this.constructibleSectionUIMapper.Title, count) : Utils.TextUtils.ErrorText("Missing UIMapper");
            }
            this.tooltipTarget.Title = this.title.Text;
        }

        /// <summary>
        /// Only the label changes; the picto and tooltip title keep what the last Refresh set.
        /// Dashboard tabs keep their full title.
        /// </summary>
        public void Reduce(int count) {
            if (this.constructibleSection == ConstructibleSection.Dashboard) {
                return;
            }

            this.title.Text = "(" + Utils.FormatUtils.FormatAmount(count) + ")";
        }

        /// <summary>
        /// Width is the label's text width with margins plus twice the layout margin, plus picto
        /// width and spacing for non-Dashboard tabs. Example: text 60, margin 4, picto 24, spacing
        /// 6 gives 60 + 8 + 24 + 6 = 98.
        /// </summary>
        public float ComputeWantedWidth() {
            var isDashboard = (this.constructibleSection == ConstructibleSection.Dashboard);
            var wantedWidth = this.title.TextWidthWithMargins + (this.layout.Margin * 2f);
            if (!isDashboard) {
                wantedWidth += this.picto.UITransform.Width + this.layout.Spacing;
            }
            return wantedWidth;
        }

        #endregion Public API

        #region Internals

        /// <summary>
        /// The toggle is loaded before base.Load and before its Switch event is subscribed; Unload
        /// removes the handler.
        /// </summary>
        protected override void Load() {
            this.toggle.LoadIfNecessary();

            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload() {
            this.toggle.Switch -= this.Toggle_Switch;

            base.Unload();
        }

        private void Toggle_Switch(IUIToggle source, bool state) {
            this.Switch?.Invoke(this.constructibleSection);
        }

        #endregion Internals

    }
}
