/*
 * Keeps one spoil item per reward type and shows only those with a positive amount. DoPostLoad
 * must run before Refresh or PreUnload has any effect, since it creates and binds the items.
 */
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    public class BattleSpoilsTable : Cyrotor.UI.UIComponent
    {
        public BattleSpoilItem Sample => itemSample;
                
        [global::UnityEngine.SerializeField]
        private BattleSpoilItem itemSample;

        private BattleSpoilItem[] itemsPerRewardType;

        /// <summary>
        /// Uses the serialized sample, or the given fallback when none is set. Item i is bound to
        /// reward type i, and Refresh indexes items by the enum value, so the first six children
        /// must line up with values 0 to 5.
        /// </summary>
        public IEnumerator DoPostLoad(BattleSpoilItem fallbackSample = null)
        {
            var numberOfRewardTypes = 6;
            var sample = itemSample != null ? itemSample : fallbackSample;
            yield return UITransform.DoReserveChildren(numberOfRewardTypes, sample.transform, "Item");
            itemsPerRewardType = this.GetComponentsInChildren<BattleSpoilItem>();
            for (var i = 0; i < numberOfRewardTypes; i++) { itemsPerRewardType[i].Bind((MilitaryRewardType)i); }
        }

        public void PreUnload()
        {
            var numberOfItems = itemsPerRewardType?.Length ?? 0;
            for (var i = 0; i < numberOfItems; i++) { itemsPerRewardType[i].Unbind(); }
        }

        public void Refresh(ref Mercury.BattleSpoils spoils)
        {
            Refresh(MilitaryRewardType.Science, spoils.Science);
            Refresh(MilitaryRewardType.Food, spoils.Food);
            Refresh(MilitaryRewardType.Money, spoils.Money);
            Refresh(MilitaryRewardType.Influence, spoils.Influence);
            Refresh(MilitaryRewardType.Fame, spoils.Fame);
            // Resources always gets zero, so its item is always hidden.
            Refresh(MilitaryRewardType.Resources, global::Cyrotor.FixedPoint.Zero);
        }

        /// <summary>
        /// Shows the item only for a value above zero, and returns whether it is shown.
        /// </summary>
        private bool Refresh(MilitaryRewardType rewardType, global::Cyrotor.FixedPoint value)
        {
            var item = itemsPerRewardType[(int)rewardType];
            item.Refresh(value);
            item.UITransform.VisibleSelf = value > global::Cyrotor.FixedPoint.Zero;
            return item.UITransform.VisibleSelf;
        }
    }
}
