/*
 * A panel that shows one empire's money stock and net income, with a net-income tooltip. Bind
 * fills the shared moneyNetTooltipTarget with the money resource's title, description and empire
 * GUID, binds the tooltip under "MoneyNet", and seeds both labels from the snapshot entry at
 * empireIndex. Each Refresh reads the current empire's values, updates the labels and their style
 * tags, and writes stock and net into the target before telling the tooltip its content changed.
 * CanBeShown decides visibility from the era index. Load and Unload pair the debug-button handler
 * and the tag listeners, and SpecificUpdate advances the label animators.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Views.PropertyViews;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ManagementBanner_Money : UIPanel
	{
		#region Variables
        [HeaderAttribute("Stock")]
		[SerializeField]
		private UILabelWithValueAnimator moneyStockLabel = null;
		[SerializeField]
		private StyleAdditionalTagListeners moneyStockTagsListeners;

        [HeaderAttribute("Net Income")]
		[SerializeField]
		private UILabelWithValueAnimator moneyNetLabel = null;
		[SerializeField]
		private StyleAdditionalTagListeners moneyNetTagsListeners;

        [HeaderAttribute("Tooltip")]
		[SerializeField]
		private UITooltip moneyNetTooltip = null;
		/// <summary>
		/// One instance, built in code and not saved with the component, is reused across binds.
		/// Unbind resets it through its Clear override.
		/// </summary>
		[System.NonSerialized]
        private MoneyNetTooltipTarget moneyNetTooltipTarget = new MoneyNetTooltipTarget();

        [HeaderAttribute("Debug")]
		[SerializeField]
		private UIButton debugMoneyButton = null;
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Money is shown only after the first era: EraIndex 0 gives false, and 1 or more gives
		/// true.
		/// </summary>
		public bool CanBeShown(ref EmpireInfo currentEmpireInfo)
		{
			return currentEmpireInfo.EraIndex > 0;
		}

		public void Bind(int empireIndex)
		{
			UIMapper moneyUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Money);
			this.moneyNetTooltipTarget.Title = ((moneyUiMapper != null) ? moneyUiMapper.Title : null);
			this.moneyNetTooltipTarget.Description = ((moneyUiMapper != null) ? moneyUiMapper.Description : null);
			// The GUID comes from the snapshot entry at empireIndex, the same entry used to seed
			// the labels below.
			this.moneyNetTooltipTarget.EmpireGUID = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].SimulationEntityGuid;
			this.moneyNetTooltip.Bind(this.moneyNetTooltipTarget, "MoneyNet");
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			this.moneyStockLabel.RefreshValue(empireInfo.MoneyStock, true, true);
			this.moneyNetLabel.RefreshValue(empireInfo.MoneyNet, true, true);
		}

		/// <summary>
		/// Unbinds the tooltip before clearing the target it was bound to, then resets both labels.
		/// </summary>
		public void Unbind()
		{
			this.moneyNetTooltip.Unbind(true);
			this.moneyNetTooltipTarget.Clear();
			this.moneyStockLabel.Clear();
			this.moneyNetLabel.Clear();
		}
		#endregion

		#region Protected Methods

		protected override void Refresh()
		{
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			this.RefreshMoneyStock(currentEmpireInfo.MoneyStock);
			this.RefreshMoneyNet(currentEmpireInfo.MoneyNet);
			// Runs after both helpers have written MoneyStock and MoneyNet into the target, so an
			// open tooltip shows the new values.
			this.moneyNetTooltip.OnContentChanged();
		}


		protected override void Load()
		{
			// The debug button is loaded before the base panel loads. Its handler is attached only
			// when the button was assigned.
			UIUtils.LoadIfNecessary(this.debugMoneyButton);
			base.Load();
			if (this.debugMoneyButton != null)
			{
				this.debugMoneyButton.LeftClick += this.DebugEmpireMoneyButton_LeftClick;
			}
			this.moneyStockTagsListeners.Reload();
			this.moneyNetTagsListeners.Reload();
		}

		/// <summary>
		/// Reverses Load: the listeners are unloaded and the handler detached before base.Unload.
		/// </summary>
		protected override void Unload()
		{
			this.moneyStockTagsListeners.Unload();
			this.moneyNetTagsListeners.Unload();
			if (this.debugMoneyButton != null)
			{
				this.debugMoneyButton.LeftClick -= this.DebugEmpireMoneyButton_LeftClick;
			}
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Inspector edits re-apply tag styles only while loaded. Before that, Load does the
			// reload.
			if (!base.Loaded)
			{
				return;
			}
			this.moneyStockTagsListeners.Reload();
			this.moneyNetTagsListeners.Reload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.moneyStockLabel.SpecificUpdate();
			this.moneyNetLabel.SpecificUpdate();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Tags are cleared each call, so the Inactive style follows the current sign. For example,
		/// a stock of -5 is tagged Inactive, while 0 or more is not.
		/// </summary>
		private void RefreshMoneyStock(FixedPoint moneyStock)
		{
			this.moneyStockLabel.RefreshValue(moneyStock, true, false);
			this.moneyStockTagsListeners.ClearTags(false, false);
			if (moneyStock < 0)
			{
				this.moneyStockTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);
			}
			this.moneyStockTagsListeners.ApplyTags(false);
			this.moneyNetTooltipTarget.MoneyStock = moneyStock;
		}

		/// <summary>
		/// Same sign rule for net income: -2 per turn shows Inactive, and 0 or more does not.
		/// </summary>
		private void RefreshMoneyNet(FixedPoint moneyNet)
		{
			this.moneyNetLabel.RefreshValue(moneyNet, true, false);
			this.moneyNetTagsListeners.ClearTags(false, false);
			if (moneyNet < 0)
			{
				this.moneyNetTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);
			}
			this.moneyNetTagsListeners.ApplyTags(false);
			this.moneyNetTooltipTarget.MoneyNet = moneyNet;
		}

		/// <summary>
		/// Ignored unless GodMode is on. Otherwise it posts a money gain order, sized by
		/// CheatUtils.GetCheatAmount, through SandboxManager.
		/// </summary>
		private void DebugEmpireMoneyButton_LeftClick(IUIButton button)
		{
			if (!GodMode.Enabled)
			{
				return;
			}
			int cheatAmount = CheatUtils.GetCheatAmount(500, 10, false);
			SandboxManager.PostOrder(new OrderGainMoney
			{
				Gain = cheatAmount
			});
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// Carries the title, description, empire GUID, stock and net that the "MoneyNet" tooltip
		/// reads through the provider interfaces it implements.
		/// </summary>
		private class MoneyNetTooltipTarget : TitleAndDescription, IEmpireGUIDProvider, IMoneyProvider
		{
			public FixedPoint MoneyStock { get; set; }
			public FixedPoint MoneyNet { get; set; }
			public SimulationEntityGUID EmpireGUID { get; set; }

			/// <summary>
			/// Resets its own three values to zero before base.Clear resets the inherited fields.
			/// </summary>
			public override void Clear()
			{
				this.MoneyStock = FixedPoint.Zero;
				this.MoneyNet = FixedPoint.Zero;
				this.EmpireGUID = SimulationEntityGUID.Zero;
				base.Clear();
			}
		}
		#endregion
	}
}
