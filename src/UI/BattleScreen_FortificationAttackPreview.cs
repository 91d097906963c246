/*
 * Fills the fortification preview shown on the right of the attack panel for a fortified district
 * under siege. It sets the header colour from the owning empire and takes the title and artwork
 * from the fortification's UI mapper, falling back to the no-fortification mapper. It also shows
 * the total fortification value, a health preview against the incoming damage, and a dead style
 * tag when that damage clears it. The per-source breakdown comes from an async effect-mapper
 * request, and only the latest request is kept. On completion it fills the breakdown rows and asks
 * the owning panel to resize, so DoPostLoad must run before Refresh.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.EffectMapper;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using System.Collections;
	using UnityEngine;
	using Cyrotor.Mercury.Data.Simulation;

	public class BattleScreen_FortificationAttackPreview : UIComponent
	{
		#region Fields

		[HeaderAttribute("Header")]
		[SerializeField]
		private UIAbstractImage headerBackground = null;

		[SerializeField]
		private UIAbstractImage fortificationArtwork = null;

		[SerializeField]
		private UILabel title = null;

		[HeaderAttribute("Content")]
		[SerializeField]
		private UITable1D content = null;

		[SerializeField]
		private BattleScreen_HealthPreview healthPreview = null;

		[SerializeField]
		private UILabel fortificationLabel = null;

		[SerializeField]
		private UITransform fortificationBreakdownLinesGroup = null;

		[SerializeField]
		private BattleScreen_CombatStrengthBreakdownLine fortificationBreakdownLineSample = null;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		/// <summary>
		/// Row components made from the sample on demand; kept across refreshes and re-fetched only
		/// when more rows are needed.
		/// </summary>
		[System.NonSerialized]
		private BattleScreen_CombatStrengthBreakdownLine[] allFortificationBreakdownLines = null;

		/// <summary>
		/// Set in DoPostLoad and cleared in PreUnload; RefreshBreakdownLines calls AdjustSize on
		/// it.
		/// </summary>
		[System.NonSerialized]
		private BattleScreen_AttackPreviewPanel battleScreenAttackPreviewPanel = null;

		/// <summary>
		/// Holds only the pending breakdown request; reset to null once it is cancelled or handled.
		/// </summary>
		private DistrictFortificationBreakdownAsyncOperation districtFortificationBreakdownOperation = null;

		#endregion

		#region Properties

		/// <summary>
		/// Reports the content table's current height, which the panel compares with the unit
		/// previews when sizing.
		/// </summary>
		public float MinimumHeight
		{
			get
			{
				return this.content.UITransform.Height;
			}
		}

		#endregion

		#region UIComponent Members

		public IEnumerator DoPostLoad(BattleScreen_AttackPreviewPanel attackPreviewPanel)
		{
			this.battleScreenAttackPreviewPanel = attackPreviewPanel;

			yield break;
		}

		public void PreUnload()
		{
			// Cancel current operation if any : its result is no longer displayed
			if (this.districtFortificationBreakdownOperation != null)
			{
				this.districtFortificationBreakdownOperation.Cancel();
				this.districtFortificationBreakdownOperation = null;
			}

			this.battleScreenAttackPreviewPanel = null;
		}

		#endregion

		#region Refresh

		public void Refresh(ref DistrictInfo districtInfo, ref SiegeInfo siegeInfo, ref Damage damage)
		{
			this.headerBackground.Color = GameUtils.GetEmpireColor(districtInfo.EmpireIndex, EmpireColor.Primary);

			// Retrieve the fortification improvement UI mapper description for Title and Artwork
			StaticString fortificationImprovement = siegeInfo.FortificationImprovementDefinitionName;

			if (StaticString.IsNullOrEmpty(fortificationImprovement) == true)
            {
				// Force to get the no fortification UI mapper description
				fortificationImprovement = SiegeInfo.NoFortificationImprovementDefinitionName;
            }

			// When no mapper is found, the title shows error text naming the fortification and the
			// artwork gets UITexture.None.
			UIMapper fortificationUIMapper = DataUtils.GetUIMapper(fortificationImprovement);

			this.title.Text = fortificationUIMapper?.Title ?? TextUtils.ErrorText($"Missing UIMapper for '{fortificationImprovement.ToString()}'.");
			this.fortificationArtwork.Texture = fortificationUIMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
			// Disables the artwork image whenever the resolved texture is not defined.
			this.fortificationArtwork.enabled = this.fortificationArtwork.TextureRef.IsDefined;

			// The shown total is the settlement's fortification plus this district's bonus, e.g.
			// 30 + 10 is formatted as 40.
			FixedPoint districtFortificationValue = siegeInfo.SettlementFortification + districtInfo.FortificationBonus;
			this.fortificationLabel.Text = districtFortificationValue.Format();

			// The health ratio is scaled by 100 here, matching RefreshStyleTags, which compares
			// the ceiling of ratio × 100 with the minimum damage.
			this.healthPreview.Refresh(districtInfo.FortificationHealthRatio, (FixedPoint)100, ref damage);

			IEffectMapperService effectMapperService = Services.GetService<IEffectMapperService>();
			
			// Cancel current operation if any : we want to display a new one
			if (this.districtFortificationBreakdownOperation != null)
            {
				this.districtFortificationBreakdownOperation.Cancel();
				this.districtFortificationBreakdownOperation = null;
			}

			// The new request is stored before its callback is attached, so the identity check in
			// the completion handler matches it; the rows keep their earlier text until it
			// completes.
			this.districtFortificationBreakdownOperation = effectMapperService.GetDistrictFortificationBreakdownEvaluation(siegeInfo.SettlementGuid, districtInfo.SimulationEntityGUID);
			this.districtFortificationBreakdownOperation.UponCompletion(this.FortificationBreakdownOperation_UponCompletion);

			this.RefreshStyleTags(ref districtInfo, ref damage);
		}

		#endregion

		#region UIComponent

		protected override void Load()
        {
			// Base behaviour
			base.Load();

			// Reload all listeners about style additional tags
			this.styleTagsListeners.Reload();
		}

		/// <summary>
		/// Listeners are unloaded before the base unload, the reverse of Load, which reloads them
		/// after the base load.
		/// </summary>
		protected override void Unload()
        {
			// Unload all listeners about style additional tags
			this.styleTagsListeners.Unload();

			// Base behaviour
			base.Unload();
		}

		#endregion

		#region DistrictFortificationBreakdownAsyncOperation

		private void FortificationBreakdownOperation_UponCompletion(RequestAsyncOperation operation)
        {
			// Check to ensure the given operation is the one expected
			if (operation != this.districtFortificationBreakdownOperation)
            {
				// A completion from a request that was replaced or cancelled is only dismissed,
				// leaving the current request and the rows untouched.
				operation.Dismiss();
				return;
			}

			// Refresh the UI
			this.RefreshBreakdownLines(this.districtFortificationBreakdownOperation.PropertyBreakdownParts);

			// Dismiss the operation
			this.districtFortificationBreakdownOperation.Dismiss();
			this.districtFortificationBreakdownOperation = null;
		}

		/// <summary>
		/// Rows are reused by index. Example: with 5 existing rows and 3 parts, rows 0–2 are filled
		/// and shown and rows 3–4 are hidden; with 0 parts every row is hidden.
		/// </summary>
		private void RefreshBreakdownLines(ListOfStruct<PropertyBreakdownPart> propertyBreakdownParts)
        {
			// Retrieve the breakdown data - Detect the number of breakdown lines used by the current breakdown data
			int breakdownLinesToDisplay = propertyBreakdownParts.Length;

			// Retrieve breakdown lines capacity - Check if the number of breakdown lines if sufficient to display correctly all breakdown lines
			int allBreakdownLinesCount = this.allFortificationBreakdownLines?.Length ?? 0;

			// ReserveChildren receives the total count needed, then the cached array is re-read
			// from the group's children so that it includes the new rows.
			if (allBreakdownLinesCount < breakdownLinesToDisplay)
			{
				// Reserve the missing children
				this.fortificationBreakdownLinesGroup.ReserveChildren(breakdownLinesToDisplay, this.fortificationBreakdownLineSample.transform, "Item");

				// Update the reference to all existing children
				this.allFortificationBreakdownLines = this.fortificationBreakdownLinesGroup.GetComponentsInChildren<BattleScreen_CombatStrengthBreakdownLine>();
				allBreakdownLinesCount = this.allFortificationBreakdownLines.Length;
			}

			// Maximum width of the breakdown values
			float valueWidth = -1f;

			// A missing database is tolerated by the ?. lookups below, which then produce error
			// text.
			IDatabase<BreakdownSourceMapper> breakdownSourceMapperDatabase = Databases.GetDatabase<BreakdownSourceMapper>(false);

			// Display and fill breakdown lines
			int currentBreakdownLine = 0;

			for (; currentBreakdownLine < breakdownLinesToDisplay; currentBreakdownLine++)
            {
				ref PropertyBreakdownPart propertyBreakdownPart = ref propertyBreakdownParts.Data[currentBreakdownLine];
				BattleScreen_CombatStrengthBreakdownLine breakdownLine = this.allFortificationBreakdownLines[currentBreakdownLine];

				// The base value is shown uncoloured with a fixed description, while every other
				// part gets a signed, coloured value and a source description.
				if (propertyBreakdownPart.IsBaseValue == true)
				{
					string value = propertyBreakdownPart.Gain.Format();

					breakdownLine.Value.Text = TextUtils.StartLocalize("%BattleAttackPreviewFortificationValue", 1).AddParam(value, false).Translate(TextUtils.DebugInfoText($"{value} [FortificationColored]"));
					breakdownLine.Description.Text = TextUtils.StartLocalize("%BattleAttackPreviewBaseFortificationDescription").Translate(TextUtils.DebugInfoText("Fortification"));
				}
				else
				{
					string value = propertyBreakdownPart.Gain.Format(0, false, true);
					// Only a strictly positive gain takes the positive colour, so a zero gain uses
					// the negative one.
					string color = propertyBreakdownPart.Gain > FixedPoint.Zero ? TextUtils.PositiveColorHexa : TextUtils.NegativeBColorHexa;
					breakdownLine.Value.Text = TextUtils.StartLocalize("%BattleAttackPreviewFortificationValue", 1).AddParam(TextUtils.ColorizeText(value, color), false).Translate(TextUtils.DebugInfoText($"{value} [FortificationColored]"));

					string sourceLocalizedName = string.Empty;

					// The source name is taken from the explicit source name first, then from the
					// source type, then from the category. Type and category names are taken from
					// the name tables indexed by the enum value, and error text is used when the
					// mapper is missing or nothing is set.
					if (StaticString.IsNullOrEmpty(propertyBreakdownPart.SourceName) == false)
					{
						sourceLocalizedName = DataUtils.GetLocalizedTitle(propertyBreakdownPart.SourceName);
					}
					else if (propertyBreakdownPart.SourceType != BreakdownSources.Types.None)
					{
						BreakdownSourceMapper breakdownSourceMapper = breakdownSourceMapperDatabase?.GetValue(BreakdownSources.TypesNames[(int)propertyBreakdownPart.SourceType]);
						sourceLocalizedName = breakdownSourceMapper != null ? TextUtils.Localize(breakdownSourceMapper.Localization) : TextUtils.ErrorText(propertyBreakdownPart.SourceType.ToString());
					}
					else if (propertyBreakdownPart.SourceCategory != BreakdownSources.Categories.None)
					{
						BreakdownSourceMapper breakdownSourceMapper = breakdownSourceMapperDatabase?.GetValue(BreakdownSources.CategoriesNames[(int)propertyBreakdownPart.SourceCategory]);
						sourceLocalizedName = breakdownSourceMapper != null ? TextUtils.Localize(breakdownSourceMapper.Localization) : TextUtils.ErrorText(propertyBreakdownPart.SourceCategory.ToString());
					}
					else
					{
						sourceLocalizedName = TextUtils.ErrorText("UnknownSource");
					}

					breakdownLine.Description.Text = TextUtils.StartLocalize("%BattleAttackPreviewBonusMalusDescription", 1).AddParam(sourceLocalizedName, false).Translate(TextUtils.DebugInfoText($"from {sourceLocalizedName}"));
				}

				valueWidth = Mathf.Max(breakdownLine.Value.TextWidthWithMargins, valueWidth);

				breakdownLine.UITransform.VisibleSelf = true;
			}

			// Hide the remaining unused breakdown lines
			for (; currentBreakdownLine < allBreakdownLinesCount; currentBreakdownLine++)
			{
				this.allFortificationBreakdownLines[currentBreakdownLine].UITransform.VisibleSelf = false;
			}

			// Resize the battle attack preview panel to fit to breakdown lines (new number and new individual size)
			this.battleScreenAttackPreviewPanel.AdjustSize();
		}

		#endregion

		#region Style Additional Tags

		/// <summary>
		/// Tags are cleared and reapplied on every refresh. Example: ratio 0.254 gives 25.4, ceiled
		/// to 26; a MinimumDamage of 26 adds Dead, while 25 does not.
		/// </summary>
		private void RefreshStyleTags(ref DistrictInfo districtInfo, ref Damage damage)
		{
			// Clear additional tags
			this.styleTagsListeners.ClearTags();

			// Request tags to sub-components related to the health
			if (FixedPoint.Ceiling(districtInfo.FortificationHealthRatio * (FixedPoint)100) <= damage.MinimumDamage)
            {
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead);
			}

			// Inform all listeners about the update
			this.styleTagsListeners.ApplyTags();
		}

		#endregion
	}
}
