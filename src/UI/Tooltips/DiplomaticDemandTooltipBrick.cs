/*
 * Describes what a diplomatic demand gains as a single text line chosen by the demand's gain type.
 * Bind accepts only targets that provide demand info. Each known gain type writes the type name
 * plus any type-specific parameter, and an unrecognised type throws.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{

    public class DiplomaticDemandTooltipBrick : TooltipBrick
    {
        [SerializeField]
        UILabel effectDescription;

        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
                return false;

            var DiplomaticDemandInfoProvider = (target as IDiplomaticDemandInfoProvider);

            if (DiplomaticDemandInfoProvider == null)
                return false;

            var data = DiplomaticDemandInfoProvider.DiplomaticDemandInfo;
            // The cases read different members of DemandGain: a GUID for Province, a parameter
            // name for CivicPolicy, and a numeric parameter for DiplomaticAction. None and Victory
            // use no parameter.
            var DemandGainType = data.DemandGainType;
            switch (DemandGainType)
            {
                case DemandGainType.None:
                    {
                        this.effectDescription.Text = $"To be improved. GainType = {DemandGainType}";
                        break;
                    }
                case DemandGainType.Province:
                    {
                        this.effectDescription.Text = $"To be improved. GainType = {DemandGainType}, territory={data.DemandGain.GainGuid.ToString()}";
                        break;
                    }
                case DemandGainType.CivicPolicy:
                    {
                        this.effectDescription.Text = $"To be improved. GainType = {DemandGainType}, CivicName={data.DemandGain.GainParamName.ToString()}";
                        break;
                    }
                case DemandGainType.Victory:
                    {
                        this.effectDescription.Text = $"To be improved. GainType = {DemandGainType}";
                        break;
                    }
                case DemandGainType.DiplomaticAction:
                    {
                        // GainParam is cast to DiplomaticAction, so a defined member prints its
                        // name and any other value prints as a number.
                        this.effectDescription.Text = $"To be improved. GainType = {DemandGainType}, DiplomaticAction={((DiplomaticAction)data.DemandGain.GainParam).ToString()}";

                        break;
                    }
                default:
                    // A gain type outside the listed cases throws instead of returning, so each
                    // new DemandGainType value needs a case here.
                    throw new ArgumentOutOfRangeException();
            };
            // Every handled gain type makes the brick visible.
            return true;
        }

    }
}
