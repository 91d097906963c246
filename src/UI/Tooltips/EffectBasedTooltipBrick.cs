using System.Text;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// Tooltip brick that shows the effects evaluated by a request of the effect mapper: once the
	/// request completes, its effects are written into the shared string builder and shown in the
	/// description. Subclasses start the request in Bind and may add more text after the base
	/// BindRequestedData.
	/// </summary>
	public abstract class EffectBasedTooltipBrick<TAsyncOperation> : AsyncTooltipBrick<TAsyncOperation> where TAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		[SerializeField]
		protected UILabel title;

		[SerializeField]
		protected UILabel description;

		/// <summary>
		/// Shared with the subclasses: the base writes the effects into it, and a subclass may
		/// append to it afterwards.
		/// </summary>
		protected StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Clears the shared builder before the request starts, so no text of a former target is
		/// shown.
		/// </summary>
		protected override bool Bind(string message, object target, object context)
		{
			this.stringBuilder.Length = 0;
			return base.Bind(message, target, context);
		}

		/// <summary>
		/// Writes the evaluated effects into the description; the title and the description show
		/// only when there is some effect text.
		/// </summary>
		protected override bool BindRequestedData(TAsyncOperation asyncOperation)
		{
			this.stringBuilder.Length = 0;
			if (asyncOperation != null)
			{
				asyncOperation.EffectEvaluation.BuildEffectsString(this.stringBuilder);
			}
			bool anyEffect = this.stringBuilder.Length > 0;
			if (this.description != null)
			{
				this.description.Text = this.stringBuilder.ToString();
				this.description.UITransform.VisibleSelf = anyEffect;
			}
			if (this.title != null)
			{
				this.title.UITransform.VisibleSelf = anyEffect;
			}
			return true;
		}
	}
}
