/*
 * Presents one air unit of a squadron. It holds the unit's simulation data, definitions and
 * status, builds a PresentationUnit with pawns in a separate container, and shows or previews that
 * unit according to visibility. Initialize stores the squadron unit info, looks up the unit and
 * sound pack definitions by unit definition name, places the unit and creates its pawns. Start
 * waits for the visibility controller and subscribes to its air unit event, and after that every
 * change recomputes the visual status. OnDestroy unsubscribes and frees the unit and its
 * container.
 */
namespace Cyrotor.Mercury.Presentation
{
	using System.Collections.Generic;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Data.World;
	using Cyrotor.Mercury.Interop;
	using UnityEngine;

	public class PresentationAirUnit : PresentationUnitHolder
	{
		/// <summary>
		/// Phases are grouped by mission type; UpdatePawnsVisibility treats None, Hidden and
		/// AirStrikeCrashed as not shown.
		/// </summary>
		public enum Status
		{
			None,
			Hidden,

			PatrollingTakeOff,
			PatrollingEnterLoop,
			PatrollingLoop,
			PatrollingExitLoop,
			PatrollingLanding,
			PatrollingLiftOff,

			AirStrikeTakeOff,
			AirStrikeJoinPath,
			AirStrikeExitPath,
			AirStrikeLanding,
			AirStrikeDefense,
			AirStrikeCrashing,
			AirStrikeCrashed,

			MissileStrikeTakeOff,
			MissileStrikeDropping,
			MissileStrikeExplosed,

			NuclearStrikePreparation,
			NuclearStrikeCancel,

			End, // End != Count
		}

		public int EmpireIndex { get; private set; }
		public UnitDefinition Definition { get; private set; }
		public AirUnitSoundPackDefinition SoundPackDefinition { get; private set; }

		public PresentationPawn MainPawn { get; private set; }

		public Vector3 AirStrikeFormationOffset;

		public Status CurrentStatus = Status.None;

		public SquadronUnitInfo SquadronUnitInfo;

		private PresentationAirFormation presentationAirFormation;
		/// <summary>
		/// GetEnemyNeighbours returns this same list instance for any tile, ignoring its argument.
		/// </summary>
		private List<PresentationUnit> workingNeighbourUnits = new List<PresentationUnit>(6);

		/// <summary>
		/// Air units report the air-unit cursor priority but are never hoverable.
		/// </summary>
		public override void GetCursorInfo(out int priority, out bool hoverable)
		{
			priority = PresentationEntity.PriorityAirUnit;
			hoverable = false;
		}

		public override bool IsSafe()
		{
			return true;
		}

		public override List<PresentationUnit> GetEnemyNeighbours(Cyrotor.Mercury.WorldPosition fromTile)
		{
			return this.workingNeighbourUnits;
		}

		public override Transform GetPawnsContainer()
		{
			return this.pawnsContainer;
		}

		/// <summary>
		/// Clearing PresentationUnit after releasing it keeps OnDestroy, which repeats this cleanup
		/// behind null checks, from releasing it a second time.
		/// </summary>
		public override void Release(ReleasePolicy policy)
		{
			if (this.PresentationUnit != null)
			{
				this.PresentationUnit.Release();
				this.PresentationUnit = null;
			}

			if (pawnsContainer != null)
			{
				Destroy(this.pawnsContainer.gameObject);
			}
			base.Release(policy);
		}

		/// <summary>
		/// The simulation health ratio is cast to float and clamped to 0..1, so 1.3 shows as 1 and
		/// -0.2 as 0.
		/// </summary>
		public override float GetHealthRatio()
		{
			return Mathf.Clamp01((float)SquadronUnitInfo.UnitInfo.HealthRatio);
		}

		/// <summary>
		/// UpdatePosition runs before any pawns container exists, so at that point it only moves
		/// this object; CreatePresentationUnit then builds the container and pawns. The as casts
		/// leave Definition or SoundPackDefinition null when the database entry is of another type.
		/// </summary>
		public void Initialize(PresentationAirFormation presentationAirFormation, SquadronUnitInfo squadronUnitInfo, Cyrotor.Mercury.WorldPosition worldPosition)
		{
			this.EmpireIndex = squadronUnitInfo.UnitInfo.EmpireIndex;
			this.presentationAirFormation = presentationAirFormation;
			SquadronUnitInfo = squadronUnitInfo;
			SimulationEntityGuid = (ulong)squadronUnitInfo.UnitInfo.SimulationEntityGUID;

			Definition = Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(squadronUnitInfo.UnitInfo.UnitDefinitionName) as UnitDefinition;
			SoundPackDefinition = Databases.GetDatabase<UnitSoundPackDefinition>(false).GetValue(squadronUnitInfo.UnitInfo.UnitDefinitionName) as AirUnitSoundPackDefinition;

			this.UpdatePosition(worldPosition);
			this.CreatePresentationUnit();
		}

		/// <summary>
		/// MainPawn is the first pawn after UpdatePawns, so UpdatePawns must yield at least one
		/// pawn; visibility is applied once the pawns exist.
		/// </summary>
		public override void CreatePresentationUnit()
		{
			InstantiatePawnsContainer();
			this.PresentationUnit = new PresentationUnit(this, SquadronUnitInfo.UnitInfo.EmpireIndex);
			this.PresentationUnit.SetUnitDefinition(SquadronUnitInfo.UnitInfo.UnitDefinitionName);
			this.PresentationUnit.VisualAffinityName = SquadronUnitInfo.UnitInfo.VisualAffinityName;
			this.PresentationUnit.UpdatePawns(false);
			MainPawn = this.PresentationUnit.Pawns[0];

			UpdatePawnsVisibility();
		}

		/// <summary>
		/// The container is reparented to this object's parent while keeping its world position,
		/// then moved onto this object's position, so the pawns follow the unit without being its
		/// children.
		/// </summary>
		public override void UpdatePosition(Cyrotor.Mercury.WorldPosition worldPosition)
		{
			base.UpdatePosition(worldPosition);
			if (this.pawnsContainer != null)
			{
				pawnsContainer.SetParent(Transform.parent, true);
				pawnsContainer.position = this.transform.position;
			}

			UpdatePawnsVisibility();
		}

		/// <summary>
		/// Does nothing until the unit is loaded and the visibility controller exists, which is why
		/// Start calls it again after subscribing. The unit is shown when it belongs to the local
		/// empire or its tile is visible. It is then forced to preview when the formation is Hidden
		/// or the unit is None, Hidden or AirStrikeCrashed. For example, a visible enemy unit in
		/// PatrollingLoop is Standard, while the same unit in AirStrikeCrashed is Preview.
		/// </summary>
		internal void UpdatePawnsVisibility()
		{
			if (this.PresentationUnit == null || !this.PresentationUnit.IsLoaded || Presentation.PresentationVisibilityController == null)
			{
				return;
			}

			int localEmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			bool isLocalOrVisible = this.EmpireIndex == localEmpireIndex || Presentation.PresentationVisibilityController.IsTileVisible(TileIndex);

			if (presentationAirFormation.CurrentStatus == PresentationAirFormation.Status.Hidden)
			{
				isLocalOrVisible = false;
			}

			if (this.CurrentStatus == Status.None || this.CurrentStatus == Status.Hidden || this.CurrentStatus == Status.AirStrikeCrashed)
			{
				isLocalOrVisible = false;
			}

			var visualStatus = isLocalOrVisible ? PresentationVisualStatus.Standard : PresentationVisualStatus.Preview;
			this.PresentationUnit.SetVisualStatus(visualStatus);
		}

		protected void OnDestroy()
		{
			if (Presentation.PresentationVisibilityController != null)
			{
				Presentation.PresentationVisibilityController.PresentationAirUnitVisibilityDataChanged -= this.OnVisibilityDataChanged;
			}

			if (this.PresentationUnit != null)
			{
				this.PresentationUnit.Release();
				this.PresentationUnit = null;
			}

			if (this.pawnsContainer != null)
			{
				Destroy(this.pawnsContainer.gameObject);
			}

			this.MainPawn = null;
		}

		/// <summary>
		/// Polls once per frame until the visibility controller exists; if this object is destroyed
		/// first, Unity stops the coroutine and the subscription never happens.
		/// </summary>
		protected override System.Collections.IEnumerator Start()
		{
			yield return base.Start();
			while (Presentation.PresentationVisibilityController == null)
			{
				yield return null;
			}

			// The subscription is made only after base.Start completes and the controller exists.
			// OnDestroy unsubscribes when the controller still exists.
			Presentation.PresentationVisibilityController.PresentationAirUnitVisibilityDataChanged += this.OnVisibilityDataChanged;
			this.UpdatePawnsVisibility();
		}

		private void OnVisibilityDataChanged()
		{
			this.UpdatePawnsVisibility();
		}
	}
}
