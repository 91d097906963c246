/*
 * Places one value label on the ordinate axis and shows that value formatted.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EndGameStatisticsPanel_Ordinate : UIComponent
    {
        [SerializeField]
        private UILabel valueLabel = null;

        public void Refresh(float value, float minValue, float maxValue)
        {
            // The bottom anchor is one minus the value's fraction of the range. For example, value
            // 25 in 0..100 gives 0.75.
            UITransform.BottomAnchor = UITransform.BottomAnchor.SetPercent(1f - (value - minValue) / (maxValue - minValue));

            valueLabel.Text = FormatUtils.FormatAmount((FixedPoint)value, true);
        }
        
    }
}
