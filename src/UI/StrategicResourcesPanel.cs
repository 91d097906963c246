/*
 * Lists the game's strategic resources as a table of resource items and shows those visible to the
 * current empire. DoLoadStrategicResources is a coroutine that filters the presentation resource
 * definitions down to strategic ones, reserves table children for them and binds them in order;
 * UnloadStrategicResources undoes that. Refresh pairs item i with entry i of the current empire's
 * resource info, so it relies on both lists being in the same order.
 */
using Cyrotor.Framework;
using Cyrotor.Graphics.Settings;
using Cyrotor.Graphics.Themes.Templating;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class StrategicResourcesPanel : UIPanel, IEmpireIndexProvider
	{
		/// <summary>
		/// Empire index reported through IEmpireIndexProvider; -1 until set.
		/// </summary>
		public int OtherEmpireIndex = -1;

		[SerializeField]
		private UITable2D strategicResourcesTable;

		[SerializeField]
		private ResourceItem strategicResourceItem;

		[System.NonSerialized]
		private List<StrategicResourceDefinition> allStrategicResources = new List<StrategicResourceDefinition>();

		[System.NonSerialized]
		private ResourceItem[] allResourceItems;

		/// <summary>
		/// Stays -1 until a Refresh runs with loaded items, then holds the count shown by the last
		/// Refresh.
		/// </summary>
		[System.NonSerialized]
		private int numberOfVisibleResources = -1;

		public ResourceItem ResourceItemSample => strategicResourceItem;

		public int NumberOfVisibleResources => numberOfVisibleResources;

		int IEmpireIndexProvider.EmpireIndex => OtherEmpireIndex;

		public IEnumerator DoLoadStrategicResources()
		{
			int resourceCount = Presentation.Presentation.PresentationUIController.ResourcesDefinition.Count;
			for (int i = 0; i < resourceCount; i++)
			{
				StrategicResourceDefinition strategicResourceDefinition = Presentation.Presentation.PresentationUIController.ResourcesDefinition[i] as StrategicResourceDefinition;
				if (strategicResourceDefinition != null)
				{
					allStrategicResources.Add(strategicResourceDefinition);
				}
			}
			int strategicCount = allStrategicResources.Count;
			// Yields while the table reserves strategicCount children based on the sample item's
			// transform, and only then collects the items.
			yield return strategicResourcesTable.UITransform.DoReserveChildren(strategicCount, strategicResourceItem.transform, "Item");
			allResourceItems = strategicResourcesTable.GetComponentsInChildren<ResourceItem>();
			for (int j = 0; j < strategicCount; j++)
			{
				// Items are bound with this panel as empire index provider; item j gets strategic
				// resource j.
				allResourceItems[j].Bind(allStrategicResources[j].Name, this);
			}
		}

		public void UnloadStrategicResources()
		{
			if (allResourceItems == null)
			{
				return;
			}
			int itemCount = allResourceItems.Length;
			for (int i = 0; i < itemCount; i++)
			{
				allResourceItems[i].Unbind();
			}
			// A null array makes Refresh and a repeated unload do nothing until the resources are
			// loaded again.
			allResourceItems = null;
			allStrategicResources.Clear();
		}

		protected override void Refresh()
		{
			if (allResourceItems != null)
			{
				ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
				numberOfVisibleResources = 0;
				int itemCount = allResourceItems.Length;
				for (int i = 0; i < itemCount; i++)
				{
					ResourceItem resourceItem = allResourceItems[i];
					ref ResourceInfo resourceInfo = ref currentEmpireInfo.ResourceInfo[i];
					// God mode shows every item whatever the resource's own visibility.
					bool isVisible = GameUtils.Resources.IsResourceVisible(ref resourceInfo) || GodMode.Enabled;
					bool visibleSelf = (resourceItem.UITransform.VisibleSelf = isVisible);
					if (visibleSelf)
					{
						// An item not bound to its resource name is rebound, this time with no
						// empire index provider.
						if (!resourceItem.IsBoundTo(allStrategicResources[i].Name))
						{
							resourceItem.Unbind();
							resourceItem.Bind(allStrategicResources[i].Name, null);
						}
						// Failure flags are turned into translated failure text for the item's
						// tooltip before the item refreshes its values.
						resourceItem.TooltipTarget.Failures = resourceInfo.ResourceFailureFlags.GenerateFailures(ref resourceInfo.ResourceUnlockInfo).Translate(false);
						resourceItem.Refresh(ref resourceInfo);
						numberOfVisibleResources++;
					}
					else
					{
						// Hidden items are cleared and not counted in NumberOfVisibleResources.
						resourceItem.Clear();
					}
				}
			}
		}
	}
}
