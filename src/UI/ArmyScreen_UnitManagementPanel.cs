/*
 * Extends the shared unit management panel for the army cursor. After the base refresh, it re-tags
 * the Stamp, supplying the nomadic help-layer tag only when the cursor snapshot marks the army
 * nomadic.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ArmyScreen_UnitManagementPanel : MilitaryForceUnitManagementPanel<ArmyCursorSnapshot.Data>
	{
		public override void Refresh(ArmyCursorSnapshot.Data data, ListOfStruct<UnitInfo> selectedUnitInfos)
		{
			base.Refresh(data, selectedUnitInfos);
			RefreshStampTags();
		}

		private void RefreshStampTags()
		{
			StampUtils.RefreshTagsIfLoaded(ref Stamp, UnitManagementPanel_Tagger);
		}

		/// <summary>
		/// The tag comes from the cursor snapshot, not from the data passed to Refresh. It returns
		/// true with the nomadic tag, otherwise false with an empty tag.
		/// </summary>
		private bool UnitManagementPanel_Tagger(out StaticString tag)
		{
			tag = StaticString.Empty;
			if(Snapshots.ArmyCursorSnapshot.PresentationData.IsNomadic)
			{
				tag = HelpLayerTags.NomadicTag;
				return true;
			}
			return false;
		}
	}
}
