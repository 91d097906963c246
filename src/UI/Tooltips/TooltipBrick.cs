/*
 * Base tooltip brick whose virtual members default to ready, showable, not a header and 360 wide,
 * with an empty shown hook for subclasses to override.
 */
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TooltipBrick : UITooltipBrick
	{
		public virtual bool IsReady
		{
			get
			{
				return true;
			}
		}

		public virtual bool CanBeShown
		{
			get
			{
				return true;
			}
		}

		public virtual bool IsHeader
		{
			get
			{
				return false;
			}
		}

		public virtual float PreferedWidth
		{
			get
			{
				return 360f;
			}
		}

		public virtual void OnTooltipShown(string message, object target, object context)
		{
		}
	}
}
