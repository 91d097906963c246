/*
 * Shows who owns a settlement that belongs to another empire, using that empire's diplomatic
 * portrait, an owned-by title and a no-information message. The panel appears whenever the cursor
 * settlement's empire index differs from the local empire's. Bind and Unbind attach the portrait
 * to the owner. Refresh rebinds the portrait if the owner has changed, feeds it the local empire's
 * relation summary for that owner, and then rewrites both labels.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class SettlementScreen_ForeignOwnerPanel : UIPanel, ISettlementScreenPanel
	{
		[SerializeField]
		private DiplomaticPortrait ownerDiplomaticPortrait;

		[SerializeField]
		private UILabel ownedByLabel;

		[SerializeField]
		private UILabel noInformationLabel;

		bool ISettlementScreenPanel.Shown => base.Shown;

		void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen)
		{
		}

		void ISettlementScreenPanel.PreUnload()
		{
		}

		void ISettlementScreenPanel.OnPresentationStarted()
		{
		}

		void ISettlementScreenPanel.OnPresentationShuttingDown()
		{
		}

		bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			return settlementData.EmpireIndex != Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		}

		void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData)
		{
			ownerDiplomaticPortrait.Bind(settlementData.EmpireIndex);
		}

		void ISettlementScreenPanel.Unbind()
		{
			ownerDiplomaticPortrait.Unbind();
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			base.Dirtyfy();
		}

		protected override void Refresh()
		{
			base.Refresh();
			SettlementCursorSnapshot.Data presentationData = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
			// Rebinding here keeps the portrait on the current owner whenever the snapshot's owner
			// index differs from the one bound earlier.
			if (ownerDiplomaticPortrait.EmpireIndex != presentationData.EmpireIndex)
			{
				ownerDiplomaticPortrait.Unbind();
				ownerDiplomaticPortrait.Bind(presentationData.EmpireIndex);
			}
			// Relation summaries are indexed by empire index, so the portrait is refreshed only when
			// the owner's index is inside that array.
			if (presentationData.EmpireIndex >= 0 && presentationData.EmpireIndex < Mercury.Interop.Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries.Length)
			{
				ref DiplomaticRelationSummaryInfo relationSummary = ref Mercury.Interop.Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[presentationData.EmpireIndex];
				ownerDiplomaticPortrait.Refresh(ref relationSummary);
			}
			// Both labels are rewritten on every refresh, even when the relation summary was
			// skipped; for example, an owner index of -1 still sets both texts while the portrait
			// goes unrefreshed.
			ownedByLabel.Text = TextUtils.Localize("%SettlementScreenSettlementOwnedByTitle", GameUtils.GetEmpireName(presentationData.EmpireIndex));
			noInformationLabel.Text = TextUtils.Localize("%SettlementScreenNoInformationAccess", presentationData.EntityName.ToString());
		}
	}
}
