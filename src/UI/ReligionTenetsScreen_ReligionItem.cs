/*
 * Presents one row of the religions list: a title label and a ReligionMacaroon. Bind records the
 * religion index and binds the tooltip, with this item as both title and religion-index provider.
 * Refresh updates the tier, the macaroon and the title. Unbind detaches the tooltip, clears the
 * macaroon and resets both indexes to -1.
 */
using UnityEngine;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
	// Items that populate the religions list
	public class ReligionTenetsScreen_ReligionItem : UIComponent, ITitleProvider, IReligionIndexProvider
	{
		public string Title { get; private set; }
		
		public int ReligionIndex { get; private set; }
		
		public int TierIndex { get; private set; }

		// Assigned in Unity Inspector
		[SerializeField]
		private UILabel title;

		// Assigned in Unity Inspector
		[SerializeField]
		private PrefabReference macaroonPrefab;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private UITransform macaroonGroup;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private UITooltip tooltip;
		
		private ReligionMacaroon macaroon;

		public void Bind(ref ReligionInfo religionInfo, int religionIndex)
		{
			ReligionIndex = religionIndex;

			this.tooltip.Bind(this, this);
		}

		public void Refresh(ref ReligionInfo religionInfo, int tierIndex)
		{
			TierIndex = tierIndex;

			this.macaroon.Refresh(ref religionInfo);

			this.title.Text = religionInfo.Name.ToString();
			// Title mirrors the label text so the tooltip reads the same name.
			Title = this.title.Text;
		}

		public void Unbind()
		{
			this.tooltip.Unbind(true);

			this.macaroon.Clear();

			ReligionIndex = -1;
			TierIndex = -1;
		}

		protected override void Load()
		{
			this.macaroonGroup.LoadIfNecessary();

			base.Load();

			// Reuses a macaroon already under macaroonGroup; only when none is found does it
			// instantiate one from the prefab.
			this.macaroon = this.macaroonGroup.GetComponentInChildren<ReligionMacaroon>();
			if (this.macaroon == null)
			{
				this.macaroon = this.macaroonGroup.InstantiateChild(this.macaroonPrefab.Transform, "_Macaroon").GetComponentInChildren<ReligionMacaroon>();
			}
		}

		protected override void Unload()
		{
			this.macaroon = null;

			base.Unload();
		}
	}
}
