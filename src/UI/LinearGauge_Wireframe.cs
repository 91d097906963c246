/*
 * Draws a two-value gauge by setting anchor percentages. The main bar's right edge and the
 * cursor's pivot follow the main value, and the next bar spans the range between the main and next
 * values. Both setters clamp to 0..1 and redraw right away.
 */
using System;
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    public class LinearGauge_Wireframe : UIComponent
    {
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float mainValue;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        float nextValue;

        [SerializeField]
        UITransform mainBarTransform;
        [SerializeField]
        UITransform nextBarTransform;
        [SerializeField]
        UITransform cursorTransform;

        public float MainValue
        {
            get { return this.mainValue; }
            set
            {
                this.mainValue = Mathf.Clamp01(value);
                Refresh();
            }
        }

        public float NextValue
        {
            get { return this.nextValue; }
            set
            {
                this.nextValue = Mathf.Clamp01(value);
                Refresh();
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Inspector edits redraw only once the component is loaded, when its transforms are
            // usable.
            if (this.Loaded == false)
                return;
            Refresh();
        }

        private void Refresh()
        {
            if (mainBarTransform != null)
            {
                mainBarTransform.RightAnchor = mainBarTransform.RightAnchor.SetPercent(mainValue);
            }

            if (nextBarTransform != null)
            {
                // The bar covers the gap in either direction. For example, main 0.6 and next 0.4
                // give a next bar from 0.4 to 0.6, and main 0.3 with next 0.7 gives one from 0.3
                // to 0.7.
                nextBarTransform.LeftAnchor = nextBarTransform.LeftAnchor.SetPercent(Mathf.Min(mainValue, nextValue));
                nextBarTransform.RightAnchor = nextBarTransform.RightAnchor.SetPercent(Mathf.Max(mainValue, nextValue));
            }

            if (cursorTransform != null)
            {
                cursorTransform.PivotXAnchor = cursorTransform.PivotXAnchor.SetPercent(mainValue);
            }
        }
    }
}
