/*
 * Lays out the graph's axis labels: turn labels along the abscissa and value labels along the
 * ordinate. Each axis draws from a pool of children cloned from a sample. Refresh takes a
 * GraphWidget.Frame, fills the first ticks it needs from each pool and hides the rest, while Clear
 * hides them all. Reserve lets callers grow both pools in advance, and the pools only ever grow.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
    public class EndGameStatisticsPanel_Frame : UIComponent
    {
        private List<EndGameStatisticsPanel_Abscissa> allAbscissas = new List<EndGameStatisticsPanel_Abscissa>();

        /// <summary>
        /// This is the requested tick count passed by reference to GraphWidget.ComputeTicks, which
        /// may replace it with the count actually used.
        /// </summary>
        [SerializeField, Min(1f)]
        private int numberOfAbscissasTicks = 8;
        /// <summary>
        /// Exposes the configured ordinate tick count for callers. The labels actually drawn follow
        /// the frame's NumberOfOrdinateSteps.
        /// </summary>
        public int NumberOfOrdinatesTicks
        {
            get
            {
                return this.numberOfOrdinatesTicks;
            }
        }
        private List<EndGameStatisticsPanel_Ordinate> allOrdinates = new List<EndGameStatisticsPanel_Ordinate>();

        [SerializeField, Min(1f)]
        private int numberOfOrdinatesTicks = 8;

        [SerializeField]
        private UITransform abscissaGroup = null;
        [SerializeField]
        private EndGameStatisticsPanel_Abscissa abscissaSample = null;

        [SerializeField]
        private UITransform ordinateGroup = null;
        [SerializeField]
        private EndGameStatisticsPanel_Ordinate ordinateSample = null;

        public void Reserve(int numberOfAbscissas, int numberOfOrdinates)
        {
            this.ReserveAbscissas(numberOfAbscissas);
            this.ReserveOrdinates(numberOfOrdinates);
        }

        public void Refresh(ref GraphWidget.Frame frame)
        {
            this.RefreshAbscissa((int)frame.AbscissaMax);
            this.RefreshOrdinate(frame.OrdinateOrigin, frame.OrdinateMax, frame.OrdinateStep, frame.NumberOfOrdinateSteps);
        }

        public void Clear()
        {
            this.ClearOrdinates();
            this.ClearAbscissa();
        }

        // Abscissa ...................................

        private int ReserveAbscissas(int numberOfTicks)
        {
            // The pool grows only when it is too small. ReserveChildren clones the sample up to
            // the requested count, then the list is refilled from the group's children and its new
            // count is returned.
            int reservedCount = this.allAbscissas.Count;
            if (reservedCount < numberOfTicks)
            {
                this.abscissaGroup.ReserveChildren(numberOfTicks, this.abscissaSample.transform, "Item");
                this.abscissaGroup.GetComponentsInChildren<EndGameStatisticsPanel_Abscissa>(this.allAbscissas, false);
                reservedCount = this.allAbscissas.Count;
            }
            return reservedCount;
        }

        private void RefreshAbscissa(int numberOfTurns)
        {
            int ticks = this.numberOfAbscissasTicks;
            float value = 0f;
            float axisMax = 0f;
            float tickStep = 0f;
            GraphWidget.ComputeTicks(0f, (float)numberOfTurns, ref ticks, out value, out axisMax, out tickStep);
            // Two ticks are dropped and labelling starts one step past value, so no label sits at
            // the axis start. For example, if ComputeTicks leaves ticks at 6 with value 0 and step
            // 10, four labels show turns 10, 20, 30 and 40.
            ticks -= 2;

            this.ReserveAbscissas(ticks);

            // Turns are truncated to int, so a fractional step such as 2.5 advances the label by
            // only 2 each tick.
            int turn = (int)(value + tickStep);

            int index = 0;
            for (; index < ticks; index++)
            {
                EndGameStatisticsPanel_Abscissa endGameStatisticsPanel_Abscissa = this.allAbscissas[index];
                endGameStatisticsPanel_Abscissa.Refresh(turn, numberOfTurns);
                endGameStatisticsPanel_Abscissa.UITransform.VisibleSelf = true;

                turn += (int)tickStep;
            }

            // Labels beyond the ones just used stay in the pool but are hidden.
            this.ClearAbscissa(index);
        }

        private void ClearAbscissa(int startIndex = 0)
        {
            int count = this.allAbscissas.Count;
            for (int i = startIndex; i < count; i++)
            {
                this.allAbscissas[i].UITransform.VisibleSelf = false;
            }
        }

        // Ordinate ...................................

        private int ReserveOrdinates(int numberOfTicks)
        {
            int reservedCount = this.allOrdinates.Count;
            if (reservedCount < numberOfTicks)
            {
                this.ordinateGroup.ReserveChildren(numberOfTicks, this.ordinateSample.transform, "Item");
                this.ordinateGroup.GetComponentsInChildren<EndGameStatisticsPanel_Ordinate>(this.allOrdinates, false);
                reservedCount = this.allOrdinates.Count;
            }
            return reservedCount;
        }

        private void RefreshOrdinate(float origin, float max, float step, int numberOfTicks)
        {
            this.ReserveOrdinates(numberOfTicks);

            // Unlike the abscissa, the first ordinate label sits at the origin itself, and each
            // following label is one step higher. For example, origin 0, step 25 and 5 ticks give
            // labels 0, 25, 50, 75 and 100.
            float value = origin;

            int index = 0;
            for(; index < numberOfTicks; index++)
            {
                EndGameStatisticsPanel_Ordinate endGameStatisticsPanel_Ordinate = this.allOrdinates[index];
                endGameStatisticsPanel_Ordinate.Refresh(value, origin, max);
                endGameStatisticsPanel_Ordinate.UITransform.VisibleSelf = true;

                value += step;
            }

            this.ClearOrdinates(index);
        }

        private void ClearOrdinates(int startIndex = 0)
        {
            int count = this.allOrdinates.Count;
            for (int i = startIndex; i < count; i++)
            {
                this.allOrdinates[i].UITransform.VisibleSelf = false;
            }
        }
    }
}
