/*
 * An action appendix that copies a main value and a next value into its serialized CircularGauge
 * on each Refresh.
 */
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    public class ActionItem_CircularGauge : UIComponent, IActionAppendix
    {
        [SerializeField]
        private CircularGauge circularGauge;

        public void Refresh(float mainValue, float nextValue)
        {
            this.circularGauge.MainValue = mainValue;
            this.circularGauge.NextValue = nextValue;
        }

        void IActionAppendix.LoadIfNecessary()
        {
            base.LoadIfNecessary();
        }
    }
}
