/*
 * Shows a provider's debug text only in development situations: during gameplay when god mode is
 * enabled, and before gameplay has started only when the application's accessibility level is
 * below Release. In every other case Bind returns false and the label keeps its previous text
 * until Unbind clears it.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
   public class DebugInfoTooltipBrick : TooltipBrick
   {
      public override void Unbind()
      {
         // The label is emptied before the base unbinds, so no stale debug text carries over to
         // the next target.
         this.debugInfoLabel.Text = string.Empty;

         base.Unbind();
      }

      protected override bool Bind( string message, object target, object context )
      {
         base.Bind( message, target, context );

         if( Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted )
         {
            // During gameplay, only show text when the GodMode is lifted
            if( Cyrotor.Mercury.Presentation.GodMode.Enabled == false )
            {
               return false;
            }
         }
         else
         {
            // When buiding gameplay, only show text when we're not in release or master
            if( Cyrotor.Framework.Application.Version.Accessibility >= Accessibility.Release )
            {
               return false;
            }
         }

         // The target is used when it provides debug info; otherwise the context is tried.
         IDebugInfoProvider debugInfoProvider = ( target is IDebugInfoProvider ) ? ( target as IDebugInfoProvider ) : ( context as IDebugInfoProvider );
         if( debugInfoProvider == null )
         {
            return false;
         }
         // Null or empty debug text hides the brick rather than showing an empty block.
         if( string.IsNullOrEmpty( debugInfoProvider.DebugInfo ) )
         {
            return false;
         }

         this.debugInfoLabel.Text = TextUtils.DebugInfoText( debugInfoProvider.DebugInfo );

         return true;
      }

      [SerializeField]
      private UILabel debugInfoLabel;
   }
}
