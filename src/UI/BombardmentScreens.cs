/*
 * Two bombardment UI components live here. The portrait component turns any of six interop records
 * (army, district, roundhouse, unit, squadron or bombard result preview) into one private cache
 * struct. It then draws the portrait from that cache and applies style tags. The aftermath screen
 * reads the stack index selected in the pins subset and fills a working list of aftermath infos
 * for the local empire. It tracks three indices into that list (current aftermath, striker entry,
 * target entry) and passes the selected entries to a header and two breakdown sides. Bind runs
 * when the screen begins to show and Unbind when hiding ends, and Refresh relies on the indices
 * Bind set.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// Each Bind overload overwrites the whole cache from its record and then redraws, so the last
	/// Bind call decides what is shown.
	/// </summary>
	public class BombardPreviewScreen_EntityPortrait : Cyrotor.UI.UIComponent {
		[SerializeField]
		private BombardEntityPortrait bombardEntityPortrait;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;
		/// <summary>
		/// Unlike the other overloads, the army overload always redraws with instant set to false
		/// and offers no way to override it.
		/// </summary>
		public void Bind(ref Cyrotor.Mercury.Interop.ArmyInfo armyInfo, bool isDead) {
			bombardEntityCache.Synchronize(ref armyInfo, isDead);
			InternalBind(false);
		}
		public void Bind(ref Cyrotor.Mercury.Interop.DistrictInfo districtInfo, bool isDestroyed, bool instant = false) {
			bombardEntityCache.Synchronize(ref districtInfo, isDestroyed);
			InternalBind(instant);
		}
		public void Bind(ref Cyrotor.Mercury.Interop.RoundHouseInfo roundhouseInfo, bool isDestroyed, bool instant = false) {
			bombardEntityCache.Synchronize(ref roundhouseInfo, isDestroyed);
			InternalBind(instant);
		}
		public void Bind(ref Cyrotor.Mercury.Interop.UnitInfo unitInfo, bool isDead, bool instant = false) {
			bombardEntityCache.Synchronize(ref unitInfo, isDead);
			InternalBind(instant);
		}
		public void Bind(ref Cyrotor.Mercury.Interop.SquadronInfo squadronInfo, bool isDead, bool instant = false) {
			bombardEntityCache.Synchronize(ref squadronInfo, isDead);
			InternalBind(instant);
		}
		/// <summary>
		/// The preview overload takes no dead flag, because Synchronize works out the dead state
		/// from the preview's hit points and damage.
		/// </summary>
		public void Bind(ref Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview bombardResultPreview, bool instant = false) {
			bombardEntityCache.Synchronize(ref bombardResultPreview);
			InternalBind(instant);
		}
		/// <summary>
		/// The portrait is not redrawn here. The cache is reset to InvalidCache and the style tags
		/// are cleared.
		/// </summary>
		public void Unbind() {
			bombardEntityCache = BombardPreviewScreen_EntityPortrait.BombardEntityCache.InvalidCache;
			styleTagsListeners.ClearTags(true, true);
		}
		/// <summary>
		/// Listeners reload after the base load, and Unload releases them before the base unload,
		/// keeping the two orders mirrored.
		/// </summary>
		protected override void Load() {
			base.Load();
			styleTagsListeners.Reload();
		}
		protected override void Unload() {
			styleTagsListeners.Unload();
			base.Unload();
		}
		private void InternalBind(bool instant = false) {
			int empireIndex = bombardEntityCache.EmpireIndex;
			// 255 is the empire index InvalidCache holds, and here it is mapped to the last
			// EmpireInfo entry. That is the same slot the roundhouse Synchronize reads. Example:
			// with 5 entries, 255 becomes index 4.
			if (empireIndex == 255) {
				empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length - 1;
			}
			// A ref local aliases the array element, so the portrait reads the snapshot entry
			// without copying the struct.
			ref Cyrotor.Mercury.Interop.EmpireInfo empireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			bombardEntityPortrait.Refresh(ref empireInfo, bombardEntityCache.BombardTargetEntityType, ref bombardEntityCache.Picto, bombardEntityCache.IsDead, instant);
			RefreshStyle(instant);
		}
		private void RefreshStyle(bool instant = false) {
			// Tags are cleared first so that a tag from a previous binding, such as Dead, does not
			// stay on when a live entity is bound. The type tag is added only when the helper
			// returns a non-empty tag, and Dead only when the cache says so. All tags are applied
			// together at the end.
			styleTagsListeners.ClearTags(false, false);
			Cyrotor.StaticString entityTypeTag = Cyrotor.Mercury.UI.Helpers.PresentationUtils.MilitaryForce.GetBombardTargetEntityTypeTag(bombardEntityCache.BombardTargetEntityType);
			if (!Cyrotor.StaticString.IsNullOrEmpty(entityTypeTag)) {
				styleTagsListeners.AddTag(entityTypeTag, false, false);
			}
			if (bombardEntityCache.IsDead) {
				styleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Dead, false, false);
			}
			styleTagsListeners.ApplyTags(instant);
		}
		/// <summary>
		/// The field starts as InvalidCache rather than default, so before any Bind its EmpireIndex
		/// is 255 and not 0.
		/// </summary>
		[NonSerialized]
		private BombardPreviewScreen_EntityPortrait.BombardEntityCache bombardEntityCache = BombardPreviewScreen_EntityPortrait.BombardEntityCache.InvalidCache;
		/// <summary>
		/// Synchronize is called directly on the non-readonly field, so these mutating methods
		/// change the stored cache in place and not a copy.
		/// </summary>
		private struct BombardEntityCache {
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;
			public byte EmpireIndex;
			public Cyrotor.Mercury.Interop.BombardTargetEntityType BombardTargetEntityType;
			public string EntityName;
			public Cyrotor.UI.UITexture Picto;
			public bool IsDead;
			public void Synchronize(ref Cyrotor.Mercury.Interop.ArmyInfo armyInfo, bool isDead) {
				// Only the army path passes its own ArmyFlags to the icon lookup; every other path
				// passes ArmyFlags.None.
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(armyInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Army, Cyrotor.StaticString.Empty, armyInfo.ArmyFlags);
				SynchronizeCache((Cyrotor.Mercury.Simulation.SimulationEntityGUID)armyInfo.SimulationEntityGUID, armyInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Army, armyInfo.EntityName.ToString(), picto, isDead);
			}
			public void Synchronize(ref Cyrotor.Mercury.Interop.DistrictInfo districtInfo, bool isDestroyed) {
				Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(districtInfo.DistrictDefinitionName);
				ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(districtInfo.DistrictDefinitionName);
				// The display name is the localized title when a UI mapper exists for the district
				// definition, and otherwise the constructible definition's Name.
				string entityName = uiMapper != null ? Utils.TextUtils.Localize(uiMapper.Title, false) : constructibleDefinition.Name.ToString();
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(districtInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.District, districtInfo.DistrictDefinitionName, Cyrotor.Mercury.Simulation.ArmyFlags.None);
				SynchronizeCache((Cyrotor.Mercury.Simulation.SimulationEntityGUID)districtInfo.SimulationEntityGUID, districtInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.District, entityName, picto, isDestroyed);
			}
			public void Synchronize(ref Cyrotor.Mercury.Interop.RoundHouseInfo roundhouseInfo, bool isDestroyed) {
				Cyrotor.Mercury.Interop.BombardTargetEntityType entityType = Cyrotor.Mercury.Interop.BombardTargetEntityType.Roundhouse;
				// The roundhouse record supplies no empire, so the empire comes from the last
				// EmpireInfo entry.
				ref Cyrotor.Mercury.Interop.EmpireInfo empireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length - 1];
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(empireInfo.EmpireIndex, entityType, Cyrotor.StaticString.Empty, Cyrotor.Mercury.Simulation.ArmyFlags.None);
				SynchronizeCache((Cyrotor.Mercury.Simulation.SimulationEntityGUID)roundhouseInfo.GUID, empireInfo.EmpireIndex, entityType, Utils.TextUtils.Localize(Utils.DataUtils.UIMappers.Roundhouse.Title, false), picto, isDestroyed);
			}
			public void Synchronize(ref Cyrotor.Mercury.Interop.SquadronInfo squadronInfo, bool isDead) {
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(squadronInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Squadron, Cyrotor.StaticString.Empty, Cyrotor.Mercury.Simulation.ArmyFlags.None);
				SynchronizeCache((Cyrotor.Mercury.Simulation.SimulationEntityGUID)squadronInfo.SimulationEntityGUID, squadronInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Squadron, squadronInfo.EntityName.ToString(), picto, isDead);
			}
			public void Synchronize(ref Cyrotor.Mercury.Interop.UnitInfo unitInfo, bool isDead) {
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(unitInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Unit, unitInfo.UnitDefinitionName, Cyrotor.Mercury.Simulation.ArmyFlags.None);
				SynchronizeCache(unitInfo.SimulationEntityGUID, unitInfo.EmpireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType.Unit, unitInfo.EntityName.ToString(), picto, isDead);
			}
			public void Synchronize(ref Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview bombardResultPreview) {
				// The target counts as dead when the guaranteed minimum damage reaches its hit
				// points. Example: 40 hit points and 40 minimum damage give dead; 41 hit points
				// give alive.
				bool isDead = bombardResultPreview.TotalHitPoints <= bombardResultPreview.TotalMinimumDamage;
				Cyrotor.UI.UITexture picto = Utils.GameUtils.MilitaryForce.GetBombardTargetEntityTypeIcon(bombardResultPreview.EmpireIndex, bombardResultPreview.BombardTargetEntityType, bombardResultPreview.ConstructibleDefinitionName, Cyrotor.Mercury.Simulation.ArmyFlags.None);
				// The preview's empire index is narrowed to byte to fit the cache field.
				SynchronizeCache((Cyrotor.Mercury.Simulation.SimulationEntityGUID)bombardResultPreview.EntityGUID, (byte)bombardResultPreview.EmpireIndex, bombardResultPreview.BombardTargetEntityType, bombardResultPreview.EntityNameInfo.ToString(), picto, isDead);
			}
			/// <summary>
			/// Every overload ends here and sets all six fields, so nothing from the previous
			/// binding survives.
			/// </summary>
			private void SynchronizeCache(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID, byte empireIndex, Cyrotor.Mercury.Interop.BombardTargetEntityType bombardResultPreviewEntityType, string localizedEntityName, Cyrotor.UI.UITexture picto, bool isDead) {
				SimulationEntityGUID = simulationEntityGUID;
				EmpireIndex = empireIndex;
				BombardTargetEntityType = bombardResultPreviewEntityType;
				EntityName = localizedEntityName;
				Picto = picto;
				IsDead = isDead;
			}
			/// <summary>
			/// This is the unbound state: zero GUID, empire index 255, entity type None, empty
			/// name, no texture and not dead.
			/// </summary>
			public static readonly BombardPreviewScreen_EntityPortrait.BombardEntityCache InvalidCache = new BombardPreviewScreen_EntityPortrait.BombardEntityCache {
				SimulationEntityGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero,
				EmpireIndex = 255,
				BombardTargetEntityType = Cyrotor.Mercury.Interop.BombardTargetEntityType.None,
				EntityName = string.Empty,
				Picto = Cyrotor.UI.UITexture.None,
				IsDead = false
			};
		}
	}
	/// <summary>
	/// The pins subset's selected stack index is what drives the screen. A negative value means
	/// nothing is selected, and Refresh then draws nothing.
	/// </summary>
	public class BombardmentAftermathScreen : Cyrotor.Mercury.UI.Windows.GameWindow, IBombardmentAftermathScreen {
		[SerializeField]
		private BombardmentAftermathScreen_Header header;
		[SerializeField]
		private BombardmentAftermathScreen_BreakdownSide strikerBreakdown;
		/// <summary>
		/// This side is not serialized; PostLoad builds it once by cloning the striker side.
		/// </summary>
		[NonSerialized]
		private BombardmentAftermathScreen_BreakdownSide targetBreakdown;
		[SerializeField]
		private BombardmentAftermathScreen_Button closeButton;
		[SerializeField]
		private BombardmentAftermathScreen_Button previousAftermathButton;
		[SerializeField]
		private BombardmentAftermathScreen_Button nextAftermathButton;
		private BombardmentAftermathPinsSubset pinsSubset;
		public int SelectedAftermathIndex {
			get {
				return currentAftermathInfoIndex;
			}
		}
		public int NumberOfAftermaths {
			get {
				return workingBombardmentAftermathInfos.Length;
			}
		}
		/// <summary>
		/// The ref points into the working list at the current index. It is valid only between Bind
		/// and Unbind, since Unbind sets that index to -1.
		/// </summary>
		public ref Cyrotor.Mercury.Interop.BombardmentAftermathInfo CurrentBombardmentAftermathInfo {
			get {
				return ref workingBombardmentAftermathInfos.Data[currentAftermathInfoIndex];
			}
		}
		public ref Cyrotor.Mercury.Interop.BombardmentAftermathEmpireInfo StrikerBombardmentAftermathEmpireInfo {
			get {
				return ref CurrentBombardmentAftermathInfo.AftermathPerEmpire[strikerAftermathInfoIndex];
			}
		}
		public ref Cyrotor.Mercury.Interop.BombardmentAftermathEmpireInfo TargetBombardmentAftermathEmpireInfo {
			get {
				return ref CurrentBombardmentAftermathInfo.AftermathPerEmpire[targetAftermathInfoIndex];
			}
		}
		public void SelectAftermath(int delta) {
			// The index is clamped to the list bounds. Example: with 3 aftermaths at index 2, a
			// delta of +1 clamps back to 2. SetDefaultInfos then recomputes the striker and target
			// entries, so any earlier target choice is dropped.
			SetDefaultInfos(Mathf.Clamp(currentAftermathInfoIndex + delta, 0, workingBombardmentAftermathInfos.Length - 1));
			RefreshNow();
		}
		public void SelectTarget(int delta) {
			// A negative result means no other non-striker entry exists in that direction, and the
			// current target is kept.
			int nextTargetIndex = GetNextTargetAftermathIndex(delta);
			if (nextTargetIndex >= 0) {
				targetAftermathInfoIndex = nextTargetIndex;
				RefreshNow();
			}
		}
		public void SelectSpecificTarget(int empireIndex) {
			int targetIndex = -1;
			// If the empire has no entry the index stays -1 and the selection is kept as is.
			CurrentBombardmentAftermathInfo.TryGetIndexOfAftermathPerTargetEmpire(empireIndex, ref targetIndex);
			if (targetIndex >= 0) {
				targetAftermathInfoIndex = targetIndex;
				RefreshNow();
			}
		}
		public int GetNextTargetAftermathIndex(int delta) {
			ref Cyrotor.Mercury.Interop.BombardmentAftermathInfo aftermathInfo = ref CurrentBombardmentAftermathInfo;
			// The lower clamp bound of -1 makes a backward step from index 0 start at -1, where
			// the loop ends at once and returns -1. The upper bound is count minus one, so a
			// forward step from the last entry starts on that same entry.
			int startIndex = Mathf.Clamp(targetAftermathInfoIndex + delta, -1, aftermathInfo.AftermathPerEmpireCount - 1);
			if (delta > 0) {
				for (int index = startIndex; index < aftermathInfo.AftermathPerEmpireCount; index++) {
					// Entries whose target empire is the striker are skipped. Example: with 4
					// entries, target at 1 and the striker at 2, a delta of +1 starts at 2, skips
					// it and returns 3.
					if (aftermathInfo.AftermathPerEmpire[index].TargetEmpireIndex != aftermathInfo.StrikerEmpireIndex) {
						return index;
					}
				}
				return -1;
			}
			if (delta < 0) {
				for (int index = startIndex; index >= 0; index--) {
					if (aftermathInfo.AftermathPerEmpire[index].TargetEmpireIndex != aftermathInfo.StrikerEmpireIndex) {
						return index;
					}
				}
				return -1;
			}
			// A delta of zero returns the current target unchanged.
			return targetAftermathInfoIndex;
		}
		public override System.Collections.IEnumerator OnPresentationStarted() {
			// Toggling god mode is watched only while the presentation runs, and each toggle marks
			// the screen dirty.
			yield return base.OnPresentationStarted();
			Cyrotor.Mercury.Presentation.GodMode.Toggled += GodMode_Toggled;
		}
		public override void OnPresentationShuttingDown() {
			Cyrotor.Mercury.Presentation.GodMode.Toggled -= GodMode_Toggled;
			base.OnPresentationShuttingDown();
		}
		public override bool CatchInputEvent(ref Cyrotor.UI.InputEvent inputEvent) {
			// An exit event clears the pins selection, the same as the close button, and is
			// consumed so the base handler never sees it.
			if (InputEventExtension.IsExitEvent(inputEvent)) {
				pinsSubset.SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}
		protected override void Load() {
			// The buttons are loaded before the base load, and their click handlers are attached
			// only after it.
			closeButton.LoadIfNecessary();
			previousAftermathButton.LoadIfNecessary();
			nextAftermathButton.LoadIfNecessary();
			base.Load();
			closeButton.LeftClick += CloseButton_LeftClick;
			previousAftermathButton.LeftClick += PreviousAftermathButton_LeftClick;
			nextAftermathButton.LeftClick += NextAftermathButton_LeftClick;
		}
		protected override void Unload() {
			closeButton.LeftClick -= CloseButton_LeftClick;
			previousAftermathButton.LeftClick -= PreviousAftermathButton_LeftClick;
			nextAftermathButton.LeftClick -= NextAftermathButton_LeftClick;
			base.Unload();
		}
		protected override IEnumerator PostLoad() {
			yield return base.PostLoad();
			// Selection changes in the pins subset mark this screen dirty, and that is how a new
			// selection reaches Refresh.
			pinsSubset = Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<PinsWindow>()?.GetPinsSubset<BombardmentAftermathPinsSubset>();
			pinsSubset.SelectedBombardmentAftermathPoolAllocationIndexChanged += Dirtyfy;
			closeButton.Bind(BombardmentAftermathScreen_Controls.CloseButton);
			previousAftermathButton.Bind(BombardmentAftermathScreen_Controls.PreviousAftermathButton);
			nextAftermathButton.Bind(BombardmentAftermathScreen_Controls.NextAftermathButton);
			// The target side is cloned from the striker side under the same parent and moved to
			// the last sibling position, so it follows the striker side.
			if (targetBreakdown == null) {
				targetBreakdown = strikerBreakdown.UITransform.Parent.InstantiateChild(strikerBreakdown.transform, "_TargetBreakdown").GetComponent<BombardmentAftermathScreen_BreakdownSide>();
				targetBreakdown.transform.SetAsLastSibling();
			}
			header.PostLoad(this);
			strikerBreakdown.PostLoad();
			targetBreakdown.PostLoad();
		}
		/// <summary>
		/// Teardown runs in reverse: sub-components first, then the pins handler, the buttons and
		/// finally the base.
		/// </summary>
		protected override void PreUnload() {
			header.PreUnload();
			strikerBreakdown.PreUnload();
			targetBreakdown.PreUnload();
			if (pinsSubset != null) {
				pinsSubset.SelectedBombardmentAftermathPoolAllocationIndexChanged -= Dirtyfy;
				pinsSubset = null;
			}
			closeButton.Unbind();
			previousAftermathButton.Unbind();
			nextAftermathButton.Unbind();
			base.PreUnload();
		}
		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);
			// The control banner is put into its none state, both sides are shown, and then Bind
			// fills the data the sides will display.
			Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<ControlBanner>()?.RequestNoneState();
			strikerBreakdown.Show(instant);
			targetBreakdown.Show(instant);
			Bind();
		}
		protected override void OnBeginHide(bool instant) {
			base.OnBeginHide(instant);
			strikerBreakdown.Hide(instant);
			targetBreakdown.Hide(instant);
		}
		protected override void OnEndHide(bool instant) {
			// Indices are reset only once hiding has finished, so the data stays valid during the
			// hide.
			Unbind();
			base.OnEndHide(instant);
		}
		protected override void Refresh() {
			base.Refresh();
			int selectedStackPoolAllocationIndex = pinsSubset.SelectedBombardmentAftermathStackPoolAllocationIndex;
			// A negative selection means nothing is selected, and the screen keeps what it last
			// drew.
			if (selectedStackPoolAllocationIndex < 0) {
				return;
			}
			// A selection that differs from the bound stack is not rebound in place. The window is
			// hidden instantly and shown again, and nothing is drawn from the stale indices.
			if (selectedStackPoolAllocationIndex != lastStackPoolAllocationIndex) {
				Cyrotor.Mercury.UI.Helpers.WindowsUtils.HideWindow(this, true);
				Cyrotor.Mercury.UI.Helpers.WindowsUtils.ShowWindow(this, false);
				return;
			}
			int localEmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref Cyrotor.Mercury.Interop.BombardmentAftermathStack aftermathStack = ref Cyrotor.Mercury.Interop.Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[lastStackPoolAllocationIndex];
			// The list is refilled from the snapshot on every refresh, while the indices chosen at
			// Bind or by selection are kept.
			Utils.GameUtils.MilitaryForce.FillBombardmentsAftermathInfosForSpecificEmpire(aftermathStack.PoolAllocationIndex, localEmpireIndex, ref workingBombardmentAftermathInfos);
			ref Cyrotor.Mercury.Interop.BombardmentAftermathInfo aftermathInfo = ref CurrentBombardmentAftermathInfo;
			header.Refresh(ref aftermathInfo);
			strikerBreakdown.Refresh(ref aftermathInfo.AftermathPerEmpire[strikerAftermathInfoIndex]);
			targetBreakdown.Refresh(ref aftermathInfo.AftermathPerEmpire[targetAftermathInfoIndex]);
			RefreshNextAndPreviousButtons();
		}
		private void Bind() {
			// The stack index is recorded so Refresh can detect a change of selection.
			lastStackPoolAllocationIndex = pinsSubset.SelectedBombardmentAftermathStackPoolAllocationIndex;
			int localEmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref Cyrotor.Mercury.Interop.BombardmentAftermathStack aftermathStack = ref Cyrotor.Mercury.Interop.Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[lastStackPoolAllocationIndex];
			Utils.GameUtils.MilitaryForce.FillBombardmentsAftermathInfosForSpecificEmpire(aftermathStack.PoolAllocationIndex, localEmpireIndex, ref workingBombardmentAftermathInfos);
			// Binding always starts at the first aftermath, with its default striker and target
			// entries.
			SetDefaultInfos(0);
			header.Bind(ref CurrentBombardmentAftermathInfo);
		}
		private void Unbind() {
			header.Unbind();
			lastStackPoolAllocationIndex = -1;
			currentAftermathInfoIndex = -1;
			strikerAftermathInfoIndex = -1;
			targetAftermathInfoIndex = -1;
		}
		private void SetDefaultInfos(int aftermathInfoIndex) {
			currentAftermathInfoIndex = aftermathInfoIndex;
			ref Cyrotor.Mercury.Interop.BombardmentAftermathInfo aftermathInfo = ref CurrentBombardmentAftermathInfo;
			// The striker entry is the per-empire entry whose target empire is the striker itself.
			aftermathInfo.TryGetIndexOfAftermathPerTargetEmpire(aftermathInfo.StrikerEmpireIndex, ref strikerAftermathInfoIndex);
			// With a single entry, the target side shows that entry, which may be the striker's
			// own.
			if (aftermathInfo.AftermathPerEmpireCount == 1) {
				targetAftermathInfoIndex = 0;
				return;
			}
			for (int index = 0; index < aftermathInfo.AftermathPerEmpireCount; index++) {
				if (aftermathInfo.AftermathPerEmpire[index].TargetEmpireIndex != aftermathInfo.StrikerEmpireIndex) {
					targetAftermathInfoIndex = index;
					return;
				}
			}
		}
		/// <summary>
		/// The previous button is flagged NoPrevious at index 0, and the next button NoNext at the
		/// last index. Example: with 3 aftermaths at index 2, only next is flagged.
		/// </summary>
		private void RefreshNextAndPreviousButtons() {
			Cyrotor.Mercury.UI.Helpers.UIFailureFlags previousFailures = Cyrotor.Mercury.UI.Helpers.UIFailureFlags.None;
			Cyrotor.Mercury.UI.Helpers.UIFailureFlags nextFailures = Cyrotor.Mercury.UI.Helpers.UIFailureFlags.None;
			if (!(currentAftermathInfoIndex > 0)) {
				previousFailures |= Cyrotor.Mercury.UI.Helpers.UIFailureFlags.NoPrevious;
			}
			previousAftermathButton.SetFailures(previousFailures);
			if (!(currentAftermathInfoIndex < workingBombardmentAftermathInfos.Length - 1)) {
				nextFailures |= Cyrotor.Mercury.UI.Helpers.UIFailureFlags.NoNext;
			}
			nextAftermathButton.SetFailures(nextFailures);
		}
		private void GodMode_Toggled(bool toggled) {
			Dirtyfy();
		}
		private void CloseButton_LeftClick() {
			// Clearing the selection to -1 makes Refresh return early.
			pinsSubset.SelectedBombardmentAftermathStackPoolAllocationIndex = -1;
		}
		private void PreviousAftermathButton_LeftClick() {
			SelectAftermath(-1);
		}
		private void NextAftermathButton_LeftClick() {
			SelectAftermath(1);
		}
		/// <summary>
		/// A value of -1 in these indices means unbound; Unbind restores all four to it.
		/// </summary>
		private int lastStackPoolAllocationIndex = -1;
		private int currentAftermathInfoIndex = -1;
		private int strikerAftermathInfoIndex = -1;
		private int targetAftermathInfoIndex = -1;
		/// <summary>
		/// The list is reused across refreshes and refilled in place by the fill helper.
		/// </summary>
		[NonSerialized]
		private Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.BombardmentAftermathInfo> workingBombardmentAftermathInfos = new Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.BombardmentAftermathInfo>();
	}
}
