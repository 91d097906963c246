/*
 * Draws an empire's portrait in a battle view. Bind sets the gradient background and the icon and
 * hides the relation frame and the vassalage group. RefreshDiplomaticState then fills in the frame
 * image for the relation state and, when the empire has vassals or a liege, the vassalage icons,
 * the liege color and the tooltip. Unbind only clears the icon.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class BattleDiplomaticPortrait : UIComponent
    {
        #region Fields

        #region Serialized

        [SerializeField]
        private UIAbstractImage background;

        [SerializeField]
        private UIAbstractImage frame;

        [SerializeField]
        private UIImage picto;

        [Header("Vassalage")]
        [SerializeField]
        private UITransform vassalageGroup;

        [SerializeField]
        private UIAbstractImage liegeColor;

        [SerializeField]
        private UIImage vassalsPicto;

        [SerializeField]
        private MercuryTooltip vassalageTooltip;

        #endregion

        #endregion
        #region Public API

        public void Bind(int empireIndex, ArmyFlags armyFlags = 0)
        {
            Utils.GameUtils.FillEmpireGradient(empireIndex, this.background.Gradient, false);
            
            //Lesser empires are always encoded as negative indexes and GetEmpireIcon expect empire indexes to be positives, that's why we use armyFlags to improve the lesser empire index id
            if (Utils.GameUtils.IsLesserEmpire(empireIndex))
            {
                this.picto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex, armyFlags);
            }
            else
            {
                this.picto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex, ArmyFlags.None);
            }

            // The frame and the vassalage group stay hidden until RefreshDiplomaticState decides
            // them.
            this.frame.UITransform.VisibleSelf = false;

            this.vassalageGroup.VisibleSelf = false;
        }

        public void Unbind()
        {
            this.picto.Texture = Cyrotor.UI.UITexture.None;
        }

        public void RefreshDiplomaticState(ref DiplomaticRelationSummaryInfo relationSummary)
        {
            // A state with no mapper, or a mapper with no image at this size, gives
            // UITexture.None, which hides the frame below.
            Cyrotor.UI.UITexture stateImageTexture = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(relationSummary.FeedbackedStateType)?.GetImage(Mercury.UI.Helpers.DataUtils.ImageSize.DiplomaticPortraitFrame) ?? Cyrotor.UI.UITexture.None;

            this.frame.Texture = stateImageTexture;
            this.frame.UITransform.VisibleSelf = this.frame.Texture != Cyrotor.UI.UITexture.None;
            this.frame.enabled = this.frame.UITransform.VisibleSelf;

            bool hasVassals = relationSummary.OtherEmpireVassalsCount > 0;
            // A liege index below zero means there is no liege.
            bool hasLiege = relationSummary.OtherEmpireLiegeIndex >= 0;

            if (hasVassals || hasLiege)
            {
                this.vassalsPicto.UITransform.VisibleSelf = hasVassals;
                this.liegeColor.UITransform.VisibleSelf = hasLiege;

                // We use the liege faction color
                this.liegeColor.Color = hasLiege ? Utils.GameUtils.GetEmpireColor(relationSummary.OtherEmpireLiegeIndex, EmpireColor.Frame) : UnityEngine.Color.clear;

                // This is a shared array sized by parameter count, and every slot of it is written
                // here, so no value left by a previous caller remains.
                var parameters = Utils.TextUtils.LocalizationParametersByLength[hasLiege ? 2 : 1];
                // The first parameter is the vassal count, as both number and text, when there are
                // vassals, and otherwise the liege's name; for example, 3 vassals and no liege
                // give a one-slot array holding 3.
                if (hasVassals)
                {
                    parameters[0] = new Cyrotor.Framework.Localization.LocalizedStringParameter { FloatValue = relationSummary.OtherEmpireVassalsCount, StringValue = relationSummary.OtherEmpireVassalsCount.ToString() };
                }
                else
                {
                    parameters[0] = new Cyrotor.Framework.Localization.LocalizedStringParameter { StringValue = Utils.GameUtils.GetEmpireName(relationSummary.OtherEmpireLiegeIndex, EmpireName.Ex) };
                }

                // The second slot exists only when there is a liege, because only then does the
                // array have length 2.
                if (hasLiege)
                {
                    parameters[1] = new Cyrotor.Framework.Localization.LocalizedStringParameter { StringValue = Utils.GameUtils.GetEmpireName(relationSummary.OtherEmpireLiegeIndex, EmpireName.Ex) };
                }


                // The key depends only on the liege: with a liege, the vassal key is used with
                // both parameters; otherwise, the liege key is used with just the vassal count.
                this.vassalageTooltip.Message = Utils.TextUtils.Localize(hasLiege ? Utils.TextUtils.DiplomaticBannerPortraitItemVassalTooltipKey : Utils.TextUtils.DiplomaticBannerPortraitItemLiegeTooltipKey, parameters);
            }

            // When neither applies, the group is hidden and the tooltip message from an earlier
            // refresh is left unchanged.
            this.vassalageGroup.VisibleSelf = hasVassals || hasLiege;
        }
        #endregion
    }
}
