/*
 * Lists resource changes as a column of lines, one per resource that is not zero. The lines are
 * cloned from a sample child, and the optional footer is kept below them. The static Refresh
 * spreads a gain and a loss over two groups: the bottom group shows the loss if there is one,
 * otherwise the gain, and the top group shows the gain only when there are both. Lines are added
 * when more are needed but never removed. Spare lines are hidden.
 */
using Cyrotor.UI.Montage;
using UnityEngine;
using UnityEngine.Serialization;
using Cyrotor;
using Cyrotor.UI;
using UnityEngine.EventSystems;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Graphics.StyleSheets;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class PlacementPin_FimsGroup : UIComponent
    {
        [SerializeField]

        private PlacementPin_FimsLine lineSample;

        /// <summary>
        /// These are the line components found under this object after the last reservation. The
        /// array is null until the first refresh that needs lines.
        /// </summary>
        private PlacementPin_FimsLine[] allLines;

        [SerializeField]

        [Tooltip("Optionnal")]

        private UITransform footer;

        [SerializeField]

        private StyleAdditionalTagListeners styleTagsListeners;

        /// <summary>
        /// Example: gain has 2 types and loss has 1. The bottom group shows the loss with its sign
        /// flipped and the losing style, and the top group becomes visible and shows the 2 gain
        /// lines. With a gain of 0 and a loss of 3, the top group is hidden. When both counts are
        /// 0, the bottom group shows a single empty line.
        /// </summary>
        public static void Refresh(PlacementPin_FimsGroup top, PlacementPin_FimsGroup bottom, ref FimsInfo gain, ref FimsInfo loss)
        {
            int gainCount = gain.CountFimsType();
            int lossCount = loss.CountFimsType();

            if( gainCount == FixedPoint.Zero && lossCount == FixedPoint.Zero )
			{
                bottom.RefreshEmpty();
			}
            else if( lossCount > 0 )
			{
                bottom.Refresh( ref loss, lossCount, false, true );
			}
			else
			{
                bottom.Refresh( ref gain, gainCount, true, false );
			}

            bool refreshTop = lossCount > 0 && gainCount > 0;
            top.UITransform.VisibleSelf = refreshTop;
            if( refreshTop )
            {
                top.Refresh( ref gain, gainCount, true, false );
            }
        }

        /// <summary>
        /// The gain style is applied so the empty line never carries the losing tag.
        /// </summary>
        public void RefreshEmpty()
        {
            this.RefreshStyleTags( true );

            int currentLineCount = this.allLines?.Length ?? 0;
            int desiredLineCount = 1;
            if( desiredLineCount > currentLineCount )
            {
                // Reserving space for the footer too means the footer counts as one of the
                // reserved children. The line array is then rebuilt from the children, and the
                // footer is moved back to the bottom.
                UITransform.ReserveChildren( desiredLineCount + ( this.footer != null ? 1 : 0 ), this.lineSample.transform );
                this.allLines = this.GetComponentsInChildren<PlacementPin_FimsLine>();
                currentLineCount = desiredLineCount;
                this.footer?.transform.SetAsLastSibling();
            }

            int index = 0;

            // The placeholder line uses the default resource type and a value of zero.
            Refresh( this.allLines[ index++ ], default( UIResourceType ), FixedPoint.Zero );

            for( ; index < currentLineCount; index++ )
            {
                this.allLines[ index ].UITransform.VisibleSelf = false;
            }
        }
        /// <summary>
        /// fimsTypesCount must be at least the number of non-zero fields, because each non-zero
        /// field takes the next line in a fixed order: Food, Industry, Money, Science, PublicOrder
        /// (shown as Power), Faith, Influence. When invertValues is set, every value is multiplied
        /// by -1. So a loss with Money 3 and Faith 1 fills two lines with -3 and -1, and any other
        /// lines are hidden.
        /// </summary>
        public void Refresh(ref FimsInfo fimsInfo, int fimsTypesCount, bool isGain, bool invertValues)
        {
            this.RefreshStyleTags( isGain );

            int currentLineCount = this.allLines?.Length ?? 0;
            int desiredLineCount = fimsTypesCount;
            if( desiredLineCount > currentLineCount )
            {
                UITransform.ReserveChildren( desiredLineCount + ( this.footer != null ? 1 : 0 ), this.lineSample.transform );
                this.allLines = this.GetComponentsInChildren<PlacementPin_FimsLine>();
                currentLineCount = desiredLineCount;
                this.footer?.transform.SetAsLastSibling();
            }

            int valueRequiredSign = invertValues ? -1 : 1;

            int index = 0;

            if( fimsInfo.Food != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Food, fimsInfo.Food * valueRequiredSign );
            }
            if( fimsInfo.Industry != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Industry, fimsInfo.Industry * valueRequiredSign );
            }
            if( fimsInfo.Money != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Money, fimsInfo.Money * valueRequiredSign );
            }
            if( fimsInfo.Science != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Science, fimsInfo.Science * valueRequiredSign );
            }
            if( fimsInfo.PublicOrder != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Power, fimsInfo.PublicOrder * valueRequiredSign );
            }
            if( fimsInfo.Faith != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Faith, fimsInfo.Faith * valueRequiredSign );
            }
            if( fimsInfo.Influence != FixedPoint.Zero )
            {
                Refresh( this.allLines[ index++ ], UIResourceType.Influence, fimsInfo.Influence * valueRequiredSign );
            }

            for( ; index < currentLineCount; index++ )
            {
                this.allLines[ index ].UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// This hides every line but keeps them, so the next Refresh can reuse them without
        /// reserving again.
        /// </summary>
        public void Clear()
		{
			int currentLineCount = this.allLines?.Length ?? 0;
            for( int index = 0; index < currentLineCount; index++ )
            {
                this.allLines[index].UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// A missing mapper still gives a visible line: the texture falls back to None, the color
        /// to white, and the tooltip to the enum name marked as error text.
        /// </summary>
        private static void Refresh(PlacementPin_FimsLine label, UIResourceType resourceType, FixedPoint value)
        {
            UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper( resourceType );

            label.Value.Text = value.Format();
            UITexture image = uiMapper?.GetImage( DataUtils.ImageSize.Picto ) ?? UITexture.None;
            label.ColorPicto.Texture = image;
            label.ColorPicto.Color = uiMapper?.Color ?? Color.white;

            label.ShadowPicto.Texture = image;

            label.Tooltip.Message = uiMapper?.Title ?? resourceType.ToString().ErrorText();
            label.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Only losses get the Loosing tag. Gains and the empty state get no extra tag.
        /// </summary>
        private void RefreshStyleTags(bool isGain)
        {
            this.styleTagsListeners.ClearTags( false );
            if( !isGain )
            {
                this.styleTagsListeners.AddTag( StyleAdditionalTagsIdentifiers.Loosing );
            }
            this.styleTagsListeners.ApplyTags();
        }

        protected override void Load()
        {
            base.Load();
            
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();

            base.Unload();
        }
    }
}
