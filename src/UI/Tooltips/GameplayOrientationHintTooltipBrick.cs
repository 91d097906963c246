/*
 * Holds the serialized layout of an orientation hint tooltip: a separator, a content group, a
 * picto, and title and hint labels. It also holds two margin presets for the hint label, one meant
 * for when a title is shown and one for when it is not. Each preset is a serializable struct that
 * writes its left and top margins onto a label.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.PostProcess;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class GameplayOrientationHintTooltipBrick : TooltipBrick
    {
        [UnityEngine.SerializeField]
        private HorizontalTextSeparator separator;

        [UnityEngine.SerializeField]
        private UITransform contentGroup;

        [UnityEngine.SerializeField]
        private UIImage picto;

        [UnityEngine.SerializeField]
        private UILabel title;

        [UnityEngine.SerializeField]
        private UILabel hint;

        [UnityEngine.SerializeField]
        private HintLabelState hintStateWithTitle;

        [UnityEngine.SerializeField]
        private HintLabelState hintStateWithoutTitle;

        [Serializable]
        private struct HintLabelState
        {
            /// <summary>
            /// Margins are read, edited and assigned back, so only Left and Top change while the
            /// other sides keep their current values.
            /// </summary>
            public void Apply(UILabel label)
            {
                var margins = label.Margins;
                margins.Left = this.LeftMargin;
                margins.Top = this.TopMargin;
                label.Margins = margins;
            }

            /// <summary>
            /// Both values are set per preset in the inspector.
            /// </summary>
            public float LeftMargin;

            public float TopMargin;
        }
    }
}
