#if (UNITY_EDITOR || DEVELOPMENT_BUILD)
#define ODIN_INSPECTOR
#endif
#pragma warning disable
#define INCLUDE_ODIN
#define INCLUDE_CSHARP

using UnityEngine;
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Extensions;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Texts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Transitions;
using Cyrotor.UI.Binders;
using Cyrotor.UI.Fluxs;
using Cyrotor.UI.Virtuals;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Lists;
using Cyrotor.UI.Tables;
using Cyrotor.UI.Tiles;
using Cyrotor.UI.Legacy;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public abstract class BeliefInfluencePin_InfluenceItem : Cyrotor.UI.UIComponent, System.IComparable<BeliefInfluencePin_InfluenceItem>
    {
        #region Serialized Fields
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage picto;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel influenceLabel;

        [SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip;
        #endregion
        #region Properties
        protected abstract Cyrotor.Mercury.Interop.BaseBeliefSnapshotData BeliefSnapshotData { get; }

        public int BeliefIndex { get; private set; }

        public Cyrotor.FixedPoint RelativeInfluence { get; private set; }
        #endregion

        #region Methods
        public static void RefreshItems<TItem>(Cyrotor.Mercury.Interop.BaseBeliefSnapshotData beliefSnapshotData, ref Cyrotor.Mercury.UI.Helpers.Pool<TItem> pool, System.Collections.Generic.List<TItem> currentItems, int selectedTerritoryIndex) where TItem : BeliefInfluencePin_InfluenceItem
        {
            int foundIndex = 0;
            for (int i = 0, count = beliefSnapshotData.BeliefCount; i < count; i++)
            {
                FixedPoint relativeInfluence = beliefSnapshotData.GetRelativeBeliefInfluence(i, selectedTerritoryIndex);

                // We are bound to the floating-point error, and the strictly-bigger-than-0 comparison can artificially
                // include negligible (0.0000000000000000000000000002, for example) influence quantities, which sends
                // to "0%" on screen, thus generating ugly results on-screen.
                
                // Therefore, we force a minimal threshold for which we only bother considering the influence to have
                // any meaning, or "going away", due to rounding errors.

                if (relativeInfluence > 0.01f) // Looking for > to ensure that all items with 0% will be excluded
                {
                    TItem influenceItem = null;
                    int indexOfItem = IndexOfBeliefItem(currentItems, i, foundIndex);
                    if (indexOfItem >= 0)
                    {
                        influenceItem = currentItems[indexOfItem];
                        currentItems[indexOfItem] = null; // This way, we can avoid premature release of the item while we're shifting the list!
                    }
                    else
                    {
                        influenceItem = pool.GetOrCreateItem();
                        influenceItem.Bind(i);
                    }

                    influenceItem.Refresh(relativeInfluence);
                    currentItems.Insert(foundIndex, influenceItem);
                    ++foundIndex;
                }
            }

            ReleaseInfluenceItems(ref pool, currentItems, foundIndex);

            currentItems.Sort();

            // We need to correct the order within the UI
            for (int i = 0; i < foundIndex; i++)
            {
                currentItems[i].transform.SetSiblingIndex(i);
            }
        }

        public static void ReleaseInfluenceItems<TItem>(ref Cyrotor.Mercury.UI.Helpers.Pool<TItem> pool, System.Collections.Generic.List<TItem> currentItems, int startIndex = 0) where TItem : BeliefInfluencePin_InfluenceItem
        {
            int itemCount = currentItems.Count;
            for (int i = startIndex; i < itemCount; i++)
            {
                TItem item = currentItems[i];

                if (item != null)
                {
                    item.Unbind();
                    pool.ReleaseItem(item);
                }
            }
            currentItems.RemoveRange(startIndex, itemCount - startIndex);
        }

        protected abstract void BindPicto(Cyrotor.UI.Renderers.UIImage picto, int beliefIndex);

        protected abstract void BindTooltip(Cyrotor.UI.Interactables.UITooltip tooltip, int beliefIndex);

        protected virtual void UnbindTooltip(Cyrotor.UI.Interactables.UITooltip tooltip)
        {
            this.tooltip.Unbind();
        }

        public void Bind(int beliefIndex)
        {
            this.BeliefIndex = beliefIndex;

            this.BindPicto(this.picto, beliefIndex);
            this.BindTooltip(this.tooltip, beliefIndex);

            this.UITransform.VisibleSelf = true;
        }

        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;
            this.tooltip.Unbind();
            
            this.BeliefIndex = -1;
            this.RelativeInfluence = (Cyrotor.FixedPoint)0;
        }

        public void Refresh(Cyrotor.FixedPoint relativeInfluence)
        {
            this.RelativeInfluence = relativeInfluence;
            this.influenceLabel.Text = relativeInfluence.Format(0, true, false);
        }

        int System.IComparable<BeliefInfluencePin_InfluenceItem>.CompareTo(BeliefInfluencePin_InfluenceItem other)
        {
            int result = -this.RelativeInfluence.CompareTo(other.RelativeInfluence);
            if (result == 0)
            {
                result = this.BeliefIndex.CompareTo(other.BeliefIndex);
            }
            return result;
        }

        private static int IndexOfBeliefItem<TItem>(System.Collections.Generic.List<TItem> currentItems, int beliefIndex, int startIndex = 0) where TItem : BeliefInfluencePin_InfluenceItem
        {
            for (int i = 0, count = currentItems.Count; i < count; i++)
            {
                TItem item = currentItems[i];
                if (item != null && item.BeliefIndex == beliefIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        protected string TranslateInfluenceDetails(int beliefIndex, int territoryIndex, string localizationKey, string localizedBelief)
        {
            var parameters = Utils.TextUtils.LocalizationParametersByLength[6];

            int index = 0;
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = localizedBelief                       };
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = this.BeliefSnapshotData.GetBeliefInfluence(beliefIndex, territoryIndex).Format()  };
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = this.BeliefSnapshotData.GetTotalInfluence(territoryIndex).Format()              };

            Cyrotor.FixedPoint territoryVoidInfluence = Cyrotor.FixedPoint.Zero; bool territoryIsUnderSiege = false;
            Cyrotor.FixedPoint territoryPotentialInfluence = Cyrotor.FixedPoint.Zero;
            this.BeliefSnapshotData.ComputeTerritoryInfluencesDetail(territoryIndex, out territoryVoidInfluence, out territoryPotentialInfluence, out territoryIsUnderSiege);
            
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = territoryVoidInfluence.Format()              };
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = territoryPotentialInfluence.Format()              };
            parameters[index++] = new Cyrotor.Framework.Localization.LocalizedStringParameter() { StringValue = this.BeliefSnapshotData.GetTerritoryBeliefStrengthFor(territoryIndex, beliefIndex).Format() };

            Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
            return Utils.TextUtils.Localize(localizationKey, parameters);
        }
        #endregion
    }
}
