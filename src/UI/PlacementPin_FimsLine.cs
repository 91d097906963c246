/*
 * Holds the widget references for one resource line, which PlacementPin_FimsGroup fills in.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class PlacementPin_FimsLine : UIComponent
	{
        public UILabel Value;

        public UIImage ColorPicto;

        public UIImage ShadowPicto;

        public UITooltip Tooltip;
    }
}
