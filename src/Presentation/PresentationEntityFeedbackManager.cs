/*
 * Holds the list of PresentationEntityFeedback components that currently show something, and asks
 * each of them every frame to add its particles to the shared particle adder, unless Hide is set.
 * It also settles hover feedback between the cursor and UI sources. A hovered UI entity takes
 * precedence, so the cursor's Presentation hover is suspended while it lasts and restored
 * afterwards. On Load the manager publishes itself in RenderContextAccess slot 0, which is where
 * feedback components look it up.
 */
using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;

using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Interop;

using System;
using UnityEngine;

using static Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationEntityFeedbackManager : FxComponentShurikenNewParticleAdderCompanion
	{
		private PresentationEntity entityHoveredByCursor;
		private PresentationEntity entityHoveredByUI;

		[NonSerialized]
		private bool hide;

		private InplaceLinkedList<PresentationEntityFeedback> registeredPresentationUnitFeedback;

		public bool Hide
		{
			get
			{
				return hide;
			}

			set
			{
				hide = value;
			}
		}

		/// <summary>
		/// Ignores a repeated entity. It also ignores armies and battle units of another empire
		/// that are hidden or stealthed on an undetected tile, in which case the previous cursor
		/// hover stays in place.
		/// </summary>
		public void SetHoveredByCursor(PresentationEntity entity)
		{
			if(entity == entityHoveredByCursor)
			{
				return;
			}

			// Do not hover opponent army that are invisible to us.
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			PresentationArmy army = entity as PresentationArmy;
			if (army != null)
			{
				ArmyInfo armyInfo = army.ArmyInfo;
				if (armyInfo.InvisibilityAvailability == UnitTagAvailability.Hidden && 
					armyInfo.EmpireIndex != localEmpireIndex && 
					!Presentation.PresentationVisibilityController.IsTileDetected(entity.WorldPosition))
				{
					return;
				}
			}

			PresentationBattleUnit battleUnit = entity as PresentationBattleUnit;
			if (battleUnit != null &&
				battleUnit.EmpireIndex != localEmpireIndex &&
				battleUnit.BattleUnitInfo.IsStealth && 
				!Presentation.PresentationVisibilityController.IsTileDetected(battleUnit.BattleUnitInfo.WorldPosition))
			{
				return;
			}

			// While the UI hovers something, the cursor target is only recorded; SetHoveredByUI
			// later turns its hover on when the UI hover is cleared.
			if (entityHoveredByUI != null)
			{
				// fx on unit has priority on ui
				entityHoveredByCursor = entity;
				return;
			}

			if (entityHoveredByCursor != null && entityHoveredByCursor.PresentationEntityFeedback != null)
			{
				entityHoveredByCursor.PresentationEntityFeedback.SetHovered(false, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			if (entity != null && entity.PresentationEntityFeedback != null)
			{
				entity.PresentationEntityFeedback.SetHovered(true, PresentationEntityFeedback.ActivationFlags.Presentation);
			}

			entityHoveredByCursor = entity;
		}

		public void SetHoveredByUI(PresentationEntity entity)
		{
			if (entity == entityHoveredByUI)
			{
				return;
			}

			// ui feedback always has priority on unit or selection hex
			if (entityHoveredByCursor != null && entityHoveredByCursor.PresentationEntityFeedback != null)
			{
				// Passing entity == null turns the cursor target's hover off while the UI hovers
				// something and back on when the UI hover is cleared.
				entityHoveredByCursor.PresentationEntityFeedback.SetHovered(entity == null, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			if (entityHoveredByUI != null && entityHoveredByUI.PresentationEntityFeedback != null)
			{
				entityHoveredByUI.PresentationEntityFeedback.SetHovered(false, PresentationEntityFeedback.ActivationFlags.UI);
			}
			if (entity != null && entity.PresentationEntityFeedback != null)
			{
				entity.PresentationEntityFeedback.SetHovered(true, PresentationEntityFeedback.ActivationFlags.UI);
			}

			entityHoveredByUI = entity;
		}

		public void Register(PresentationEntityFeedback holder)
		{
			registeredPresentationUnitFeedback.Register(holder, true);
		}

		public void Unregister(PresentationEntityFeedback holder)
		{
			registeredPresentationUnitFeedback.UnregisterIFN(holder);
		}

		public override void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel)
		{
			if (hide)
			{
				return;
			}

			registeredPresentationUnitFeedback.Start();

			// The next item is fetched before calling AddParticle because that call may unregister
			// the current item.
			for (PresentationEntityFeedback item = registeredPresentationUnitFeedback.Next(), itemNext; item != null; item = itemNext)
			{
				itemNext = registeredPresentationUnitFeedback.Next();

				item.AddParticle(adder, dt);
			}

			registeredPresentationUnitFeedback.End();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			UnloadIFN();
		}

		protected override void Load()
		{
			base.Load();
			// The list is created before the instance is published, so Register never sees a
			// missing list.
			registeredPresentationUnitFeedback = new InplaceLinkedList<PresentationEntityFeedback>();

			RenderContextAccess.AddInstance<PresentationEntityFeedbackManager>(0, this);
		}

		protected override void Unload()
		{
			base.Unload();
			// Drains every registered component, again reading the successor before each removal.
			registeredPresentationUnitFeedback.Start();

			for (PresentationEntityFeedback item = registeredPresentationUnitFeedback.Next(), itemNext; item != null; item = itemNext)
			{
				itemNext = registeredPresentationUnitFeedback.Next();

				registeredPresentationUnitFeedback.Unregister(item);
			}

			registeredPresentationUnitFeedback.End();

			RenderContextAccess.RemoveInstance<PresentationEntityFeedbackManager>(0, this);
		}
	}
}
