/*
 * Fills one loot line with an icon and a label. Refresh(LootInfo) tests the effect against a fixed
 * series of effect types, and the first match wins. Amount effects set Quantity and forward to the
 * resource overload, and spawn effects forward to the constructible overload; both overloads set
 * the label from Quantity and make the item visible. Vision and status effects set the icon and
 * label directly.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Diagnostics = Cyrotor.Diagnostics;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.Mercury.UI.Wrappers;
	using Cyrotor.UI;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Texts;
	using System;
	using UnityEngine;

	public class CuriosityCollectibleItem : UIComponent
	{
		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel collectibleLabel;
		[SerializeField]
		private Cyrotor.UI.Renderers.UIImage collectibleIcon;
		private static Cyrotor.StaticString campConstructibleDefinitionName = new Cyrotor.StaticString("Extension_Camp_CampCenter");
		private static Cyrotor.StaticString visionFromCuriosityName = new Cyrotor.StaticString("VisionFromCuriosity");

		public LootInfo LootInfo { get; private set; }

		public FixedPoint Quantity { get; private set; }

		public void Refresh(LootInfo lootInfo)
		{
			// Quantity is reset to Zero before branching, so effects without an amount (army,
			// settlement, vision, status) leave it at Zero. The constructible overload then prints
			// an empty label.
			this.LootInfo = lootInfo;
			this.Quantity = FixedPoint.Zero;
			object simulationEventEffect = lootInfo.SimulationEventEffect;
			// A null effect returns with icon, label and visibility unchanged from the previous
			// call.
			if (simulationEventEffect == null)
			{
				return;
			}

			SimulationEventEffect_AddGrowth addGrowth = simulationEventEffect as SimulationEventEffect_AddGrowth;
			if (addGrowth != null)
			{
				this.Quantity = (FixedPoint)addGrowth.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Food, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddInfluence addInfluence = simulationEventEffect as SimulationEventEffect_AddInfluence;
			if (addInfluence != null)
			{
				this.Quantity = (FixedPoint)addInfluence.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Influence, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddOrRemoveMoney addOrRemoveMoney = simulationEventEffect as SimulationEventEffect_AddOrRemoveMoney;
			if (addOrRemoveMoney != null)
			{
				this.Quantity = (FixedPoint)addOrRemoveMoney.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Money, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddResearch addResearch = simulationEventEffect as SimulationEventEffect_AddResearch;
			if (addResearch != null)
			{
				this.Quantity = (FixedPoint)addResearch.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Science, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddKnowledge addKnowledge = simulationEventEffect as SimulationEventEffect_AddKnowledge;
			if (addKnowledge != null)
			{
				this.Quantity = (FixedPoint)addKnowledge.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Knowledge, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddResearchOrKnowledge addResearchOrKnowledge = simulationEventEffect as SimulationEventEffect_AddResearchOrKnowledge;
			if (addResearchOrKnowledge != null)
			{
				this.Quantity = (FixedPoint)addResearchOrKnowledge.Amount;
				// Era index 0 shows the amount as Knowledge and any other era as Science. For
				// example, an amount of 5 in era 0 shows the knowledge icon with 5.
				if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex == 0)
				{
					this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Knowledge, this.Quantity, true));
					return;
				}

				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Science, this.Quantity, true));
				return;
			}

			SimulationEventEffect_AddFame addFame = simulationEventEffect as SimulationEventEffect_AddFame;
			if (addFame != null)
			{
				this.Quantity = (FixedPoint)addFame.Amount;
				this.Refresh(new Cyrotor.Mercury.UI.Wrappers.ResourceInstant(Cyrotor.Mercury.UI.Wrappers.ResourceInstant.Type.Fame, this.Quantity, true));
				return;
			}

			SimulationEventEffect_SpawnArmy spawnArmy = simulationEventEffect as SimulationEventEffect_SpawnArmy;
			if (spawnArmy != null)
			{
				IDatabase<ConstructibleDefinition> constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
				// Only the first entry of UnitDefinitions decides the icon.
				this.Refresh(constructibleDatabase.GetValue(spawnArmy.UnitDefinitions[0].ElementName));
				return;
			}

			if (simulationEventEffect is SimulationEventEffect_SpawnSettlement)
			{
				IDatabase<ConstructibleDefinition> constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
				// A spawned settlement is always shown as the camp center constructible.
				this.Refresh(constructibleDatabase.GetValue(campConstructibleDefinitionName));
				return;
			}

			SimulationEventEffect_GiveVision giveVision = simulationEventEffect as SimulationEventEffect_GiveVision;
			if (giveVision != null)
			{
				UIMapper visionMapper = Utils.DataUtils.GetUIMapper(visionFromCuriosityName);
				// Shows the range as plain text. Unlike the overload paths, this branch does not
				// set UITransform.VisibleSelf.
				this.collectibleIcon.Texture = visionMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
				this.collectibleIcon.Color = visionMapper.Color;
				this.collectibleLabel.Text = giveVision.VisionRange.ToString();
				return;
			}

			SimulationEventEffect_ApplyStatus applyStatus = simulationEventEffect as SimulationEventEffect_ApplyStatus;
			if (applyStatus != null)
			{
				IDatabase<StatusDefinition> statusDatabase = Databases.GetDatabase<StatusDefinition>(false);
				StatusDefinition statusDefinition = null;
				// An unknown status logs a warning and returns, leaving the previous display in
				// place.
				if (!statusDatabase.TryGetValue(applyStatus.StatusDefinition.ElementName, out statusDefinition))
				{
					Diagnostics.LogWarning("StatusDefinition '{0}' does not exist", applyStatus.StatusDefinition.ElementName);
					return;
				}

				// The mapper is looked up by the status category's name, not by the status itself.
				UIMapper statusMapper = Utils.DataUtils.GetUIMapper(statusDefinition.Category.ElementName);
				if (statusMapper == null)
				{
					return;
				}

				this.collectibleIcon.Texture = statusMapper.GetImage(Helpers.DataUtils.ImageSize.Small);
				this.collectibleIcon.Color = statusMapper.Color;
				this.collectibleLabel.Text = lootInfo.Localization;
				return;
			}

			// Any effect type not listed above only logs an error and leaves the display
			// unchanged.
			Diagnostics.LogError("Try to bind simulation effect of type '{0}' to 'CuriosityCollectibleItem'.", simulationEventEffect.GetType());
		}

		public void Refresh(ConstructibleDefinition constructibleDefinition)
		{
			// Returns without touching the display when the constructible has no mapper.
			UIMapper constructibleMapper = Utils.DataUtils.GetUIMapper(constructibleDefinition.Name);
			if (constructibleMapper == null)
			{
				return;
			}

			UnitDefinition unitDefinition = constructibleDefinition as UnitDefinition;
			UITexture texture = UITexture.White;
			// Units show their unit class image at Small size and fall back to a white texture
			// when that class has no mapper. Other constructibles show their own picto.
			if (unitDefinition != null)
			{
				UIMapper unitClassMapper = Utils.DataUtils.GetUIMapper(unitDefinition.UnitClassName);
				texture = unitClassMapper == null ? UITexture.White : unitClassMapper.GetImage(Helpers.DataUtils.ImageSize.Small);
			}
			else
			{
				texture = constructibleMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
			}

			this.collectibleIcon.Texture = texture;
			// The label is empty when Quantity is Zero, which is always the case when this is
			// reached from the army or settlement branches.
			this.collectibleLabel.Text = this.Quantity == FixedPoint.Zero ? string.Empty : Utils.FormatUtils.FormatAmount(this.Quantity, true, Rounding.None, false, 0, false);
			this.UITransform.VisibleSelf = true;
		}

		public void Refresh(Cyrotor.Mercury.UI.Wrappers.ResourceInstant resourceInstantWrapper)
		{
			if (resourceInstantWrapper.UIMapper == null)
			{
				return;
			}

			// The image is fetched again by the mapper's name rather than taken from the mapper
			// itself.
			this.collectibleIcon.Texture = Utils.DataUtils.GetImage(resourceInstantWrapper.UIMapper.Name, Helpers.DataUtils.ImageSize.Picto);
			this.collectibleIcon.Color = resourceInstantWrapper.UIMapper.Color;
			// At Zero the label is blanked instead of showing the wrapper's formatted amount.
			this.collectibleLabel.Text = this.Quantity == FixedPoint.Zero ? string.Empty : resourceInstantWrapper.FormatedAmount;
			this.UITransform.VisibleSelf = true;
		}
	}
}
