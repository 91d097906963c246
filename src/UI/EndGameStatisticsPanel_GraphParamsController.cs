/*
 * Keeps every GraphWidget under this component at one shared max-ordinate ratio, which the UI
 * animation system can drive through a registered "MaxOrdinateRatio" mutator. The graph list is
 * gathered on Load and again whenever ReloadGraphs is called. The ratio is pushed to all graphs
 * after each change, and after each reload while loaded.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using System;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
    public class EndGameStatisticsPanel_GraphParamsController : UIComponent, IUIAnimationTarget
    {
        [SerializeField, Range(0f, 1f)]
        private float maxOrdinateRatio = 1f;

        private GraphWidget[] allGraphs;

        public void ReloadGraphs()
        {
            this.allGraphs = this.GetComponentsInChildren<GraphWidget>();
            // Before Load nothing is pushed, because Load itself applies the ratio once the graphs
            // are loaded.
            if(Loaded)
            {
                ApplyMaxOrdinateRatio();
            }
        }

        protected override void Load()
        {
            this.ReloadGraphs();

            // A missing array yields -1, so the loop is skipped.
            int numberOfGraphs = this.allGraphs?.Length ?? -1;
            for (int iGraph = 0; iGraph < numberOfGraphs; iGraph++)
            {
                this.allGraphs[iGraph].LoadIfNecessary();
            }

            base.Load();

            this.ApplyMaxOrdinateRatio();
        }

        protected override void Unload()
        {
            this.allGraphs = null;
            base.Unload();
        }

        private void SetMaxOrdinateRatio(float value)
        {
            float constrainedValue = Mathf.Clamp01(value);

            // Input is clamped to 0..1, and a value approximately equal to the current one changes
            // nothing, so the graphs are not updated again.
            if (!Mathf.Approximately(this.maxOrdinateRatio, constrainedValue))
            {
                this.maxOrdinateRatio = constrainedValue;

                this.ApplyMaxOrdinateRatio();
            }
        }

        private void ApplyMaxOrdinateRatio()
        {
            int numberOfGraphs = this.allGraphs?.Length ?? -1;
            for (int iGraph = 0; iGraph < numberOfGraphs; iGraph++)
            {
                allGraphs[iGraph].SetMaxOrdinateRatio(maxOrdinateRatio);
            }
        }

        void IUIAnimationTarget.CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection)
        {
            animationItemsCollection.Add<EndGameStatisticsPanel_GraphParamsController, float>(Mutators.MaxOrdinateRatio);
        }

        private static class Mutators
        {
            /// <summary>
            /// The getter reads the field directly, while the setter goes through
            /// SetMaxOrdinateRatio so that clamping and propagation to the graphs happen.
            /// </summary>
            public static readonly MutatorSet<EndGameStatisticsPanel_GraphParamsController, float> MaxOrdinateRatio = new MutatorSet<EndGameStatisticsPanel_GraphParamsController, float>(new StaticString("MaxOrdinateRatio"), (EndGameStatisticsPanel_GraphParamsController t) => t.maxOrdinateRatio, delegate (EndGameStatisticsPanel_GraphParamsController t, float x)
                    {
                        t.SetMaxOrdinateRatio(x);
                    });
        }
    }
}
