/*
 * Fills one status-category row: a title, description and picto from the category's UI mapper,
 * plus its effect and cost-modifier lines. The parent brick calls Refresh once per category.
 */
using Cyrotor.Graphics.Texture;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class StatusCategoryEffectsTooltipBrick_StatusCategory : UIComponent
	{
		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIAbstractImage picto;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UILabel effects;

		public void Refresh(StaticString statusCategoryName, ref EffectEvaluation effectEvaluation, ref LocalizedCostModifierLineCollection costModifierLineCollection)
		{
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(statusCategoryName);
			// With a mapper, the picto shows only when the mapper defines an image. An undefined
			// image hides it and leaves the old texture in place.
			if (uIMapper != null)
			{
				title.Text = uIMapper.Title;
				description.Text = uIMapper.Description;
				UITexture image = uIMapper.GetImage(DataUtils.ImageSize.Picto);
				bool isDefined = image.IsDefined;
				picto.UITransform.VisibleSelf = isDefined;
				if (isDefined)
				{
					picto.Texture = image;
				}
			}
			else
			{
				// Without a mapper, the row shows error text and a visible white picto.
				title.Text = Utils.TextUtils.ErrorText("Missing UIMapper");
				description.Text = Utils.TextUtils.ErrorText("Missing UIMapper for StatusCategory: '" + statusCategoryName.ToString() + "'.");
				picto.Texture = UITexture.White;
				picto.UITransform.VisibleSelf = true;
			}
			// The effect lines come before the cost-modifier lines in the shared builder, which is
			// cleared first.
			Utils.GameUtils.StringBuilder.Clear();
			effectEvaluation.BuildEffectsString(Utils.GameUtils.StringBuilder);
			costModifierLineCollection.BuildCostModifiersString(Utils.GameUtils.StringBuilder);
			// An empty result hides the effects label without overwriting its previous text.
			bool visibleSelf = Utils.GameUtils.StringBuilder.Length > 0;
			effects.UITransform.VisibleSelf = visibleSelf;
			if (visibleSelf)
			{
				effects.Text = Utils.GameUtils.StringBuilder.ToString();
			}
		}
	}
}
