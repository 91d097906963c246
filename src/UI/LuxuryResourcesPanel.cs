/*
 * Shows one resource item per luxury resource, visible only when the empire can access that
 * resource. LoadItems filters the presentation controller's resource definitions down to luxury
 * ones. It reserves that many children in the table from the sample or an override, and binds each
 * item to a resource name with this panel as its empire-index provider. Refresh shows, rebinds and
 * fills the accessible items from per-resource info and counts them. UnloadItems unbinds the items
 * and clears both lists.
 */
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI
{
    public class LuxuryResourcesPanel : UIComponent, IEmpireIndexProvider
    {
        [UnityEngine.SerializeField]
        UITable2D luxuryResourcesTable;

        [UnityEngine.SerializeField]
        ResourceItem resourceItem;
        public ResourceItem ResourceItemSample
        {
            get
            {
                return this.resourceItem;
            }
        }

        [System.NonSerialized]
        List<LuxuryResourceDefinition> allLuxuryResources = new List<LuxuryResourceDefinition>();

        [System.NonSerialized]
        ResourceItem[] allResourceItems;

        /// <summary>
        /// Stays -1 until the first Refresh that runs after a load. After that it holds the count
        /// of accessible items from the latest Refresh.
        /// </summary>
        [System.NonSerialized]
        int numberOfVisibleResources = -1;
        public int NumberOfVisibleResources
        {
            get
            {
                return this.numberOfVisibleResources;
            }
        }

        /// <summary>
        /// Returned as the empire index to the items this panel binds. It defaults to -1.
        /// </summary>
        public int OtherEmpireIndex = -1;
        int IEmpireIndexProvider.EmpireIndex
        {
            get
            {
                return this.OtherEmpireIndex;
            }
        }

        public void LoadItems(ResourceItem resourceItemOverride = null)
        {
            int resourceDefinitionCount;
            int luxuryResourceCount;

            resourceDefinitionCount = Presentation.Presentation.PresentationUIController.ResourcesDefinition.Count;

            for (int i = 0; i < resourceDefinitionCount; i++)
            {
                LuxuryResourceDefinition luxuryResourceDefinition = Presentation.Presentation.PresentationUIController.ResourcesDefinition[i] as LuxuryResourceDefinition;
                if (luxuryResourceDefinition != null)
                {
                    this.allLuxuryResources.Add(luxuryResourceDefinition);
                }
            }

            luxuryResourceCount = this.allLuxuryResources.Count;
            UITransform luxuryResourcesTableTransform = this.luxuryResourcesTable.UITransform;
            // When an override is given, it replaces the serialized sample as the template for the
            // reserved children.
            luxuryResourcesTableTransform.ReserveChildren(luxuryResourceCount, resourceItemOverride?.transform ?? resourceItem.transform, "Item");

            this.allResourceItems = this.luxuryResourcesTable.GetComponentsInChildren<ResourceItem>();

            for (int i = 0; i < luxuryResourceCount; i++)
            {
                // Item i is paired with luxury definition i, and Refresh relies on the same
                // pairing.
                this.allResourceItems[i].Bind(this.allLuxuryResources[i].Name, this);
            }
        }

        public void UnloadItems()
        {
            int allResourceItemsLength = this.allResourceItems?.Length ?? 0;
            for (int i = 0; i < allResourceItemsLength; i++)
            {
                this.allResourceItems[i].Unbind();
            }
            this.allResourceItems = null;
            this.allLuxuryResources.Clear();
        }

        public void Refresh(ResourceInfo[] allResourceInfo)
        {
            // There is nothing to refresh before LoadItems or after UnloadItems.
            if (this.allResourceItems == null)
                return;

            numberOfVisibleResources = 0;

            int allResourceItemsCount = this.allResourceItems.Length;

            for (int i = 0; i < allResourceItemsCount; i++)
            {
                ResourceItem resourceItem = this.allResourceItems[i];
                // The info array is indexed by resource type, not by luxury position. Item i reads
                // the entry for luxury definition i's type.
                ref ResourceInfo resourceInfo = ref allResourceInfo[(int)this.allLuxuryResources[i].ResourceType];
                // In god mode, every luxury resource is shown whatever its access count.
                bool isAccessible = resourceInfo.AccessCount > 0 || GodMode.Enabled;

                resourceItem.UITransform.VisibleSelf = isAccessible;
                if (isAccessible)
                {
                    // The item is rebound only when it isn't already bound to this resource's
                    // name.
                    if (!resourceItem.IsBoundTo(this.allLuxuryResources[i].Name))
                        resourceItem.Bind(this.allLuxuryResources[i].Name);

                    // Tooltip failures are rebuilt on each refresh from the resource's failure
                    // flags and unlock info.
                    resourceItem.TooltipTarget.Failures = resourceInfo.ResourceFailureFlags.GenerateFailures(ref resourceInfo.ResourceUnlockInfo).Translate();

                    resourceItem.Refresh(ref resourceInfo);

                    this.numberOfVisibleResources++;
                }
            }
        }
    }
}
