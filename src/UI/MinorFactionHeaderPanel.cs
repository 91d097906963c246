/*
 * Shows the header of the settlement screen for a minor faction: its name, icon and colour, a name
 * tooltip, and a row of detail items. All of it is read from the settlement cursor snapshot and
 * the game snapshot. PostLoad and PreUnload set up and release the four detail items and the
 * tooltip binding. Load caches every detail item under the details layout and hooks the click
 * handlers, and Unload undoes both. Showing binds and lays out the cached items, Refresh rewrites
 * the labels and tooltip data and refreshes each item, and hiding unbinds them; in god mode,
 * clicking the population or lifetime item posts a sandbox order that changes that value.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.UI.Tooltips;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using UnityEngine;

	public class MinorFactionHeaderPanel : UIPanel
	{
		[SerializeField]
		private UILabel minorFactionNameLabel;

		[SerializeField]
		private UITooltip minorFactionNameTooltip;

		[SerializeField]
		private MinorFactionTooltipTarget minorFactionNameTooltipTarget = new MinorFactionTooltipTarget();

		[SerializeField]
		private UIImage minorFactionPicto;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField, Header("Details")]
		private UITransform detailItemsLayout;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem populationItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem fortificationItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem extensionsItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem lifetimeItem;

		/// <summary>
		/// Filled in Load from every detail item under detailItemsLayout, not only the four fields
		/// above, and null before Load and after Unload; each loop over it treats null as zero
		/// items.
		/// </summary>
		private SettlementScreenHeader_DetailsItem[] detailItemsCache;

		public void PostLoad()
		{
			this.populationItem.PostLoad(SettlementDetailItemType.Population, "PopulationLimit");
			this.fortificationItem.PostLoad(SettlementDetailItemType.Fortification, "Fortification");
			this.extensionsItem.PostLoad(SettlementDetailItemType.Extension, "ExtensionDistrictsLimit");
			this.lifetimeItem.PostLoad(SettlementDetailItemType.Lifetime, string.Empty);

			this.minorFactionNameTooltip.Bind(TooltipUtils.MinorFactionName, this.minorFactionNameTooltipTarget, this.minorFactionNameTooltipTarget);
		}

		public void PreUnload()
		{
			this.populationItem.PreUnload();
			this.fortificationItem.PreUnload();
			this.extensionsItem.PreUnload();
			this.lifetimeItem.PreUnload();

			this.minorFactionNameTooltip.Unbind();
		}

		protected override void Load()
		{
			// Only these three are loaded here, ahead of base.Load, before their LeftClick events
			// are subscribed below.
			this.populationItem.LoadIfNecessary();
			this.lifetimeItem.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();

			base.Load();

			this.populationItem.LeftClick += this.PopulationDebugButton_LeftClick;
			this.lifetimeItem.LeftClick += this.LifetimeDebugButton_LeftClick;
			this.closeButton.LeftClick += this.CloseButton_LeftClick;

			this.detailItemsCache = this.detailItemsLayout.GetComponentsInChildren<SettlementScreenHeader_DetailsItem>();
		}
		protected override void Unload()
		{
			this.populationItem.LeftClick -= this.PopulationDebugButton_LeftClick;
			this.lifetimeItem.LeftClick -= this.LifetimeDebugButton_LeftClick;
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;

			this.detailItemsCache = null;

			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// SpecificUpdate is forwarded to every cached item, hidden ones included.
			int count = this.detailItemsCache?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				SettlementScreenHeader_DetailsItem detailsItem = this.detailItemsCache[i];
				detailsItem.SpecificUpdate();
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// The panel always describes whichever settlement the settlement cursor snapshot holds
			// at the moment it is shown.
			SettlementCursorSnapshot.Data settlementData = Snapshots.SettlementCursorSnapshot.PresentationData;
			this.Bind(settlementData);
		}
		protected override void OnEndHide(bool instant)
		{
			// Unbinding runs before base.OnEndHide and leaves every detail item hidden until the
			// next show decides visibility again.
			this.Unbind();

			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();

			SettlementCursorSnapshot.Data settlementData = Snapshots.SettlementCursorSnapshot.PresentationData;
			
			// Name, icon and secondary colour all come from the empire index that owns the
			// settlement.
			this.minorFactionNameLabel.Text = GameUtils.GetEmpireName(settlementData.EmpireIndex, EmpireColor.Primary, false);
			this.minorFactionPicto.Texture = GameUtils.GetEmpireIcon(settlementData.EmpireIndex, ArmyFlags.None, false);
			this.minorFactionPicto.Color = GameUtils.GetEmpireColor(settlementData.EmpireIndex, EmpireColor.Secondary, false);
			
			// Read by ref from the game snapshot's empire array at the settlement's EmpireIndex.
			// Its faction definition name selects the UI mapper; when none is found, the tooltip
			// title and description become error text, with the description naming the missing
			// definition.
			ref EmpireInfo minorEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[settlementData.EmpireIndex];
			FactionUIMapper minorFactionMapper = DataUtils.GetUIMapper<FactionUIMapper>(minorEmpireInfo.CurrentFactionDefinitionName);
			this.minorFactionNameTooltipTarget.Title = minorFactionMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper");
			this.minorFactionNameTooltipTarget.Description = minorFactionMapper?.Description ?? TextUtils.ErrorText($"Missing FactionUIMapper: '{minorEmpireInfo.CurrentFactionDefinitionName}'");
			this.minorFactionNameTooltipTarget.EmpireInfo = minorEmpireInfo;
			this.minorFactionNameTooltipTarget.DebugInfo = minorEmpireInfo.CurrentFactionDefinitionName.ToString();

			this.RefreshDetailItems(settlementData);
		}

		/// <summary>
		/// Each item decides from the settlement data whether it is shown, and only items whose
		/// UpdateVisibility returns true are bound. The first and last flags are recomputed
		/// afterwards because they depend on which items ended up visible.
		/// </summary>
		private void Bind(SettlementCursorSnapshot.Data settlementData)
		{
			int count = this.detailItemsCache?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				SettlementScreenHeader_DetailsItem detailsItem = this.detailItemsCache[i];
				if (detailsItem.UpdateVisibility(settlementData))
				{
					detailsItem.Bind(settlementData);
				}
			}
			
			this.NotifyDetailItemsPosition();
		}
		/// <summary>
		/// Hides and unbinds every cached item, then clears the name tooltip's title, description
		/// and empire info.
		/// </summary>
		private void Unbind()
		{
			int count = this.detailItemsCache?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				SettlementScreenHeader_DetailsItem detailsItem = this.detailItemsCache[i];
				detailsItem.UITransform.VisibleSelf = false;
				detailsItem.Unbind();
			}
			this.minorFactionNameTooltipTarget.Clear();
		}
		
		private void RefreshDetailItems(SettlementCursorSnapshot.Data settlementData)
		{
			int count = this.detailItemsCache?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				SettlementScreenHeader_DetailsItem detailsItem = this.detailItemsCache[i];
				detailsItem.Refresh(settlementData);
			}
		}

		/// <summary>
		/// Marks the first and last visible items among those that count for corner radius. Items
		/// flagged IgnorePositionForCornerRadius are skipped and get all corners set instead.
		/// Example: A visible, B hidden, C visible but ignored, D visible gives A as first, D as
		/// last and C fully set. If no counting item is visible, every flag stays cleared.
		/// </summary>
		private void NotifyDetailItemsPosition()
		{
			SettlementScreenHeader_DetailsItem firstActive = null;
			SettlementScreenHeader_DetailsItem lastActive = null;

			int count = this.detailItemsCache?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				SettlementScreenHeader_DetailsItem detailsItem = this.detailItemsCache[i];
				// Flags are reset on every item first, so an item that was first or last before
				// but is now hidden doesn't keep its flag.
				detailsItem.SetAsFirst(false);
				detailsItem.SetAsLast(false);

				if (detailsItem.UITransform.VisibleSelf)
				{
					if (!detailsItem.IgnorePositionForCornerRadius)
					{
						if (firstActive == null) { firstActive = detailsItem; }
						lastActive = detailsItem;
					}
					else
					{
						detailsItem.SetAllCornerRadiuses(true);
					}
				}
			}

			if (firstActive != null)
			{
				firstActive.SetAsFirst(true);
			}
			if (lastActive != null)
			{
				lastActive.SetAsLast(true);
			}
		}

		/// <summary>
		/// Debug action that does nothing unless GodMode.Enabled is set. Otherwise it posts an
		/// EditorOrderAddOrRemovePopulation for the settlement's tile, with the change taken from
		/// CheatUtils.GetCheatAmount(1, 5, false).
		/// </summary>
		private void PopulationDebugButton_LeftClick()
		{
			if (!GodMode.Enabled)
			{
				return;
			}

			SettlementCursorSnapshot.Data settlementData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int populationDiff = CheatUtils.GetCheatAmount(1, 5, false);
			EditorOrderAddOrRemovePopulation order = new()
			{
				SettlementTileIndex = settlementData.WorldPosition.ToTileIndex(),
				PopulationDiff = populationDiff
			};
			SandboxManager.PostOrder(order);
		}
		private void LifetimeDebugButton_LeftClick()
		{
			if (!GodMode.Enabled)
			{
				return;
			}

			// NOTE: Should only be called for Minor Factions!

			EmpireInfo minorEmpireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex];
			// The order carries an absolute lifetime: the current remaining turns rounded to an
			// int, plus the cheat amount. For example, 7.6 turns and an amount of 5 give 8 + 5 =
			// 13.
			int currentLifeTime = FixedPoint.RoundToInt(minorEmpireInfo.RemainingLifeTimeInTurns);
			int diff = CheatUtils.GetCheatAmount(1, 5, false);
			int newLifeTime = currentLifeTime + diff;

			OrderForceMinorLifeTime order = new()
			{
				MinorEmpireIndex = (byte)Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex,
				NewLifeTime = newLifeTime,
			};
			SandboxManager.PostOrder(order);
		}
		/// <summary>
		/// Closing only switches the presentation cursor back to the default one; nothing in this
		/// class hides the panel directly.
		/// </summary>
		private void CloseButton_LeftClick(IUIButton source)
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// Tooltip data for the faction name: the title and description from TitleAndDescription,
		/// plus the minor empire's EmpireInfo exposed through IEmpireInfoProvider.
		/// </summary>
		private class MinorFactionTooltipTarget : TitleAndDescription, Tooltips.IEmpireInfoProvider
		{
			public EmpireInfo EmpireInfo
			{
				get;
				set;
			}

			public override void Clear()
			{
				// EmpireInfo is reset together with the text, so a cleared target no longer
				// exposes the last empire shown.
				this.EmpireInfo = default;
				base.Clear();
			}
		}
	}
}
