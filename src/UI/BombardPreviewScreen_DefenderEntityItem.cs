/*
 * Shows one defender entity in a bombard preview: its portrait, its name, a health bar and, for
 * fortifications, a second bar. Bind records the entity GUID so a list can match the item to later
 * results through IsBoundTo, and Refresh updates the bars and portrait from each new result.
 * Unbind resets the GUID to zero.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using static Cyrotor.Mercury.Interop.RequestBombardPreview;
	using Cyrotor.Mercury.Data.UI;
	using UnityEngine;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using Cyrotor.UI;
	using Cyrotor.Mercury.Interop;

    public class BombardPreviewScreen_DefenderEntityItem : UIShowable
	{
		[SerializeField]
		private BombardPreviewScreen_EntityPortrait bombardEntityPortrait;

		[SerializeField]
		private UILabel entityNameLabel;

		[SerializeField]
		private BombardPreviewScreen_DefenderEntityHealthPreview healthPreview;


		[SerializeField]
		private UITransform fortificationHealthPreviewGroup;

		[SerializeField]
		private BombardPreviewScreen_DefenderEntityHealthPreview fortificationHealthPreview;


		private SimulationEntityGUID simulationEntityGUID = SimulationEntityGUID.Zero;

		public bool IsBoundTo(SimulationEntityGUID simulationEntityGUID)
		{
			return this.simulationEntityGUID == simulationEntityGUID;
		}


		public void Bind(ref BombardResultPreview bombardResultPreview)
		{
			this.simulationEntityGUID = bombardResultPreview.EntityGUID;

			string entityName = GetEntityName(ref bombardResultPreview);
			this.entityNameLabel.Text = entityName;

			this.bombardEntityPortrait.Bind(ref bombardResultPreview);
		}

		public void Unbind()
		{
			this.simulationEntityGUID = SimulationEntityGUID.Zero;

			this.bombardEntityPortrait.Unbind();
		}

		public void Refresh(ref BombardResultPreview bombardResultPreview)
		{
			// Only Fortification-typed results show the fortification group; Pylon results placed
			// in the Fortification list keep their own type and so hide it.
			bool hasFortification = bombardResultPreview.BombardTargetEntityType == BombardTargetEntityType.Fortification;
			this.fortificationHealthPreviewGroup.VisibleSelf = hasFortification;

			// The group can be shown without its bar when a fortification result carries no
			// fortification data.
			bool hasFortificationHealth = hasFortification && bombardResultPreview.HasFortification;
			this.fortificationHealthPreview.UITransform.VisibleSelf = hasFortificationHealth;
			if (hasFortificationHealth)
			{
				this.fortificationHealthPreview.Refresh((float)bombardResultPreview.FortificationRatio, bombardResultPreview.FortificationHitpoints, ref bombardResultPreview.FortificationDamage);
			}

			this.healthPreview.Refresh((float)bombardResultPreview.HealthRatio, bombardResultPreview.HealthHitpoints, ref bombardResultPreview.HealthDamage);

			this.bombardEntityPortrait.Bind(ref bombardResultPreview);
		}

		/// <summary>
		/// Uses the result's name text; an empty name falls back to the Roundhouse title only for
		/// Pylons, and other types may get an empty string.
		/// </summary>
		private string GetEntityName(ref BombardResultPreview bombardResultPreview)
		{
			string entityName = bombardResultPreview.EntityNameInfo.ToString();
			if (string.IsNullOrEmpty(entityName) == true)
			{
				if (bombardResultPreview.BombardTargetEntityType == BombardTargetEntityType.Pylon)
				{
					entityName = Utils.DataUtils.UIMappers.Roundhouse.Title;
				}
			}

			return entityName;
		}
	}
}
