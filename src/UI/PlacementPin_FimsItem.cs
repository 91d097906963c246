/*
 * Shows one resource amount as a label next to a group of icons. Refresh gives every icon the
 * resource's picto and color and adds the Negative style when the value is below zero. Load
 * gathers the icons from the picto group, and Unload drops them.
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
	public class PlacementPin_FimsItem : UIComponent
	{
        [SerializeField]

        private UITransform pictoGroup;

        private UIAbstractImage[] pictos;

        [SerializeField]

        UILabel bonusLabel;

		[SerializeField]

		private StyleAdditionalTagListeners styleTagsListeners;

		/// <summary>
		/// If no mapper exists for the resource type, the icons get no texture and a clear color,
		/// so they disappear while the amount is still shown.
		/// </summary>
		public void Refresh(FixedPoint value, UIResourceType resourceType)
        {
			UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper( resourceType );

            var image = uiMapper?.GetImage( DataUtils.ImageSize.Picto ) ?? UITexture.None;
            var color = uiMapper?.Color ?? Color.clear;

			for( int i = 0, count = this.pictos?.Length ?? 0; i < count; i++ )
			{
                this.pictos[ i ].Texture = image;
                this.pictos[ i ].Color = color;
            }

			this.bonusLabel.Text = FormatUtils.FormatAmount( value, icon: false );

			// The tags are cleared before checking the sign, so a value that goes from negative to
			// zero or positive loses the Negative style.
			this.styleTagsListeners.ClearTags( false );
            if( value < 0 )
            {
                this.styleTagsListeners.AddTag( StyleAdditionalTagsIdentifiers.Negative );
            }
            this.styleTagsListeners.ApplyTags();
        }

		public void Clear()
		{
        }

        protected override void Load()
        {
            // The picto group is loaded before the base Load and before its image children are
            // collected into pictos.
            this.pictoGroup.LoadIfNecessary();
            base.Load();

            this.pictos = this.pictoGroup.GetComponentsInChildren<UIAbstractImage>();

            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();

            this.pictos = null;

            base.Unload();
        }
    }
}
