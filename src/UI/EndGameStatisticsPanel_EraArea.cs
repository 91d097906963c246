/*
 * Colours one era band of the graph background and labels it with a Roman numeral, hiding the
 * numeral when the band is too narrow to hold it.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EndGameStatisticsPanel_EraArea : UIIndexedComponent
    {
        [SerializeField]
        private UIImage background = null;
        [SerializeField]
        private UILabel numberLabel = null;
        private bool isEraIndexShown = false;

        public void Refresh(int eraIndex, Color color)
        {
            this.background.Color = color;
            // Era 0 gets no numeral. The flag is kept so that later size changes do not show the
            // numeral again.
            isEraIndexShown = eraIndex > 0;
            this.numberLabel.UITransform.VisibleSelf = isEraIndexShown;
            if (isEraIndexShown)
            {
                this.numberLabel.Text = FormatUtils.ToRoman(eraIndex);
            }
        }

        protected override void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                // A band resized to zero width is hidden. Its numeral stays visible only while the
                // text with margins fits inside the band's width.
                this.UITransform.VisibleSelf = ((this.UITransform.Width > float.Epsilon));
                this.numberLabel.UITransform.VisibleSelf = isEraIndexShown && this.numberLabel.TextWidthWithMargins < this.UITransform.Width;
            }
        }
    }
}
