/*
 * Scores a district's audibility from its settlement's data in the game snapshot. A district on a
 * tile that is not visible, or whose settlement is not found, gets the lowest score. Otherwise a
 * base of 1 is lowered for minor empires, unselected settlements and non-capitals. That base is
 * then multiplied by the mean of a population factor and a district-count factor, each capped at
 * 1.
 */
namespace Cyrotor.Mercury.Audio
{
    using Mercury.Presentation;
    using Cyrotor.AI.Heuristics;
    using UnityEngine;
    using UnityEngine.Scripting;

    [RequireComponent(typeof(PresentationDistrict))]
    public class DistrictAudioScaleMaster : AudioScaleMaster<PresentationDistrict>
    {
        protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
        {
            Vector3 position = contextTransform.position;
            if (!AudioScoreHelper.IsVisible(ref position))
            {
                return AudioScoreHelper.LowestScore;
            }

            bool isCapital = false;
            int population = 0;
            int districtsCount = 0;
            bool found = false;
            Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SettlementInfo> settlementInfoReadOnlyArray = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo;

            // Linear search of the snapshot array for the settlement matching this district's
            // GUID; the first match wins.
            for (int i = 0; i < settlementInfoReadOnlyArray.Data.Length; i++)
            {
                if (settlementInfoReadOnlyArray.Data[i].SimulationEntityGUID != context.SettlementGUID)
                    continue;

                ref var settlementInfo = ref settlementInfoReadOnlyArray.Data[i];

                isCapital = settlementInfo.IsCapital;
                population = (int)settlementInfo.Population;
                districtsCount = settlementInfo.ExtensionDistrictsCount;

                found = true;
                break;
            }

            if (!found)
            {
                Diagnostics.LogWarning($"Could not find SettlementInfo for settlement {context.SettlementGUID}.");
                return AudioScoreHelper.LowestScore;
            }

            HeuristicFloat heuristicFloat = new HeuristicFloat(HeuristicFloat.Type.ClampedValue, 1f, sharedContext.NoAudioScoreDebug);
            // Empire indices at or above the number of major empires are treated as minor and lose
            // 0.5.
            if (context.EmpireIndex >= Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
            {
                heuristicFloat.Boost(-0.5f);
            }
            if (!AudioScoreHelper.IsSettlementSelected(context.SettlementGUID))
            {
                heuristicFloat.Boost(-0.25f);
            }
            if (!isCapital)
            {
                heuristicFloat.Boost(-0.2f);
            }

            // Population counts fully at 100 and districts at 50. For example, population 40 and
            // 10 districts give 0.4 and 0.2, so factors = 0.3.
            HeuristicFloat factors = new HeuristicFloat(HeuristicFloat.Type.ClampedValue, 0f, sharedContext.NoAudioScoreDebug);

            HeuristicFloat populationFactor = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0f, sharedContext.NoAudioScoreDebug);
            populationFactor.Add((float)population);
            populationFactor.Divide(100f);
            populationFactor.Min(1f);

            HeuristicFloat districtsFactor = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0f, sharedContext.NoAudioScoreDebug);
            districtsFactor.Add((float)districtsCount);
            districtsFactor.Divide(50f);
            districtsFactor.Min(1f);

            factors.Add(populationFactor);
            factors.Add(districtsFactor);
            factors.Divide(2f);

            // A settlement with no population and no extension districts has factors 0, so the
            // final score is 0 whatever the flags above.
            heuristicFloat.Multiply(factors);
            heuristicFloat.Clamp01();
            return heuristicFloat;
        }
    }
}
