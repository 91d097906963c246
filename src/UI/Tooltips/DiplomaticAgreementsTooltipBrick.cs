/*
 * Shows a tooltip section for the four diplomatic agreement categories, either as current levels
 * or as pending level changes. PostLoad reserves four rows under the table and hands them out in
 * category order, each with its category pictogram. Categories without a UI mapper get no row, and
 * leftover rows are hidden. Bind first hides every bound row, then picks a mode from the target:
 * an updates provider shows only categories whose pending level differs from the current one,
 * otherwise an agreements provider shows all four. PreUnload hides and releases the bound rows so
 * a later PostLoad can bind them again.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DiplomaticAgreementsTooltipBrick : TooltipBrick
    {
        /// <summary>
        /// Section title. Bind sets it to one of two localization keys, depending on which mode is
        /// shown.
        /// </summary>
        [SerializeField] HorizontalTextSeparator header = null;
        /// <summary>
        /// Template row that PostLoad clones into itemTable.
        /// </summary>
        [SerializeField] DiplomaticAgreementsTooltipBrick_Item itemSample = null;
        [SerializeField] UITransform itemTable = null;


        /// <summary>
        /// Rows bound per category at runtime. A field is null when its category has no UI mapper,
        /// and Bind, UnbindItem and RefreshItem each check for null before using it.
        /// </summary>
        [NonSerialized] DiplomaticAgreementsTooltipBrick_Item militaryItem = null;
        [NonSerialized] DiplomaticAgreementsTooltipBrick_Item economicalItem = null;
        [NonSerialized] DiplomaticAgreementsTooltipBrick_Item culturalItem = null;
        [NonSerialized] DiplomaticAgreementsTooltipBrick_Item informationItem = null;

        #region UIComponent implementation.

        public override void PostLoad()
        {
            base.PostLoad();

            // Reserves one child per category, cloned from the sample. The rows are then collected
            // in hierarchy order and assigned in sequence.
            itemTable.ReserveChildren(4, itemSample.transform, "Item");
            var allItems = itemTable.GetComponentsInChildren<DiplomaticAgreementsTooltipBrick_Item>();
            var allItemsSize = allItems.Length;
            // Shared cursor into allItems. TryBindItem advances it only when it binds a row, so a
            // category with no mapper does not use one up. Example: if Cultural has no mapper,
            // Information takes the third row, itemIndex ends at 3, and the fourth row is hidden
            // below.
            int itemIndex = 0;

            militaryItem = TryBindItem(allItems, Data.Simulation.AgreementCategory.Military, ref itemIndex);
            economicalItem = TryBindItem(allItems, Data.Simulation.AgreementCategory.Economical, ref itemIndex);
            culturalItem = TryBindItem(allItems, Data.Simulation.AgreementCategory.Cultural, ref itemIndex);
            informationItem = TryBindItem(allItems, Data.Simulation.AgreementCategory.Information, ref itemIndex);

            // Hides every row that no category claimed, including any extra children already under
            // the table.
            for (; itemIndex < allItemsSize; itemIndex++)
                allItems[itemIndex].UITransform.VisibleSelf = false;
        }

        public override void PreUnload()
        {
            // Hides each bound row and nulls its field through ref, so no row references remain
            // after unload.
            UnbindItem(ref militaryItem);
            UnbindItem(ref economicalItem);
            UnbindItem(ref culturalItem);
            UnbindItem(ref informationItem);

            base.PreUnload();
        }

        public override void Unbind()
        {
            base.Unbind();
        }

        /// <summary>
        /// Returns true only when at least one row ends up visible. If no category qualifies, the
        /// brick reports that it has nothing to show.
        /// </summary>
        protected override bool Bind(string message, object target, object context)
        {
            if (base.Bind(message, target, context) == false)
                return false;

            bool anyItemDisplayed = false;

            // Every row starts hidden, and only rows that RefreshItem resolves become visible
            // again, so rows from a previous bind do not linger.
            if (militaryItem != null) militaryItem.UITransform.VisibleSelf = false;
            if (economicalItem != null) economicalItem.UITransform.VisibleSelf = false;
            if (culturalItem != null) culturalItem.UITransform.VisibleSelf = false;
            if (informationItem != null) informationItem.UITransform.VisibleSelf = false;


            // A target may implement both interfaces. The updates interface takes priority, and
            // its levels are compared with the agreements of the same target.
            IDiplomaticAgreementsProvider agreementsProvider = target as IDiplomaticAgreementsProvider;
            IDiplomaticAgreementsUpdatesProvider updateProvider = target as IDiplomaticAgreementsUpdatesProvider;

            if (updateProvider != null)
            {
                // A category is shown only when its pending level differs from the current one,
                // and the row displays the pending level. When the pending level equals the
                // current level, that row stays hidden.
                if (agreementsProvider.Agreements.MilitaryAgreementLevel != updateProvider.AgreementsUpdates.MilitaryAgreementLevel)
                    anyItemDisplayed |= RefreshItem(militaryItem, updateProvider.AgreementsUpdates.MilitaryAgreementLevel);

                if (agreementsProvider.Agreements.EconomicalAgreementLevel != updateProvider.AgreementsUpdates.EconomicalAgreementLevel)
                    anyItemDisplayed |= RefreshItem(economicalItem, updateProvider.AgreementsUpdates.EconomicalAgreementLevel);

                if (agreementsProvider.Agreements.CulturalAgreementLevel != updateProvider.AgreementsUpdates.CulturalAgreementLevel)
                    anyItemDisplayed |= RefreshItem(culturalItem, updateProvider.AgreementsUpdates.CulturalAgreementLevel);

                if (agreementsProvider.Agreements.InformationAgreementLevel != updateProvider.AgreementsUpdates.InformationAgreementLevel)
                    anyItemDisplayed |= RefreshItem(informationItem, updateProvider.AgreementsUpdates.InformationAgreementLevel);

                this.header.Text = "%DiplomaticAgreementsUpdatesTooltipBrickTitle";
            }
            else if(agreementsProvider != null)
            {
                // Shows the current level of every category. Each row still hides itself if its
                // level value has no UI mapper.
                anyItemDisplayed |= RefreshItem(militaryItem, agreementsProvider.Agreements.MilitaryAgreementLevel);
                anyItemDisplayed |= RefreshItem(economicalItem, agreementsProvider.Agreements.EconomicalAgreementLevel);
                anyItemDisplayed |= RefreshItem(culturalItem, agreementsProvider.Agreements.CulturalAgreementLevel);
                anyItemDisplayed |= RefreshItem(informationItem, agreementsProvider.Agreements.InformationAgreementLevel);

                this.header.Text = "%DiplomaticAgreementsTooltipBrickTitle";
            }

            // If the target implements neither interface, all rows stay hidden and this returns
            // false.
            return anyItemDisplayed;
        }

        #endregion UIComponent implementation.

        /// <summary>
        /// Looks up the category's UI mapper; without one it returns null and leaves itemIndex
        /// unchanged. Otherwise it takes the next row, sets its pictogram from the category mapper,
        /// and advances the cursor. The label is filled later, from the level's mapper in
        /// RefreshItem.
        /// </summary>
        static DiplomaticAgreementsTooltipBrick_Item TryBindItem(DiplomaticAgreementsTooltipBrick_Item[] allItems, Data.Simulation.AgreementCategory agreementCategory, ref int itemIndex)
        {
            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(agreementCategory);
            if (uiMapper == null)
                return null;

            var item = allItems[itemIndex++];
            item.Picto.Texture = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);

            return item;
        }

        static void UnbindItem(ref DiplomaticAgreementsTooltipBrick_Item item)
        {
            if (item != null)
            {
                item.UITransform.VisibleSelf = false;
                item = null;
            }
        }

        /// <summary>
        /// Shows the row with the description from the level's UI mapper when that level has a
        /// mapper, hides it otherwise, and returns whether it is shown. A null row, meaning an
        /// unbound category, returns false and changes nothing.
        /// </summary>
        static bool RefreshItem<TEnumType>(DiplomaticAgreementsTooltipBrick_Item item, TEnumType value) where TEnumType : Enum
        {
            if (item == null)
                return false;

            UIMapper uiMapper = null;
            bool isDisplayed = Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper(value, out uiMapper);

            item.UITransform.VisibleSelf = isDisplayed;

            if (isDisplayed)
            {
                item.Label.Text = uiMapper.Description;
            }

            item.UITransform.VisibleSelf = isDisplayed;

            return isDisplayed;
        }
    }

    /// <summary>
    /// Row component holding the category pictogram and the level description label.
    /// </summary>
    public class DiplomaticAgreementsTooltipBrick_Item : UIComponent
    {
        [SerializeField]
        public UIImage Picto = null;

        [SerializeField]
        public UILabel Label = null;
    }
}
