/*
 * Splits the graph background into alternating-colour era bands, each as wide as its share of the
 * turns, and animates from the old widths to the new ones. Refresh captures the current widths,
 * computes target widths, then runs a FuzzyFloatAnimator whose 0..1 value drives
 * SetEraAreaWeightTransitionRatio, which interpolates every band and lays them out left to right.
 * SpecificUpdate advances that animator, and Load binds it to this component.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
    public class EndGameStatisticsPanel_GraphsBackground : UIComponent
    {
        [SerializeField]
        private UITransform eraAreaGroup = null;
        [SerializeField]
        private EndGameStatisticsPanel_EraArea eraAreaSample = null;

        private EndGameStatisticsPanel_EraArea[] eraAreaPerEraIndex;

        /// <summary>
        /// Band widths at the start of a transition, used as the start point of the interpolation.
        /// </summary>
        private float[] eraAreaWidthPerEraIndex;

        /// <summary>
        /// Band widths that the transition ends at.
        /// </summary>
        private float[] eraAreaWidthTargetPerEraIndex;

        [SerializeField]
        private Color eraAreaEvenColor = Color.white;
        [SerializeField]
        private Color eraAreaOddColor = Color.white;

        [SerializeField]
        private FuzzyFloatAnimator eraAreaWeightAnimator = new FuzzyFloatAnimator();

        private float eraAreaWeightTransitionRatio;

        public int Reserve(int numberOfEras)
        {
            int numberOfReservedEras = this.eraAreaPerEraIndex?.Length ?? 0;
            if (numberOfReservedEras < numberOfEras)
            {
                this.eraAreaGroup.ReserveChildren(numberOfEras, this.eraAreaSample.transform, "Item");
                this.eraAreaPerEraIndex = this.eraAreaGroup.GetComponentsInChildren<EndGameStatisticsPanel_EraArea>();

                numberOfReservedEras = this.eraAreaPerEraIndex.Length;
                // Both width arrays are recreated at the new pool size. Because Refresh captures
                // widths before reserving, a pool that grows there makes every band animate from
                // zero.
                this.eraAreaWidthPerEraIndex = new float[numberOfReservedEras];
                this.eraAreaWidthTargetPerEraIndex = new float[numberOfReservedEras];
            }
            return numberOfReservedEras;
        }

        public void Refresh(ref EmpireStatistics empireStats, int totalNumberOfTurns, bool instant)
        {
            var turns = empireStats.FirstTurnPerEra;
            var numberOfTurns = empireStats.NumberOfRecordedEmpireTurns;

            // Current widths are captured before any target changes, so the animation starts from
            // what is on screen now.
            this.RefreshCurrentWeights();

            int numberOfEras = turns.Length;
            int numberOfReservedEras = Reserve(numberOfEras);

            float eraAreaTotalWidth = eraAreaGroup.Width;
            bool anyEraWeightChanged = false;

            int eraIndex = 0;
            for (; eraIndex < numberOfEras; eraIndex++)
            {
                var eraArea = eraAreaPerEraIndex[eraIndex];

                int fromTurn = 0;
                int toTurn = 0;
                if (eraIndex < numberOfEras - 1)
                {
                    // Entries become turn indices by subtracting 1, so an entry of 0 gives -1.
                    // When the next era's entry is 0, this era runs to the last recorded turn. For
                    // example, entries 1, 11, 0 with 30 turns give era 0 the span 0..10, era 1 the
                    // span 10..29, and era 2 zero width.
                    fromTurn = turns[eraIndex] - 1;
                    toTurn = turns[eraIndex + 1] - 1;
                    if(fromTurn >= 0 && toTurn == -1)
                    {
                        toTurn = numberOfTurns - 1;
                    }
                }
                else
                {
                    fromTurn = turns[eraIndex] - 1;
                    // The last era gets a span only when it starts after index 0. Otherwise toTurn
                    // stays 0 and the era gets zero width below.
                    if (fromTurn > 0)
                    {
                        toTurn = numberOfTurns - 1;
                    }
                }

                // An era that was never reached, or whose turn range is 0 to 0, gets zero width.
                if(fromTurn < 0 || (fromTurn == 0 && toTurn == 0))
                {
                    this.eraAreaWidthTargetPerEraIndex[eraIndex] = 0f;
                    continue;
                }

                var color = (eraIndex % 2 == 0) ? eraAreaEvenColor : eraAreaOddColor;
                eraArea.Refresh(eraIndex, color);
                anyEraWeightChanged |= (fromTurn != toTurn);
                // The width is the span's share of the group width. For example, a span of 10
                // turns out of 40 in an 800-wide group gives 200.
                this.eraAreaWidthTargetPerEraIndex[eraIndex] = eraAreaTotalWidth * ((toTurn - fromTurn) / (float)totalNumberOfTurns);
            }
            for (; eraIndex < numberOfReservedEras; eraIndex++)
            {
                this.eraAreaWidthTargetPerEraIndex[eraIndex] = 0f;
            }

            // When no era spans any turns, the starting era takes the full width.
            if(!anyEraWeightChanged)
            {
                var startingEraIndex = Snapshots.GameSnapshot.PresentationData.StartingEraIndex;
                this.eraAreaWidthTargetPerEraIndex[startingEraIndex] = eraAreaTotalWidth;
            }

            if (!instant)
            {
                // A non-instant refresh first snaps the ratio to 0 and then animates it to 1, so
                // the transition restarts from the captured widths.
                this.eraAreaWeightAnimator.AnimateTo(0f, true);
            }
            this.eraAreaWeightAnimator.AnimateTo(1f, instant);
        }

        public void Clear()
        {
            this.eraAreaWeightAnimator.Stop();

            int numberOfEras = this.eraAreaPerEraIndex?.Length ?? 0;
            for (int eraIndex = 0; eraIndex < numberOfEras; eraIndex++)
            {
                // Only visibility changes here. RefreshCurrentWeights later counts these hidden
                // bands as zero width.
                eraAreaPerEraIndex[eraIndex].UITransform.VisibleSelf = false;
            }
        }

        public void SpecificUpdate()
        {
            eraAreaWeightAnimator.SpecificUpdate();
        }

        protected override void Load()
        {
            base.Load();

            // The animator reads and writes the transition ratio through these two delegates.
            this.eraAreaWeightAnimator.Load(() => this.eraAreaWeightTransitionRatio, this.SetEraAreaWeightTransitionRatio);
        }

        protected override void Unload()
        {
            this.eraAreaWeightAnimator.Unload();
            base.Unload();
        }

        private void RefreshCurrentWeights()
        {
            int numberOfReservedEras = this.eraAreaPerEraIndex?.Length ?? 0;
            for (int eraIndex = 0; eraIndex < numberOfReservedEras; eraIndex++)
            {
                var uiTransform = this.eraAreaPerEraIndex[eraIndex].UITransform;
                this.eraAreaWidthPerEraIndex[eraIndex] = uiTransform.VisibleSelf ? uiTransform.Width : 0f;
            }
        }

        private void SetEraAreaWeightTransitionRatio(float value)
        {
            value = Mathf.Clamp01(value);

            float startX = 0f;
            int numberOfReservedEras = this.eraAreaPerEraIndex?.Length ?? 0;
            for (int eraIndex = 0; eraIndex < numberOfReservedEras; eraIndex++)
            {
                // At ratio 0.5, a band moving from 100 to 300 is 200 wide, and each band starts
                // where the previous one ended.
                float eraWidth = Mathf.Lerp(this.eraAreaWidthPerEraIndex[eraIndex], this.eraAreaWidthTargetPerEraIndex[eraIndex], value);

                var eraArea = this.eraAreaPerEraIndex[eraIndex];
                var uiTransform = eraArea.UITransform;
                uiTransform.X = startX;
                uiTransform.Width = eraWidth;

                startX += eraWidth;
            }
        }
    }
}
