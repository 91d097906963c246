/*
 * Fills two labels with a culture provider's stock and net culture, each formatted as an amount
 * with two-decimal rounding and inserted into a localized format. It returns false when the base
 * Bind fails or the target is not an ICultureProvider.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
   public class CultureTooltipBrick : TooltipBrick
   {
      protected override bool Bind( string message, object target, object context )
      {
         if( base.Bind( message, target, context ) == false )
         {
            return false;
         }

         ICultureProvider cultureProvider = target as ICultureProvider;
         if( cultureProvider == null )
         {
            return false;
         }

         this.cultureStockLabel.Text = TextUtils.Localize( "%ResourceCultureStockFormat", cultureProvider.CultureStock.FormatAmount( true, Rounding.TWO_DECIMALS, false, 0, false ), false );
         // Net uses different formatting flags from stock, so the two amounts can display
         // differently.
         this.cultureNetLabel.Text = TextUtils.Localize( "%ResourceCultureNetFormat", cultureProvider.CultureNet.FormatAmount( false, Rounding.TWO_DECIMALS, true, 0, false ), false );

         return true;
      }

      [SerializeField]
      private UILabel cultureStockLabel;
      [SerializeField]
      private UILabel cultureNetLabel;
   }
}
