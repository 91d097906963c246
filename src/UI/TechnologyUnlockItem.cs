/*
 * Shows one technology unlock as a pooled tile with an icon widget and a tooltip. Bind picks a
 * binder from a static table indexed by the unlock's simulation type. Each binder resolves the
 * unlock's element name to a definition or UI mapper, restyles the widget through RefreshWidget,
 * fills the tile's nested TooltipTarget and binds the tooltip to it. The static RefreshItems and
 * ReleaseItems keep a list of tiles in step with an array of unlocks: tiles whose element name
 * matches are reused, others come from a pool, and released tiles are unbound first. Load hides
 * the emblem visuals and sets the tooltip empire index; Unbind resets a tile before it goes back
 * to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
    public partial class TechnologyUnlockItem : UIComponent, IEmpireInfoProvider
    {
        /// <summary>
        /// A unit counts as striped when its specialty is listed here or its class is in
        /// StripedUnitClasses. Striped units get the striped unit style and a class picto overlay,
        /// through FindUnlockType and FindOverlayPicto. The match uses Array.IndexOf, so
        /// StaticString equality decides it.
        /// </summary>
        private static readonly StaticString[] StripedUnitSpecialties = new StaticString[1]
        {
            new StaticString("UnitSpecialty_Militia")
        };

        private static readonly StaticString[] StripedUnitClasses = new StaticString[2]
        {
            new StaticString("UnitClass_NavalTransport"),
            new StaticString("UnitClass_SiegeWeapon")
        };

        /// <summary>
        /// RefreshWidget adds this extra style tag only for UnlockType.Unit_Striped. It does so
        /// after clearing the shared tag accumulator.
        /// </summary>
        private static readonly StaticString StripTag = new StaticString("Strip");

        /// <summary>
        /// Indexed by the integer value of the simulation UnlockTypes. A null entry, or an index
        /// outside the array, makes Bind hide the tile.
        /// </summary>
        private static readonly TryBindDelegate[] AllBindDelegatesPerSimulationUnlockType;

        /// <summary>
        /// Indexed by (int)UnlockType of this class. Each entry is the list of style names given to
        /// the widget's style controller. Striped units share the unit style names and are set
        /// apart only by StripTag.
        /// </summary>
        private static readonly string[][] WidgetStylePerUnlockType;

        [SerializeField]
        private TechnologyUnlockWidget widget;

        [SerializeField]
        private UITooltip tooltip;

        [SerializeField]
        private UIImage overlayPicto;

        [SerializeField]
        private UITransform emblematicDecoration;

        [SerializeField]
        private UITransform emblematicBlink;

        [SerializeField]
        private StyleAdditionalTagListeners emblematicBlinkTagsListeners;

        /// <summary>
        /// One target per tile, reused for every bind. Bind clears it before a binder writes to it.
        /// The tooltip reads it through the provider interfaces it implements.
        /// </summary>
        private TooltipTarget tooltipTarget = new TooltipTarget();

        private UnlockInfo unlockInfo;

        /// <summary>
        /// Reaches the tooltip through IEmpireInfoProvider. Load sets its index to 255, and only
        /// TryBindResource replaces it, with the current empire info.
        /// </summary>
        private EmpireInfo tooltipEmpireInfo;

        /// <summary>
        /// Both tables are sized from their enum's value count. Any value the enum defines
        /// therefore indexes inside the array. Slots 2 and 6 of the binder table both map to
        /// TryBindEffect. Every UnlockType value gets a style list.
        /// </summary>
        static TechnologyUnlockItem()
        {
            AllBindDelegatesPerSimulationUnlockType = new TryBindDelegate[Enum.GetValues(typeof(UnlockTypes)).Length];
            AllBindDelegatesPerSimulationUnlockType[0] = TechnologyUnlockItem.TryBindAction;
            AllBindDelegatesPerSimulationUnlockType[1] = TechnologyUnlockItem.TryBindConstructible;
            AllBindDelegatesPerSimulationUnlockType[2] = TechnologyUnlockItem.TryBindEffect;
            AllBindDelegatesPerSimulationUnlockType[3] = TechnologyUnlockItem.TryBindResource;
            AllBindDelegatesPerSimulationUnlockType[4] = TechnologyUnlockItem.TryBindCostModifier;
            AllBindDelegatesPerSimulationUnlockType[5] = TechnologyUnlockItem.TryBindFameGain;
            AllBindDelegatesPerSimulationUnlockType[6] = TechnologyUnlockItem.TryBindEffect;
            AllBindDelegatesPerSimulationUnlockType[7] = TechnologyUnlockItem.TryBindCivicsPoint;
            AllBindDelegatesPerSimulationUnlockType[8] = TechnologyUnlockItem.TryBindStartingPackage;

            WidgetStylePerUnlockType = new string[Enum.GetValues(typeof(UnlockType)).Length][];
            WidgetStylePerUnlockType[(int)UnlockType.Infrastructure] = new string[2]
            {
                "TechnologyUnlock_Background",
                "TechnologyUnlock_Infrastructure"
            };
            WidgetStylePerUnlockType[(int)UnlockType.Extension] = new string[2]
            {
                "TechnologyUnlock_Background",
                "TechnologyUnlock_Extension"
            };
            WidgetStylePerUnlockType[(int)UnlockType.Unit] = new string[2]
            {
                "TechnologyUnlock_Background",
                "TechnologyUnlock_Unit"
            };
            WidgetStylePerUnlockType[(int)UnlockType.Unit_Striped] = new string[2]
            {
                "TechnologyUnlock_Background",
                "TechnologyUnlock_Unit"
            };
            WidgetStylePerUnlockType[(int)UnlockType.Other] = new string[2]
            {
                "TechnologyUnlock_Background",
                "TechnologyUnlock_Other"
            };
        }

        /// <summary>
        /// A binder returns false when it can't resolve the unlock's data, and Bind then hides the
        /// tile. Bind passes the tile's own stored copy by ref, not the caller's argument.
        /// </summary>
        private delegate bool TryBindDelegate(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo);

        /// <summary>
        /// Visual category of a tile, separate from the simulation UnlockTypes. It selects the
        /// style names, the strip tag and the emblem blink tags.
        /// </summary>
        private enum UnlockType
        {
            Infrastructure = 0,
            Extension = 1,
            Unit = 2,
            Other = 3,
            Unit_Striped = 4,
        }

        /// <summary>
        /// Returned by ref, so callers read and write the stored struct itself. Unbind resets it
        /// through this property.
        /// </summary>
        public ref UnlockInfo UnlockInfo => ref this.unlockInfo;

        public UnlockCategory UnlockCategory => this.UnlockInfo.UnlockCategory;

        public string Title => this.tooltipTarget.Title;

        EmpireInfo IEmpireInfoProvider.EmpireInfo => this.tooltipEmpireInfo;

        private static bool TryBindAction(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            ActionType result;
            // If the element name parses as an ActionType, the mapper comes from the enum mapper
            // table; otherwise it is looked up by the name itself.
            UIMapper uIMapper = (Enum.TryParse<ActionType>(unlockInfo.UnlockElementName.ToString(), out result) ? Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(result) : Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName));
            if (uIMapper == null)
            {
                // A missing mapper is logged and the tile stays hidden. This differs from most
                // other binders, which show error text instead.
                Diagnostics.LogWarning($"Could not find UIMapper for UnlockInfo Action '{unlockInfo.UnlockElementName}'");
                return false;
            }

            instance.RefreshWidget(UnlockType.Other, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None, UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Refresh(uIMapper, unlockInfo.UnlockElementName);
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription);
            return true;
        }

        private static bool TryBindConstructible(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            // Only an unknown constructible name hides the tile. A missing UI mapper still shows
            // the tile, with no icon and the error-text tooltip from TooltipTarget.Refresh.
            ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(unlockInfo.UnlockElementName);
            if (constructibleDefinition == null)
            {
                return false;
            }

            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(constructibleDefinition.Name);
            instance.RefreshWidget(FindUnlockType(constructibleDefinition), uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.None, UIMaterialUtils.Default, FindOverlayPicto(constructibleDefinition));
            instance.tooltipTarget.Refresh(uIMapper, constructibleDefinition.Name);
            instance.tooltipTarget.ConstructibleDefinition = constructibleDefinition;
            instance.tooltipTarget.SettlementStartingPackageDefinition = FindSettlementStartingPackage(constructibleDefinition);
            instance.BindTooltip(FindTooltipClass(constructibleDefinition));
            // The emblem decoration is optional on the prefab. When present, it is shown only if
            // this constructible is emblematic for the local empire's index.
            if (instance.emblematicDecoration != null)
            {
                int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                instance.emblematicDecoration.VisibleSelf = Utils.GameUtils.IsEmblematicConstructibleFor(unlockInfo.UnlockElementName, empireIndex);
            }

            return true;
        }

        /// <summary>
        /// Units get the unit unlock tooltip class; every other constructible gets the generic
        /// constructible one.
        /// </summary>
        private static UITooltipClassDefinition FindTooltipClass(ConstructibleDefinition constructibleDefinition)
        {
            if (constructibleDefinition is UnitDefinition)
            {
                return Cyrotor.Mercury.UI.Helpers.TooltipUtils.UnitUnlock;
            }

            return Cyrotor.Mercury.UI.Helpers.TooltipUtils.ConstructibleUnlock;
        }

        /// <summary>
        /// Extension districts and settlement evolutions are Extension, units are Unit or
        /// Unit_Striped, and everything else falls to Infrastructure. Example: a unit of class
        /// UnitClass_SiegeWeapon gives Unit_Striped, while a unit whose class and specialty are
        /// both unlisted gives Unit.
        /// </summary>
        private static UnlockType FindUnlockType(ConstructibleDefinition constructibleDefinition)
        {
            if (constructibleDefinition is ExtensionDistrictDefinition || constructibleDefinition is SettlementEvolutionDefinition)
            {
                return UnlockType.Extension;
            }

            if (constructibleDefinition is UnitDefinition unitDefinition)
            {
                if (Array.IndexOf(StripedUnitClasses, unitDefinition.UnitClassName) >= 0 || Array.IndexOf(StripedUnitSpecialties, unitDefinition.UnitSpecialty.ElementName) >= 0)
                {
                    return UnlockType.Unit_Striped;
                }

                return UnlockType.Unit;
            }

            return UnlockType.Infrastructure;
        }

        /// <summary>
        /// Uses the same striped test as FindUnlockType, and returns the unit class's small image
        /// as the overlay. UITexture.None makes RefreshWidget hide the overlay image.
        /// </summary>
        private static UITexture FindOverlayPicto(ConstructibleDefinition constructibleDefinition)
        {
            if (constructibleDefinition is UnitDefinition unitDefinition &&
                (Array.IndexOf(StripedUnitClasses, unitDefinition.UnitClassName) >= 0 || Array.IndexOf(StripedUnitSpecialties, unitDefinition.UnitSpecialty.ElementName) >= 0))
            {
                return Utils.DataUtils.GetImage(unitDefinition.UnitClassName, Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small);
            }

            return UITexture.None;
        }

        /// <summary>
        /// Settler units carry a starting-pack reference, resolved here to its datatable definition
        /// for the tooltip. Every other constructible yields null.
        /// </summary>
        private static SettlementStartingPackageDefinition FindSettlementStartingPackage(ConstructibleDefinition constructibleDefinition)
        {
            if (constructibleDefinition is SettlerUnitDefinition settlerUnitDefinition)
            {
                return settlerUnitDefinition.SettlerStartingPack.GetDatatableElement<SettlementStartingPackageDefinition>();
            }

            return null;
        }

        /// <summary>
        /// Never fails: a missing mapper still shows the tile, with no icon and an error-text
        /// tooltip. The element name doubles as the empire bonus descriptor name that the tooltip
        /// reads.
        /// </summary>
        private static bool TryBindEffect(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName);
            instance.RefreshWidget(UnlockType.Other, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.None, UIMaterialUtils.DistanceField);
            instance.tooltipTarget.EmpireBonusDescriptorName = unlockInfo.UnlockElementName;
            instance.tooltipTarget.Refresh(uIMapper, unlockInfo.UnlockElementName);
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.UnlockEmpireBonus);
            return true;
        }

        private static bool TryBindResource(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            ResourceDefinition definition = Utils.GameUtils.Resources.GetDefinition(unlockInfo.UnlockElementName);
            if (definition == null)
            {
                return false;
            }

            // The icon mapper is keyed by the resource type, not by the definition name. The
            // tooltip, which gets this tile as its IEmpireInfoProvider, then reads the current
            // empire info set just below.
            UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(definition.ResourceType);
            instance.RefreshWidget(UnlockType.Other, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None, UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Refresh(uIMapper, definition.Name);
            instance.tooltipTarget.ResourceDefinition = definition;
            instance.tooltipEmpireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.Resource);
            return true;
        }

        private static bool TryBindCostModifier(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            CostModifierDefinition costModifierDefinition = Utils.GameUtils.GetCostModifierDefinition(unlockInfo.UnlockElementName);
            if (costModifierDefinition == null)
            {
                return false;
            }

            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(costModifierDefinition.Name);
            instance.RefreshWidget(UnlockType.Other, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.None, UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Refresh(uIMapper, costModifierDefinition.Name);
            instance.tooltipTarget.CostModifierDefinition = costModifierDefinition;
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.CostModifier);
            return true;
        }

        /// <summary>
        /// An empty name, or a name with no mapper, falls back to the generic fame gains mapper.
        /// The mapper is then used without a null check. The reward shown in the tooltip is the
        /// unlock's Amount.
        /// </summary>
        private static bool TryBindFameGain(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            UIMapper uIMapper = null;
            if (!StaticString.IsNullOrEmpty(unlockInfo.UnlockElementName))
            {
                uIMapper = Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName);
            }

            uIMapper = uIMapper ?? Utils.DataUtils.UIMappers.FameGains;
            instance.RefreshWidget(UnlockType.Other, uIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small), UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Title = uIMapper.Title;
            instance.tooltipTarget.Description = uIMapper.Description;
            instance.tooltipTarget.FameReward = unlockInfo.Amount;
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.FameReward);
            return true;
        }

        /// <summary>
        /// Uses the same fallback as fame gains, with the civics point gains mapper as default.
        /// </summary>
        private static bool TryBindCivicsPoint(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            UIMapper uIMapper = null;
            if (!StaticString.IsNullOrEmpty(unlockInfo.UnlockElementName))
            {
                uIMapper = Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName);
            }

            uIMapper = uIMapper ?? Utils.DataUtils.UIMappers.CivicsPointGains;
            instance.RefreshWidget(UnlockType.Other, uIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small), UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Title = uIMapper.Title;
            // The mapper's description is localized with the formatted Amount passed as its
            // argument, so the amount appears in the tooltip text.
            instance.tooltipTarget.Description = Utils.TextUtils.Localize(uIMapper.Description, Utils.FormatUtils.FormatAmount(unlockInfo.Amount), true);
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription);
            return true;
        }

        private static bool TryBindStartingPackage(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName);
            // The starting package is looked up in its database by element name and drawn as an
            // Extension tile with no overlay. ConstructibleDefinition is nulled here because
            // TooltipTarget.Clear does not reset it.
            SettlementStartingPackageDefinition value = Databases.GetDatabase<SettlementStartingPackageDefinition>().GetValue(unlockInfo.UnlockElementName);
            instance.RefreshWidget(UnlockType.Extension, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.None, UIMaterialUtils.Default, UITexture.None);
            instance.tooltipTarget.Refresh(uIMapper, unlockInfo.UnlockElementName);
            instance.tooltipTarget.ConstructibleDefinition = null;
            instance.tooltipTarget.SettlementStartingPackageDefinition = value;
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.ConstructibleUnlock);
            return true;
        }

        private static bool TryBindOther(TechnologyUnlockItem instance, ref UnlockInfo unlockInfo)
        {
            UIMapper uIMapper = Utils.DataUtils.GetUIMapper(unlockInfo.UnlockElementName);
            instance.RefreshWidget(UnlockType.Other, uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.None, UIMaterialUtils.DistanceField);
            instance.tooltipTarget.Refresh(uIMapper, unlockInfo.UnlockElementName);
            instance.BindTooltip(Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription);
            return true;
        }

        /// <summary>
        /// Reuses existing tiles by UnlockElementName and takes new ones from the pool only for
        /// unmatched unlocks. It returns true when any tile was released or the count changed.
        /// Matched tiles are moved in front of the cursor placedCount and their old slots set to null, so
        /// everything from placedCount onward is either null or stale, and ReleaseItems frees it.
        /// </summary>
        public static bool RefreshItems(ref Pool<TechnologyUnlockItem> itemsPool, List<TechnologyUnlockItem> currentUnlockItems, UnlockInfo[] allUnlocks)
        {
            // A null array counts as zero unlocks, so every current tile ends up released.
            int unlockCount = allUnlocks?.Length ?? 0;
            int count = currentUnlockItems.Count;
            int placedCount = 0;
            for (int i = 0; i < unlockCount; i++)
            {
                ref UnlockInfo currentUnlock = ref allUnlocks[i];
                TechnologyUnlockItem technologyUnlockItem = null;
                // Searching starts at placedCount so that tiles already placed are not matched twice. If
                // two unlocks share a name, the second one gets a fresh tile.
                int matchIndex = IndexOfUnlockItem(currentUnlockItems, currentUnlock.UnlockElementName, placedCount);
                if (matchIndex >= 0)
                {
                    technologyUnlockItem = currentUnlockItems[matchIndex];
                    // Nulling the old slot keeps the tile from being matched again and from being
                    // released later.
                    currentUnlockItems[matchIndex] = null;
                }
                else
                {
                    technologyUnlockItem = itemsPool.GetOrCreateItem();
                    // Only fresh tiles are bound. A matched tile keeps its earlier binding even
                    // when other fields of the unlock, such as Amount, differ.
                    technologyUnlockItem.Bind(ref currentUnlock);
                }

                // Insert shifts the old entries right. Example: tiles [A,B], unlocks [B,C]. Step 0
                // finds B at 1, giving [A,null], then inserts it, giving [B,A,null] with
                // placedCount 1. Step 1 finds no C from index 1, takes C from the pool and gives
                // [B,C,A,null]. ReleaseItems from 2 frees A and drops both trailing entries.
                currentUnlockItems.Insert(placedCount++, technologyUnlockItem);
            }

            // Releasing has to happen before sorting, because after the release the list holds
            // exactly unlockCount non-null tiles.
            bool result = ReleaseItems(ref itemsPool, currentUnlockItems, placedCount) || count != placedCount;
            // After sorting, sibling indices are set in list order so the on-screen order follows
            // the comparer.
            currentUnlockItems.Sort(TechnologyItem.UnlockItemComparer);
            for (int j = 0; j < unlockCount; j++)
            {
                currentUnlockItems[j].transform.SetSiblingIndex(j);
            }

            return result;
        }

        /// <summary>
        /// Every non-null tile from startIndex on is unbound and returned to the pool. Then all
        /// those entries, nulls included, are removed; with startIndex 0 this empties the list.
        /// Returns true only if at least one tile was released.
        /// </summary>
        public static bool ReleaseItems(ref Pool<TechnologyUnlockItem> itemsPool, List<TechnologyUnlockItem> currentUnlockItems, int startIndex = 0)
        {
            bool result = false;
            int count = currentUnlockItems.Count;
            for (int i = startIndex; i < count; i++)
            {
                TechnologyUnlockItem technologyUnlockItem = currentUnlockItems[i];
                if (technologyUnlockItem != null)
                {
                    technologyUnlockItem.Unbind();
                    itemsPool.ReleaseItem(technologyUnlockItem);
                    result = true;
                }
            }

            currentUnlockItems.RemoveRange(startIndex, count - startIndex);
            return result;
        }

        /// <summary>
        /// Linear search by element name that skips null slots. Returns -1 when no tile from
        /// startIndex on matches.
        /// </summary>
        private static int IndexOfUnlockItem(List<TechnologyUnlockItem> currentUnlockItems, StaticString unlockName, int startIndex = 0)
        {
            int count = currentUnlockItems.Count;
            for (int i = startIndex; i < count; i++)
            {
                TechnologyUnlockItem technologyUnlockItem = currentUnlockItems[i];
                if (technologyUnlockItem != null && technologyUnlockItem.UnlockInfo.UnlockElementName == unlockName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Shows an unlock: the binder of its type fills the widget and the tooltip; the tile
        /// stays hidden when its type has no binder or the binder finds no data. Tells whether the
        /// tile is shown.
        /// </summary>
        public bool Bind(ref UnlockInfo unlockInfo)
        {
            // The unlock is stored before binding, because the binder receives ref this.unlockInfo
            // and RefreshItems later matches tiles by this stored name.
            this.unlockInfo = unlockInfo;
            this.tooltipTarget.Clear();
            int unlockTypeIndex = (int)unlockInfo.UnlockType;
            // The range check turns any UnlockTypes value outside the table into "no binder".
            TryBindDelegate tryBind = (unlockTypeIndex >= 0 && unlockTypeIndex < AllBindDelegatesPerSimulationUnlockType.Length) ? AllBindDelegatesPerSimulationUnlockType[unlockTypeIndex] : null;
            bool isBound = tryBind != null && tryBind(this, ref this.unlockInfo);
            base.UITransform.VisibleSelf = isBound;
            return isBound;
        }

        /// <summary>
        /// Called before a tile returns to the pool. It hides the tile and both emblem visuals,
        /// then resets the stored unlock, the tooltip binding and the tooltip target.
        /// </summary>
        public void Unbind()
        {
            base.UITransform.VisibleSelf = false;
            if (this.emblematicDecoration != null)
            {
                this.emblematicDecoration.VisibleSelf = false;
            }
            if (this.emblematicBlink != null)
            {
                this.emblematicBlink.VisibleSelf = false;
            }

            this.UnlockInfo = default(UnlockInfo);
            this.tooltip.Unbind(true);
            this.tooltipTarget.Clear();
        }

        /// <summary>
        /// Sets where and how this tile's tooltip is anchored.
        /// </summary>
        public void SetTooltipAnchor(UITransform anchor, UITooltipAnchorMode anchorMode)
        {
            this.tooltip.Anchor = anchor;
            this.tooltip.AnchorMode = anchorMode;
        }

        /// <summary>
        /// Does nothing when the prefab has no blink element.
        /// </summary>
        public void SetEmblematicBlinkVisible(bool visibility)
        {
            if (this.emblematicBlink != null)
            {
                this.emblematicBlink.VisibleSelf = visibility;
            }
        }

        /// <summary>
        /// Asks the widget's icon reference to request its asset.
        /// </summary>
        public void LoadTextures()
        {
            this.widget.IconRef.RequestAsset();
        }

        protected override void Load()
        {
            base.Load();
            // The empire index holds 255 until TryBindResource replaces the whole info.
            this.tooltipEmpireInfo.EmpireIndex = 255;
            if (this.emblematicDecoration != null)
            {
                this.emblematicDecoration.VisibleSelf = false;
            }

            if (this.emblematicBlink != null)
            {
                this.emblematicBlink.VisibleSelf = false;
                // The blink's tag listeners are reloaded only when a blink exists; Unload mirrors
                // this check.
                this.emblematicBlinkTagsListeners.Reload();
            }
        }

        protected override void Unload()
        {
            if (this.emblematicBlink != null)
            {
                this.emblematicBlinkTagsListeners.Unload();
            }

            base.Unload();
        }

        /// <summary>
        /// Overload for binders that show no overlay picto.
        /// </summary>
        private void RefreshWidget(UnlockType unlockType, UITexture texture, UIMaterialId materialId)
        {
            this.RefreshWidget(unlockType, texture, materialId, UITexture.None);
        }

        private void RefreshWidget(UnlockType unlockType, UITexture texture, UIMaterialId materialId, UITexture overlayPicto)
        {
            this.widget.StyleController.SetStyleNames(WidgetStylePerUnlockType[(int)unlockType]);
            this.widget.SetIcon(texture, materialId);
            // AdditionalTagAcc is a shared static accumulator. It is cleared first so tags from a
            // previous tile don't carry over.
            Utils.DataUtils.AdditionalTagAcc.Clear();
            if (unlockType == UnlockType.Unit_Striped)
            {
                Utils.DataUtils.AdditionalTagAcc.Add(StripTag);
            }

            // The component's own additional UI tags are passed along when present, and null
            // otherwise.
            this.widget.StyleController.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc, (base.AdditionalUITags == null) ? null : base.AdditionalUITags.UITags);
            // One flag from IsDefined drives both the overlay image's visibility and the widget's
            // HasOverlay.
            bool hasOverlay = overlayPicto.IsDefined;
            ((UIComponent)this.overlayPicto).UITransform.VisibleSelf = hasOverlay;
            ((UIAbstractImage)this.overlayPicto).Texture = overlayPicto;
            this.widget.HasOverlay = hasOverlay;
            if (this.emblematicBlink != null)
            {
                RefreshEmblematicBlinkStyle(unlockType);
            }
        }

        private void BindTooltip(UITooltipClassDefinition tooltipClass)
        {
            this.tooltip.Bind(tooltipClass, this.tooltipTarget, this);
        }

        private void RefreshEmblematicBlinkStyle(UnlockType unlockType)
        {
            // Tags are cleared and then applied again. Extension and Unit add a tag; every other
            // type ends with no tag on the blink.
            this.emblematicBlinkTagsListeners.ClearTags();
            switch (unlockType)
            {
                case UnlockType.Extension:
                    this.emblematicBlinkTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Extension);
                    break;
                case UnlockType.Unit:
                    this.emblematicBlinkTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Unit);
                    break;
                case UnlockType.Infrastructure:
                    break;
                case UnlockType.Other:
                    break;
            }
            this.emblematicBlinkTagsListeners.ApplyTags();
        }

        /// <summary>
        /// One object answers every tooltip class a binder can choose. Each class reads only the
        /// provider interfaces it needs.
        /// </summary>
        private class TooltipTarget : TitleAndDescription, IImageProvider, IConstructibleDefinitionProvider, IExploitationRuleProvider, ISettlementStartingPackageProvider, IResourceDefinitionProvider, IUnlockEmpireBonusProvider, ICostModifierProvider, IFameRewardProvider, IEmpireIndexProvider
        {
            public ConstructibleDefinition ConstructibleDefinition;

            public SettlementStartingPackageDefinition SettlementStartingPackageDefinition;

            public ResourceDefinition ResourceDefinition;

            public CostModifierDefinition CostModifierDefinition;

            public UITexture Image = UITexture.None;

            public StaticString EmpireBonusDescriptorName = StaticString.Empty;

            /// <summary>
            /// TryBindFameGain sets this from the unlock's Amount, and Clear restores the -1
            /// default.
            /// </summary>
            public FixedPoint FameReward = (FixedPoint)(-1);

            UITexture IImageProvider.Image => this.Image;

            ConstructibleDefinition IConstructibleDefinitionProvider.ConstructibleDefinition => this.ConstructibleDefinition;

            /// <summary>
            /// Derived on demand: non-null only when the constructible is an extension district.
            /// </summary>
            ExploitationRuleDefinition IExploitationRuleProvider.ExploitationRuleDefinition => (this.ConstructibleDefinition as ExtensionDistrictDefinition)?.ExploitationRuleDefinition;

            SettlementStartingPackageDefinition ISettlementStartingPackageProvider.SettlementStartingPackageDefinition => this.SettlementStartingPackageDefinition;

            ResourceDefinition IResourceDefinitionProvider.ResourceDefinition => this.ResourceDefinition;

            CostModifierDefinition ICostModifierProvider.CostModifierDefinition => this.CostModifierDefinition;

            StaticString IUnlockEmpireBonusProvider.DescriptorName => this.EmpireBonusDescriptorName;

            /// <summary>
            /// Read from the game snapshot on each access rather than stored.
            /// </summary>
            int IEmpireIndexProvider.EmpireIndex => Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            FixedPoint IFameRewardProvider.FameReward => this.FameReward;

            public void Refresh(UIMapper uiMapper)
            {
                this.Title = uiMapper.Title;
                this.Description = uiMapper.Description;
                this.Image = uiMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
            }

            /// <summary>
            /// A null mapper gives an error-text title built from the fallback name, an error-text
            /// description and no image.
            /// </summary>
            public void Refresh(UIMapper uiMapper, StaticString fallback)
            {
                if (uiMapper != null)
                {
                    this.Title = uiMapper.Title;
                    this.Description = uiMapper.Description;
                    this.Image = uiMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
                    return;
                }

                this.Title = Utils.TextUtils.ErrorText(fallback.ToString());
                this.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
                this.Image = UITexture.None;
            }

            public void Refresh(StaticString uiMapperName)
            {
                UIMapper uIMapper = Utils.DataUtils.GetUIMapper(uiMapperName);
                if (uIMapper != null)
                {
                    this.Title = uIMapper.Title;
                    this.Description = uIMapper.Description;
                    this.Image = uIMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip);
                    return;
                }

                this.Title = Utils.TextUtils.ErrorText(uiMapperName.ToString());
                this.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
                this.Image = UITexture.None;
            }

            /// <summary>
            /// Resets the base title and description and every field here except
            /// ConstructibleDefinition. The constructible and starting-package binders set that
            /// field explicitly.
            /// </summary>
            public override void Clear()
            {
                base.Clear();
                this.Image = UITexture.None;
                this.SettlementStartingPackageDefinition = null;
                this.ResourceDefinition = null;
                this.CostModifierDefinition = null;
                this.EmpireBonusDescriptorName = StaticString.Empty;
                this.FameReward = (FixedPoint)(-1);
            }
        }
    }
}
