/*
 * One technology row in a cultural osmosis sale panel. Bind fills the title, a separator sized to
 * it, the tooltip and the unlock list from the technology's UI mapper, then shows the row; Unbind
 * hides the row, clears the stored info and unbinds the unlocks. DoPostLoad is a coroutine that
 * reserves unlock items and starts the row hidden.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mercury;
using System;
using System.Collections;
using UnityEngine;
using Cyrotor.Mercury.Data.Tutorial;

namespace Cyrotor.Mercury.UI
{
    public class CulturalOsmosisAppendixSalePanel_TechnologyItem : UIComponent
    {
        #region Fields
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel title = null;
        [SerializeField]
        private Cyrotor.UI.UITransform titleSeparator = null;
        [SerializeField]
        private TechnologyUnlocksGroup unlocksGroup = null;
        [SerializeField]
        private UITooltip technologyTooltip = null;

        [NonSerialized]
        private TitleAndDescription tooltipTarget = new TitleAndDescription();
        #endregion

        #region Properties
        public Mercury.Interop.TechnologyInfo TechnologyInfo { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Yields until eight unlock items are reserved, then hides the row so it stays hidden
        /// until Bind.
        /// </summary>
        public IEnumerator DoPostLoad()
        {
            yield return unlocksGroup.DoReserveUnlockItems(8);

            this.UITransform.VisibleSelf = false;
        }

        public void PreUnload()
        {
        }

        public void Bind(ref TechnologyInfo technologyInfo)
        {
            // TechnologyInfo is stored before the mapper lookup, so on a missing mapper the error
            // is logged and the row keeps its previous text and visibility while holding the new
            // info.
            this.TechnologyInfo = technologyInfo;

            TechnologyUIMapper technologyUIMapper = null;

            if (!Utils.DataUtils.TryGetUIMapper(technologyInfo.TechnologyDefinitionName, out technologyUIMapper))
            {
                Diagnostics.LogError($"TechnologyUIMapper '{technologyInfo.TechnologyDefinitionName}' does not exist.");
                return;
            }

            string titleText = string.Empty;

            // In god mode the title shows the raw definition name as debug text. Otherwise it is
            // the localized mapper title together with the formatted number of remaining research
            // turns.
            if (GodMode.Enabled)
                titleText = Utils.TextUtils.DebugInfoText(this.TechnologyInfo.TechnologyDefinitionName.ToString());
            else
            {
                string researchDurationFormatted = Utils.FormatUtils.FormatDuration(this.TechnologyInfo.NumberOfRemainingResearchTurn);
                titleText = Utils.TextUtils.Localize("%TechnologyItemOsmosisResearchDuration", technologyUIMapper.Title, researchDurationFormatted);
            }

            this.title.Text = titleText;
            // The separator width is read from the title's measured width, so it must be set after
            // the text.
            this.titleSeparator.Width = this.title.TextWidthWithMargins;

            // The same target object is reused on every bind, and its fields are overwritten
            // before the tooltip is bound.
            this.tooltipTarget.Title = technologyUIMapper.Title;
            this.tooltipTarget.Description = technologyUIMapper.Description;
            this.tooltipTarget.DebugInfo = this.TechnologyInfo.TechnologyDefinitionName.ToString();
            this.technologyTooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, this.tooltipTarget);

            this.unlocksGroup.Bind(technologyInfo.UnlockInfo);

            this.UITransform.VisibleSelf = true;
        }

        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;
            this.TechnologyInfo = default(TechnologyInfo);
            this.unlocksGroup.Unbind();
        }
        #endregion
    }
}
