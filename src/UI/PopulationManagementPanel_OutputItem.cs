/*
 * Shows one row per workplace type with that type's net output for the settlement under the
 * cursor, and a group that builds, binds and refreshes those rows. The group's PostLoad clones
 * rows from a sample and binds each one to a workplace type. Each Refresh first decides which rows
 * are visible and recomputes the first/last flags among the visible rows, then refreshes only the
 * visible rows with either current data or a preview. Per-type tooltip property names and
 * formatting, comparison and negative-tag delegates come from a static table indexed by the
 * workplace type's integer value, so Bind must run before any Refresh.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Texts;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel_OutputItem : UIComponent, ISettlementGUIDProvider
	{
		/// <summary>
		/// Per-type behaviour table entry; any delegate may be null, and the Refresh methods fall
		/// back to the default functions through the ?? operator.
		/// </summary>
		public struct WorkplaceTypeSpecifics
		{
			public delegate void RefreshDelegate(PopulationManagementPanel_OutputItem item, ref PopulationManagementPanel.OutputData data);

			public delegate bool IsSameDelegate(ref PopulationManagementPanel.OutputData lhs, ref PopulationManagementPanel.OutputData rhs);

			public delegate bool ApplyNegativeTagDelegate(ref PopulationManagementPanel.OutputData data);

			public string PropertyName;

			public string SubPropertyName;

			public RefreshDelegate Refresh;

			public IsSameDelegate IsSame;

			public ApplyNegativeTagDelegate ApplyNegativeTag;
		}

		/// <summary>
		/// Looked up by casting the bound WorkplaceTypes value to an integer, so entry order must
		/// match the enum's numeric values.
		/// </summary>
		public static readonly WorkplaceTypeSpecifics[] SpecificsPerWorkplaceType;

		/// <summary>
		/// Bind sets IsFirst and IsLast from the full type list, but the group's
		/// RefreshItemsVisibility later overwrites them so they track the first and last visible
		/// rows; they only take effect in RefreshStyleTags.
		/// </summary>
		[NonSerialized]
		public bool IsFirst;

		[NonSerialized]
		public bool IsLast;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIImage pictoShadow;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel value;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// One tooltip target is reused: Bind fills its title, description and property names, and
		/// each Refresh rewrites its value text.
		/// </summary>
		private SettlementPropertyTooltipTarget tooltipTarget = new SettlementPropertyTooltipTarget();

		/// <summary>
		/// Exposed through ISettlementGUIDProvider; updated on every Refresh and reset to Zero by
		/// Clear.
		/// </summary>
		private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;

		/// <summary>
		/// WorkplaceTypes.Count marks a row as unbound, and Unbind sets it back.
		/// </summary>
		private WorkplaceTypes workplaceType = WorkplaceTypes.Count;

		private string symbol = string.Empty;

		static PopulationManagementPanel_OutputItem()
		{
			// Hard-coded to the four entries filled below; Array.Resize on the still-null field
			// creates a new array of that length.
			int workplaceTypeCount = 4;
			Array.Resize(ref SpecificsPerWorkplaceType, workplaceTypeCount);
			// Only the food entry can raise the Negative style tag; for the other three, a value
			// of -3 still shows as negative-coloured text but gets no Negative tag.
			SpecificsPerWorkplaceType[0] = new WorkplaceTypeSpecifics
			{
				PropertyName = "GrowthNet",
				SubPropertyName = "FoodProduced",
				Refresh = RefreshDefault,
				IsSame = IsSameDefault,
				ApplyNegativeTag = ApplyNegativeTagFood
			};
			SpecificsPerWorkplaceType[1] = new WorkplaceTypeSpecifics
			{
				PropertyName = "ProductionNet",
				SubPropertyName = string.Empty,
				Refresh = RefreshDefault,
				IsSame = IsSameDefault,
				ApplyNegativeTag = ApplyNegativeTagDefault
			};
			SpecificsPerWorkplaceType[2] = new WorkplaceTypeSpecifics
			{
				PropertyName = "MoneyNet",
				SubPropertyName = string.Empty,
				Refresh = RefreshDefault,
				IsSame = IsSameDefault,
				ApplyNegativeTag = ApplyNegativeTagDefault
			};
			SpecificsPerWorkplaceType[3] = new WorkplaceTypeSpecifics
			{
				PropertyName = "ScienceNet",
				SubPropertyName = string.Empty,
				Refresh = RefreshDefault,
				IsSame = IsSameDefault,
				ApplyNegativeTag = ApplyNegativeTagDefault
			};
		}

		/// <summary>
		/// Formats the value without a sign and wraps it in the negative colour when it is below
		/// zero. That same text fills the row label and the tooltip value, the latter alongside the
		/// type's symbol.
		/// </summary>
		private static void RefreshDefault(PopulationManagementPanel_OutputItem item, ref PopulationManagementPanel.OutputData data)
		{
			string valueText = Utils.FormatUtils.FormatAmount(data.Value, colored: true, Cyrotor.Mercury.UI.Helpers.Rounding.None, withSign: false);
			if (data.Value < FixedPoint.Zero)
			{
				valueText = Utils.TextUtils.ColorizeText(valueText, Cyrotor.Mercury.UI.Helpers.TextUtils.NegativeCColorHexa);
			}
			item.value.Text = Utils.TextUtils.Localize("%PopulationManagementPanelOutputTitle", valueText);
			item.tooltipTarget.Value = Utils.TextUtils.Localize("%PopulationManagementPanelOutputValueDescription", valueText, item.symbol);
			// Cleared so the settlement-property tooltip shows no public order effect for output
			// rows.
			item.tooltipTarget.PublicOrderEffectDefinitionName = StaticString.Empty;
		}

		/// <summary>
		/// Compares only Value, so a preview counts as a change only when the amount itself
		/// differs.
		/// </summary>
		private static bool IsSameDefault(ref PopulationManagementPanel.OutputData data, ref PopulationManagementPanel.OutputData preview)
		{
			return data.Value == preview.Value;
		}

		private static bool ApplyNegativeTagFood(ref PopulationManagementPanel.OutputData data)
		{
			return data.Value < FixedPoint.Zero;
		}

		private static bool ApplyNegativeTagDefault(ref PopulationManagementPanel.OutputData data)
		{
			return false;
		}

		SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID => settlementGuid;

		/// <summary>
		/// Resolves the UI mapper for the type. When it is missing, the row shows error text as its
		/// title, no picture, a white tint and an error description instead of failing. The tooltip
		/// title copies the already-localized label text.
		/// </summary>
		public void Bind(WorkplaceTypes workplaceType, bool isFirst, bool isLast)
		{
			this.workplaceType = workplaceType;
			IsFirst = isFirst;
			IsLast = isLast;
			WorkplaceTypeSpecifics workplaceTypeSpecifics = SpecificsPerWorkplaceType[(uint)workplaceType];
			WorkplaceTypeUIMapper workplaceTypeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<WorkplaceTypeUIMapper>(workplaceType);
			this.symbol = workplaceTypeMapper?.Symbol ?? string.Empty;
			title.Text = ((workplaceTypeMapper != null) ? Utils.TextUtils.Localize(workplaceTypeMapper.Title) : Utils.TextUtils.ErrorText(workplaceType.ToString()));
			UITexture texture = workplaceTypeMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
			picto.Texture = texture;
			pictoShadow.Texture = texture;
			picto.Color = workplaceTypeMapper?.Color ?? Color.white;
			tooltipTarget.Title = title.Text;
			tooltipTarget.Description = workplaceTypeMapper?.OutputDescription ?? Utils.TextUtils.ErrorText("Missing WorkplaceTypeUIMapper");
			tooltipTarget.PropertyName = workplaceTypeSpecifics.PropertyName;
			tooltipTarget.SubPropertyName = workplaceTypeSpecifics.SubPropertyName;
			tooltip.Bind(TooltipUtils.SettlementProperty, tooltipTarget, this);
			// Neither preview nor negative is known yet; the next Refresh recomputes both.
			RefreshStyleTags(isPreview: false, isNegative: false);
		}

		/// <summary>
		/// Resets the type so the row no longer counts as bound; the tooltip is only unbound
		/// conditionally.
		/// </summary>
		public void Unbind()
		{
			tooltip.Unbind(conditionally: true);
			workplaceType = WorkplaceTypes.Count;
		}

		/// <summary>
		/// Takes the settlement from the cursor snapshot, then computes the negative tag from
		/// current data before the delegate writes label and tooltip text.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			int workplaceTypeIndex = (int)workplaceType;
			ref WorkplaceTypeSpecifics specifics = ref SpecificsPerWorkplaceType[workplaceTypeIndex];
			bool isNegative = (specifics.ApplyNegativeTag ?? ApplyNegativeTagDefault)(ref dataPerWorkplaceType[workplaceTypeIndex]);
			RefreshStyleTags(isPreview: false, isNegative);
			(specifics.Refresh ?? RefreshDefault)(this, ref dataPerWorkplaceType[workplaceTypeIndex]);
		}

		/// <summary>
		/// Preview variant: the row is tagged as a preview when the current and preview data
		/// differ, and both the negative tag and the shown text come from the preview. For example,
		/// current 5 and preview 7 add the preview tag and display 7.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType, PopulationManagementPanel.OutputData[] previewPerWorkplaceType)
		{
			settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			int workplaceTypeIndex = (int)workplaceType;
			ref WorkplaceTypeSpecifics specifics = ref SpecificsPerWorkplaceType[workplaceTypeIndex];
			bool isPreview = !(specifics.IsSame ?? IsSameDefault)(ref dataPerWorkplaceType[workplaceTypeIndex], ref previewPerWorkplaceType[workplaceTypeIndex]);
			bool isNegative = (specifics.ApplyNegativeTag ?? ApplyNegativeTagDefault)(ref previewPerWorkplaceType[workplaceTypeIndex]);
			RefreshStyleTags(isPreview, isNegative);
			(specifics.Refresh ?? RefreshDefault)(this, ref previewPerWorkplaceType[workplaceTypeIndex]);
		}

		/// <summary>
		/// Returns the visibility so the group can work out which rows are first and last among the
		/// visible ones.
		/// </summary>
		public bool RefreshVisibility(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			bool isVisible = dataPerWorkplaceType[(uint)workplaceType].IsVisible;
			base.UITransform.VisibleSelf = isVisible;
			return isVisible;
		}

		/// <summary>
		/// Only forgets the settlement; binding, text and tags are left as they are.
		/// </summary>
		public void Clear()
		{
			settlementGuid = SimulationEntityGUID.Zero;
		}

		protected override void Load()
		{
			base.Load();
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagsListeners.Unload();
			base.Unload();
		}

		/// <summary>
		/// Tags are added with apply false and applied once at the end, so the style changes in a
		/// single pass. The possible tags are First, Last, Preview and Negative.
		/// </summary>
		private void RefreshStyleTags(bool isPreview, bool isNegative)
		{
			styleTagsListeners.ClearTags(apply: false, instant: false);
			if (IsFirst)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.First, apply: false, instant: false);
			}
			if (IsLast)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Last, apply: false, instant: false);
			}
			if (isPreview)
			{
				styleTagsListeners.AddTag(PopulationManagementPanel.PreviewTag, apply: false, instant: false);
			}
			if (isNegative)
			{
				styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Negative, apply: false, instant: false);
			}
			styleTagsListeners.ApplyTags(instant: false);
		}
	}
}
namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Owns the output rows and keeps their visibility and first/last flags in step with the data
	/// arrays.
	/// </summary>
	public class PopulationManagementPanel_OutputsGroup : UIComponent
	{
		[SerializeField]
		private PopulationManagementPanel_OutputItem outputItemSample;

		[SerializeField]
		private UITransform outputItemsGroup;

		private PopulationManagementPanel_OutputItem[] allOutputItems;

		/// <summary>
		/// Reserves one child per workplace type from the sample, then binds children in
		/// AllWorkplaceTypes order. Extra pre-existing children are hidden rather than destroyed.
		/// </summary>
		public void PostLoad()
		{
			int workplaceTypeCount = PopulationManagementPanel.AllWorkplaceTypes.Length;
			outputItemsGroup.ReserveChildren(workplaceTypeCount, outputItemSample.transform, "Item");
			Array.Resize(ref allOutputItems, workplaceTypeCount);
			PopulationManagementPanel_OutputItem[] childItems = outputItemsGroup.GetComponentsInChildren<PopulationManagementPanel_OutputItem>();
			int childItemCount = childItems?.Length ?? 0;
			int i;
			for (i = 0; i < workplaceTypeCount; i++)
			{
				// Relies on ReserveChildren having created at least workplaceTypeCount children; with fewer, this
				// index throws.
				PopulationManagementPanel_OutputItem outputItem = childItems[i];
				outputItem.Bind(PopulationManagementPanel.AllWorkplaceTypes[i], i == 0, i == workplaceTypeCount - 1);
				outputItem.UITransform.VisibleSelf = true;
				allOutputItems[i] = outputItem;
			}
			// Continues from the index where binding stopped, so only the children beyond the
			// workplace type count are hidden.
			for (; i < childItemCount; i++)
			{
				PopulationManagementPanel_OutputItem unusedItem = childItems[i];
				unusedItem.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Does nothing if PostLoad never allocated the array.
		/// </summary>
		public void PreUnload()
		{
			int itemCount = allOutputItems?.Length ?? 0;
			for (int i = 0; i < itemCount; i++)
			{
				allOutputItems[i].Unbind();
			}
		}

		/// <summary>
		/// Visibility must run first: the loop skips hidden rows, and each row's Refresh applies
		/// the first/last flags that RefreshItemsVisibility has just recomputed.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			RefreshItemsVisibility(dataPerWorkplaceType);
			int itemCount = allOutputItems?.Length ?? 0;
			for (int i = 0; i < itemCount; i++)
			{
				PopulationManagementPanel_OutputItem outputItem = allOutputItems[i];
				if (outputItem.UITransform.VisibleSelf)
				{
					outputItem.Refresh(dataPerWorkplaceType);
				}
			}
		}

		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType, PopulationManagementPanel.OutputData[] previewPerWorkplaceType)
		{
			RefreshItemsVisibility(dataPerWorkplaceType);
			int itemCount = allOutputItems?.Length ?? 0;
			for (int i = 0; i < itemCount; i++)
			{
				PopulationManagementPanel_OutputItem outputItem = allOutputItems[i];
				if (outputItem.UITransform.VisibleSelf)
				{
					outputItem.Refresh(dataPerWorkplaceType, previewPerWorkplaceType);
				}
			}
		}

		/// <summary>
		/// Two passes are needed because the last visible index is only known after every row has
		/// been checked. For example, with visibility false, true, true, false, the first visible
		/// index is 1 and the last is 2. If no row is visible, both stay -1 and every flag is
		/// cleared.
		/// </summary>
		private void RefreshItemsVisibility(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			int firstVisibleIndex = -1;
			int lastVisibleIndex = -1;
			int itemCount = allOutputItems?.Length ?? 0;
			for (int i = 0; i < itemCount; i++)
			{
				if (allOutputItems[i].RefreshVisibility(dataPerWorkplaceType))
				{
					if (firstVisibleIndex < 0)
					{
						firstVisibleIndex = i;
					}
					lastVisibleIndex = i;
				}
			}
			for (int j = 0; j < itemCount; j++)
			{
				PopulationManagementPanel_OutputItem outputItem = allOutputItems[j];
				outputItem.IsFirst = j == firstVisibleIndex;
				outputItem.IsLast = j == lastVisibleIndex;
			}
		}
	}
}
