/*
 * Shows a target's description text and reports whether anything is left to show. Load and Unbind
 * empty the label.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
   public class DescriptionTooltipBrick : TooltipBrick
   {
      public override void Unbind()
      {
         this.description.Text = string.Empty;
         base.Unbind();
      }

      protected override void Load()
      {
         base.Load();
         this.description.Text = string.Empty;
      }

      protected override bool Bind( string message, object target, object context )
      {
         base.Bind( message, target, context );

         IDescriptionProvider descriptionProvider = target as IDescriptionProvider;
         if( descriptionProvider != null )
         {
            this.description.Text = descriptionProvider.Description;
         }

         // The result depends on the label, not on the cast: a target without IDescriptionProvider
         // leaves the label as Load or Unbind left it, so the brick returns false unless text is
         // already there.
         return string.IsNullOrEmpty( this.description.Text ) == false;
      }

      [SerializeField]
      private Cyrotor.UI.Renderers.UILabel description;
   }
}
