/*
 * Builds a side-by-side attack forecast for a battle. The attacker preview sits on the left, and a
 * target unit preview and/or a fortification preview sit on the right. DoPostLoad creates the
 * right unit preview once as a child of the content table, copied from the left one, then binds
 * all three previews; PreUnload unbinds them. Refresh resolves the attacker and the target unit or
 * district from the battle, sums the damage results per defender, then refreshes the visible
 * previews and hides the others. AdjustSize gives every preview the height of the tallest visible
 * one, and the fortification preview calls it again when its async breakdown arrives.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Windows;
	using System.Collections;
	using UnityEngine;

	public class BattleScreen_AttackPreviewPanel : UIShowable
    {
		#region Fields

		[SerializeField]
		private UITable1D content = null;

		[SerializeField]
		private BattleScreen_UnitAttackPreview leftUnitAttackPreview = null;

		[SerializeField]
		private BattleScreen_FortificationAttackPreview rightFortificationAttackPreview = null;

		/// <summary>
		/// Created at runtime in DoPostLoad instead of being serialized, so it stays null until the
		/// first post-load and is reused on later ones.
		/// </summary>
		[System.NonSerialized]
		private BattleScreen_UnitAttackPreview rightUnitAttackPreview = null;

		#endregion

		#region UIComponent Members

		public IEnumerator DoPostLoad()
		{
			if (this.rightUnitAttackPreview == null)
			{
				// Instantiates a copy of the left unit preview's transform under the content
				// table, so both sides use the same layout; the null check keeps repeated
				// post-loads from adding another copy.
				this.rightUnitAttackPreview = this.content.UITransform.InstantiateChild(this.leftUnitAttackPreview.transform, "_RightUnitAttackPreview").GetComponent<BattleScreen_UnitAttackPreview>();
			}

			// Bind to datas
			this.leftUnitAttackPreview.PostLoad();
			this.rightUnitAttackPreview.PostLoad();

			// Wait for the fortification attack preview
			yield return this.rightFortificationAttackPreview.DoPostLoad(this);
		}

		public void PreUnload()
		{
			// Unbind datas
			this.rightFortificationAttackPreview.PreUnload();

			this.leftUnitAttackPreview.PreUnload();
			this.rightUnitAttackPreview.PreUnload();
		}

		#endregion

		#region Refresh

		/// <summary>
		/// Only the first damageResultsCount entries of damageResults are read, so the array may be
		/// longer than the valid data. An unresolved attacker aborts the refresh; the target may be
		/// a unit, a district or both, but at least one must resolve.
		/// </summary>
		public void Refresh(PresentationBattle presentationBattle, ref ForecastCombatStrength attackerUnitCombatStrength, ref ForecastCombatStrength targetUnitCombatStrength, ref ForecastCombatStrength targetDistrictCombatStrength, DamageResult[] damageResults, int damageResultsCount)
		{
			// Refresh Attacker
			if (presentationBattle.TryGetBattleUnit(attackerUnitCombatStrength.SimulationEntityGUID, out PresentationBattleUnit attackerBattleUnit) == false)
			{
				Diagnostics.LogError($"[AttackPreview] Invalid Attacker Unit GUID {attackerUnitCombatStrength.SimulationEntityGUID}");
				return;
			}

			// Refresh Target
			presentationBattle.TryGetBattleUnit(targetUnitCombatStrength.SimulationEntityGUID, out PresentationBattleUnit targetBattleUnit);
			presentationBattle.PresentationDistrictsInBattle.TryGet(targetDistrictCombatStrength.SimulationEntityGUID, out PresentationDistrict targetPresentationDistrict);

			if (targetBattleUnit == null && targetPresentationDistrict == null)
			{
				Diagnostics.LogError($"[AttackPreview] Invalid Target GUIDs Unit={targetUnitCombatStrength.SimulationEntityGUID} / District={targetDistrictCombatStrength.SimulationEntityGUID}");
				return;
			}

			// Prepare damages per entity
			Damage attackerTotalDamage = new Damage();
			Damage targetUnitTotalDamage = new Damage();
			Damage targetDistrictTotalDamage = new Damage();

			// Each result is credited to the first of attacker, target unit and target district
			// whose GUID equals its defender, and is summed with Damage's + operator; results for
			// any other defender are ignored.
			for (int i = 0; i < damageResultsCount; i++)
			{
				ref DamageResult r = ref damageResults[i];

				if (r.Defender == attackerUnitCombatStrength.SimulationEntityGUID)
				{
					attackerTotalDamage += r.Damage;
					continue;
				}

				if (r.Defender == targetUnitCombatStrength.SimulationEntityGUID)
				{
					targetUnitTotalDamage += r.Damage;
					continue;
				}

				if (r.Defender == targetDistrictCombatStrength.SimulationEntityGUID)
				{
					targetDistrictTotalDamage += r.Damage;
					continue;
				}
			}

			// Refresh the left attack preview
			this.leftUnitAttackPreview.Refresh(attackerBattleUnit, ref attackerUnitCombatStrength, ref attackerTotalDamage);

			// Refresh the right attack previews
			bool isTargetBattleUnitVisible = targetBattleUnit != null;
			// With no target unit the right unit preview is hidden and its Refresh is skipped, so
			// it keeps its earlier content while hidden.
			this.rightUnitAttackPreview.UITransform.VisibleSelf = isTargetBattleUnitVisible;

			if (isTargetBattleUnitVisible == true)
			{
				this.rightUnitAttackPreview.Refresh(targetBattleUnit, ref targetUnitCombatStrength, ref targetUnitTotalDamage);
			}

			// An unfortified district keeps the fortification preview hidden, even when the
			// district is the only target.
			bool isTargetPresentationDistrictVisible = targetPresentationDistrict != null && targetPresentationDistrict.IsFortified == true;
			this.rightFortificationAttackPreview.UITransform.VisibleSelf = isTargetPresentationDistrictVisible;

			// With a negative SiegeInfoIndex the fortification preview is still shown but is not
			// refreshed.
			if (isTargetPresentationDistrictVisible == true && presentationBattle.SiegeInfoIndex >= 0)
			{
				// The district is found by GUID in the game snapshot, and its DistrictInfo and the
				// battle's SiegeInfo are passed by ref, so the preview reads the snapshot entries
				// directly.
				int currentDistrictIndex = Snapshots.GameSnapshot.PresentationData.GetDistrictIndex(targetPresentationDistrict.SimulationEntityGuid);

				ref DistrictInfo districtInfo = ref Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[currentDistrictIndex];
				ref SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

				this.rightFortificationAttackPreview.Refresh(ref districtInfo, ref siegeInfo, ref targetDistrictTotalDamage);
			}

			// Sizing only runs while the panel is visible; OnBeginShow sizes it when it is shown
			// later.
			if (this.UITransform.VisibleGlobally == true)
            {
				// Adjust size if needed
				this.AdjustSize();
			}
		}

		/// <summary>
		/// Also called by the fortification preview after its breakdown rows change. Height is set
		/// before width, and width is copied from the content table.
		/// </summary>
		public void AdjustSize()
        {
			// Adjust height
			this.AdjustHeight();

			// Adjust width
			this.UITransform.Width = this.content.UITransform.Width;
		}

		#endregion

		#region UIShowable

		protected override void OnBeginShow(bool instant)
		{
			// Base behaviour
			base.OnBeginShow(instant);

			// Adjust size if needed
			this.AdjustSize();
		}

		#endregion

		#region Height

		/// <summary>
		/// The left preview always counts. Example: left 200, right unit hidden, fortification 260
		/// gives 260 to all three previews and to the content table; hidden previews also receive
		/// the height.
		/// </summary>
		private void AdjustHeight()
        {
			float shownPreviewMaxHeight = this.leftUnitAttackPreview.MinimumHeight;

			if (this.rightUnitAttackPreview.UITransform.VisibleSelf == true)
            {
				shownPreviewMaxHeight = Mathf.Max(shownPreviewMaxHeight, this.rightUnitAttackPreview.MinimumHeight);
            }

			if (this.rightFortificationAttackPreview.UITransform.VisibleSelf == true)
			{
				shownPreviewMaxHeight = Mathf.Max(shownPreviewMaxHeight, this.rightFortificationAttackPreview.MinimumHeight);
			}

			this.leftUnitAttackPreview.UITransform.Height = shownPreviewMaxHeight;
			this.rightUnitAttackPreview.UITransform.Height = shownPreviewMaxHeight;
			this.rightFortificationAttackPreview.UITransform.Height = shownPreviewMaxHeight;

			this.content.UITransform.Height = shownPreviewMaxHeight;
		}

		#endregion
	}
}
