/*
 * Shows the effects of a diplomatic ability asynchronously. Bind reads the provider's level and
 * agreement category, asks the effect mapper service for the matching effects and tracks that
 * operation, returning true before any data arrives. When the request completes, BindRequestedData
 * writes the effect lines and then the simple effect lines into one label, or returns false when
 * there are none.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using System;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
   public class DiplomacyAbilityEffectTooltipBrick : AsyncTooltipBrick<DiplomaticAbilityEffectAsyncOperation>
   {

      public override void Unbind()
      {
         this.effectsLabel.Text = string.Empty;
         base.Unbind();
      }

      protected override bool Bind( string message, object target, object context )
      {
         base.Bind( message, target, context );

         IDiplomacyAbilityBonusProvider descriptionProvider = target as IDiplomacyAbilityBonusProvider;

         if( descriptionProvider == null )
         {
            return false;
         }

         int level = descriptionProvider.Level;
         AgreementCategory agreementCategory = descriptionProvider.Category;

         IEffectMapperService service = Cyrotor.Framework.Services.GetService<IEffectMapperService>();
         // Tracking lets the base class route completion and failure to its own handlers, which
         // lead to BindRequestedData.
         TrackAsyncOperation( service.GetDiplomaticAbilityEffects( agreementCategory, level )
            .UponCompletion( new Action<RequestAsyncOperation>( OnAsyncOperationCompleted ) )
            .UponException( new Action<RequestAsyncOperation, Exception>( OnAsyncOperationFailed ) )
         );

         return true;
      }
      protected override bool BindRequestedData( DiplomaticAbilityEffectAsyncOperation request )
      {
         int numberOfEffectLines = request.EffectEvaluation.EffectCount;
         int numberOfEffectSimpleLines = request.EffectEvaluation.SimpleEffectsCount;

         // A result with no lines of either kind returns false, so nothing empty is displayed.
         if( numberOfEffectLines + numberOfEffectSimpleLines == 0 )
         {
            return false;
         }

         // Creating effect lines
         this.stringBuilder.Length = 0;

         // The builder was reset above; full effect lines come first, then the simple ones.
         for( int i = 0; i < numberOfEffectLines; i++ )
         {
            this.stringBuilder.AppendLine( request.EffectEvaluation.EffectLines[i] );
         }

         // Adding simple effects lines
         for( int i = 0; i < numberOfEffectSimpleLines; i++ )
         {
            this.stringBuilder.AppendLine( request.EffectEvaluation.SimpleEffectLines[i] );
         }

         // Every AppendLine leaves a line break, so the last one is trimmed: "A\r\nB\r\n" becomes
         // "A\r\nB".
         this.effectsLabel.Text = this.stringBuilder.ToString().TrimEnd( new char[] { '\n', '\r' } );
         return true;
      }

      StringBuilder stringBuilder = new StringBuilder();

      [SerializeField]
      private UILabel effectsLabel;
   }
}
