/*
 * Shows the yields of the tile under the cursor from an asynchronous world-position evaluation.
 * Load resolves the icon strings once from the property mapper database. Bind checks that the
 * cursor controller has started and the tile is explored, then starts and tracks the evaluation.
 * BindRequestedData writes one line per positive global gain, plus fortification when fortified,
 * into the gain effect group, lets the base class bind its part, and shows the no-yield label when
 * neither the gain group nor the description is visible.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
    public class TerrainEffectTooltipBrick : EffectBasedTooltipBrick<Cyrotor.Mercury.EffectMapper.WorldPositionAsyncOperation>
    {
        protected override void Load()
        {
            base.Load();

            this.LoadIcons();
        }

        protected override bool Bind(string message, object target, object context)
        {
            base.Bind(message, target, context);

            // Is presentationCursorController initialized?
            if (Presentation.Presentation.PresentationCursorController == null || Presentation.Presentation.PresentationCursorController.HasBeenStarted == false)
            {
                return false;
            }

            // Are we in un-explored fog?
            if (Presentation.Presentation.PresentationVisibilityController.IsTileExplored(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition) == false)
            {
                return false;
            }

            // Enqueue the operation
            EffectMapper.IEffectMapperService effectMapperService = Services.GetService<EffectMapper.IEffectMapperService>();
            base.TrackAsyncOperation(effectMapperService.GetWorldPositionEvaluation(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));

            return true;
        }

        protected override bool BindRequestedData(EffectMapper.WorldPositionAsyncOperation request)
        {
            Cyrotor.Mercury.Interop.FimsInfo globalGain = request.GlobalGain;

            // Setting Length to 0 empties the builder so lines from an earlier tile are discarded.
            this.stringBuilder.Length = 0;
            // Only strictly positive gains produce a line; zero or negative values are left out.
            // Each line is the formatted amount, a space and that resource's icon text.
            if (globalGain.Food > 0.0f)
            {
                this.stringBuilder.Append(globalGain.Food.Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.foodIcon);
            }
            if (globalGain.Industry > 0.0f)
            {
                this.stringBuilder.Append(globalGain.Industry.Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.industryIcon);
            }
            if (globalGain.Money > 0.0f)
            {
                this.stringBuilder.Append(globalGain.Money.Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.moneyIcon);
            }
            if (globalGain.Science > 0.0f)
            {
                this.stringBuilder.Append(globalGain.Science.Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.scienceIcon);
            }
            if (globalGain.PublicOrder > 0.0f)
            {
                this.stringBuilder.Append(globalGain.PublicOrder.Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.publicOrderIcon);
            }
            if (globalGain.Faith > 0.0f)
            {
                // Faith and influence build the same amount, space and icon line through
                // concatenation.
                this.stringBuilder.AppendLine(globalGain.Faith.Format() + " " + this.faithIcon);
            }
            if (globalGain.Influence > 0.0f)
            {
                this.stringBuilder.AppendLine(globalGain.Influence.Format() + " " + this.influenceIcon);
            }
            // Fortification is listed only when the request reports the tile fortified and the
            // value is above zero; the value is cast to FixedPoint before formatting.
            if (request.IsFortified && request.Fortification > 0)
            {
                this.stringBuilder.Append(((FixedPoint)request.Fortification).Format());
                this.stringBuilder.Append(" ");
                this.stringBuilder.AppendLine(this.fortificationIcon);
            }

            // The gain group is shown only when at least one line was written.
            if (this.stringBuilder.Length > 0)
            {
                this.globalGainEffectGroup.SetEffects(this.stringBuilder);
                this.globalGainEffectGroup.UITransform.VisibleSelf = true;
            }
            else
            {
                this.globalGainEffectGroup.UITransform.VisibleSelf = false;
            }

            // The visibility check below reads the description label after this call, so it sees
            // whatever state the base binding left.
            base.BindRequestedData(request);

            bool hasSomethingToDisplay = this.globalGainEffectGroup.UITransform.VisibleSelf || this.description.UITransform.VisibleSelf;
            // The no-yield label appears only when neither the gain group nor the description is
            // visible.
            this.noYieldLabel.UITransform.VisibleSelf = !hasSomethingToDisplay;

            return true;
        }

        /// <summary>
        /// Initialize pretty icons.
        /// </summary>
        private void LoadIcons()
        {
            // If no database is returned, every icon keeps its empty default, and gain lines then
            // end with just the amount and a space.
            IDatabase<EffectMapper.PropertyMapper> propertyMappers = Databases.GetDatabase<PropertyMapper>(false);
            if(propertyMappers != null)
            {
                PropertyMapper mapper;
                if(propertyMappers.TryGetValue(new StaticString("FoodProduced"), out mapper))
                {
                    this.foodIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("IndustryProduced"), out mapper))
                {
                    this.industryIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("MoneyProduced"), out mapper))
                {
                    this.moneyIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("ScienceProduced"), out mapper))
                {
                    this.scienceIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("PublicOrderProduced"), out mapper))
                {
                    this.publicOrderIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("FaithProduced"), out mapper))
                {
                    this.faithIcon = TextUtils.Localize(mapper.Localization);
                }

                // The influence icon is read from the CultureProduced entry.
                if (propertyMappers.TryGetValue(new StaticString("CultureProduced"), out mapper))
                {
                    this.influenceIcon = TextUtils.Localize(mapper.Localization);
                }

                if (propertyMappers.TryGetValue(new StaticString("FortificationBonus"), out mapper))
                {
                    this.fortificationIcon = TextUtils.Localize(mapper.Localization);
                }
            }
        }

        #region Serialized in Unity

        [SerializeField]
        private EffectsGroup globalGainEffectGroup;

        [SerializeField]
        private UILabel noYieldLabel;

        #endregion

        #region Member variables

        /// <summary>
        /// Icon strings start empty; LoadIcons overwrites only those whose mapper entries are
        /// found.
        /// </summary>
        private string foodIcon = string.Empty;

        private string industryIcon = string.Empty;

        private string moneyIcon = string.Empty;

        private string scienceIcon = string.Empty;

        private string publicOrderIcon = string.Empty;

        private string faithIcon = string.Empty;

        private string influenceIcon = string.Empty;

        private string fortificationIcon = string.Empty;

        #endregion
    }
}
