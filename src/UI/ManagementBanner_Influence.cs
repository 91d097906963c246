/*
 * A panel that shows one empire's influence stock and net income, with a culture tooltip attached.
 * Bind fills the shared cultureTooltipTarget with the influence resource's title and description,
 * the empire GUID and the index, binds the tooltip, and seeds both labels from the snapshot entry
 * at empireIndex. Each Refresh then reads the current empire's values, updates the labels and
 * their style tags, and copies the values into the same target before telling the tooltip its
 * content changed. Load and Unload attach and detach the optional debug button and the tag
 * listeners, and SpecificUpdate advances both label animators.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Views.PropertyViews;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ManagementBanner_Influence : UIPanel
	{
		#region Variables
        [HeaderAttribute("Stock")]
		[SerializeField]
		private UILabelWithValueAnimator influenceStockLabel = null;
		[SerializeField]
		private StyleAdditionalTagListeners influenceStockTagsListeners;

        [HeaderAttribute("Net Income")]
		[SerializeField]
		private UILabelWithValueAnimator influenceNetLabel = null;
		[SerializeField]
		private StyleAdditionalTagListeners influenceNetTagsListeners;

        [HeaderAttribute("Tooltip")]
		[SerializeField]
		UITooltip cultureTooltip = null;
		
		/// <summary>
		/// Built in code rather than saved with the component, and one instance is reused across
		/// binds. Bind sets its identity fields, Refresh sets CultureStock and CultureNet, and
		/// Unbind clears it.
		/// </summary>
		[System.NonSerialized]
        private CultureTooltipTarget cultureTooltipTarget = new CultureTooltipTarget();

        /// <summary>
        /// Optional, so Load and Unload null-check it before touching its click event.
        /// </summary>
        [HeaderAttribute("Debug")]
		[SerializeField]
		private UIButton debugInfluenceButton;

		#endregion

		#region Public Methods

		public void Bind(int empireIndex)
		{
			UIMapper influenceMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Influence);
			// A missing mapper leaves the title and description null instead of throwing.
			this.cultureTooltipTarget.Title = ((influenceMapper != null) ? influenceMapper.Title : null);
			this.cultureTooltipTarget.Description = ((influenceMapper != null) ? influenceMapper.Description : null);
			this.cultureTooltipTarget.EmpireGUID = Utils.GameUtils.GetCurrentEmpireInfo().SimulationEntityGuid;
			this.cultureTooltipTarget.CultureIndex = empireIndex;
			this.cultureTooltip.Bind(TooltipUtils.CultureEmpire, this.cultureTooltipTarget, null);
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			this.influenceStockLabel.RefreshValue(empireInfo.InfluenceStock, true, true);
			this.influenceNetLabel.RefreshValue(empireInfo.InfluenceNet, true, true);
		}

		/// <summary>
		/// Unbinds the tooltip before clearing the target it was bound to, then resets both labels.
		/// </summary>
		public void Unbind()
		{
			this.cultureTooltip.Unbind(true);
			this.cultureTooltipTarget.Clear();
			this.influenceStockLabel.Clear();
			this.influenceNetLabel.Clear();
		}

		#endregion

		#region Protected Methods

		protected override void Refresh()
		{
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			this.RefreshInfluenceStock(currentEmpireInfo.InfluenceStock);
			this.RefreshInfluenceNet(currentEmpireInfo.InfluenceNet);
			// Runs after both helpers have written into cultureTooltipTarget, so an open tooltip
			// redraws with the new stock and net.
			this.cultureTooltip.OnContentChanged();
		}


		protected override void Load()
		{
			// The debug button is loaded before the base panel loads. Its handler is attached only
			// when the button was assigned.
			UIUtils.LoadIfNecessary(this.debugInfluenceButton);
			base.Load();
			if (this.debugInfluenceButton != null)
			{
				this.debugInfluenceButton.LeftClick += this.DebugEmpireInfluenceButton_LeftClick;
			}
			this.influenceStockTagsListeners.Reload();
			this.influenceNetTagsListeners.Reload();
		}

		/// <summary>
		/// Reverses Load: the listeners are unloaded and the handler detached before base.Unload.
		/// </summary>
		protected override void Unload()
		{
			this.influenceStockTagsListeners.Unload();
			this.influenceNetTagsListeners.Unload();
			if (this.debugInfluenceButton != null)
			{
				this.debugInfluenceButton.LeftClick -= this.DebugEmpireInfluenceButton_LeftClick;
			}
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Inspector edits re-apply tag styles only while the panel is loaded. Before that,
			// Load performs the reload itself.
			if (!base.Loaded)
			{
				return;
			}
			this.influenceStockTagsListeners.Reload();
			this.influenceNetTagsListeners.Reload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.influenceStockLabel.SpecificUpdate();
			this.influenceNetLabel.SpecificUpdate();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Tags are cleared on every call, so the Inactive style tracks the current sign. For
		/// example, a stock of -3 gets Inactive, while 0 does not.
		/// </summary>
		private void RefreshInfluenceStock(FixedPoint influenceStock)
		{
			this.influenceStockLabel.RefreshValue(influenceStock, true, false);
			this.influenceStockTagsListeners.ClearTags(false, false);
			if (influenceStock < 0)
			{
				this.influenceStockTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);
			}
			this.influenceStockTagsListeners.ApplyTags(false);
			this.cultureTooltipTarget.CultureStock = influenceStock;
		}

		private void RefreshInfluenceNet(FixedPoint influenceNet)
		{
			this.influenceNetLabel.RefreshValue(influenceNet, true, false);
			this.influenceNetTagsListeners.ClearTags(false, false);
			if (influenceNet < 0)
			{
				this.influenceNetTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);
			}
			this.influenceNetTagsListeners.ApplyTags(false);
			this.cultureTooltipTarget.CultureNet = influenceNet;
		}

		/// <summary>
		/// Does nothing unless GodMode is on. Otherwise it posts an influence gain order, sized by
		/// CheatUtils.GetCheatAmount, through SandboxManager.
		/// </summary>
		private void DebugEmpireInfluenceButton_LeftClick(IUIButton button)
		{
			if (!GodMode.Enabled)
			{
				return;
			}
			int cheatAmount = CheatUtils.GetCheatAmount(500, 10, false);
			SandboxManager.PostOrder(new OrderGainInfluence
			{
				Gain = cheatAmount
			});
		}

		#endregion
	}
}
