/*
 * Shows a settlement improvement's family name and level, plus a portrait of its neighbouring
 * level in that family. For a technology unlock item the neighbour is the previous level; for any
 * other target it is the next level. Bind writes the name-and-level line into cachedText and calls
 * RefreshProgression. When a neighbour exists, the label text is set only after an asynchronous
 * sandbox request for that neighbour's unlock failure flags completes, which appends any failure
 * reasons for the current empire. Without a neighbour, the label is set at once. The request and
 * cachedText fields carry state between these steps.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ConstructibleFamilyTooltipBrick : TooltipBrick
	{
		/// <summary>
		/// A single request object is reused. RefreshProgression overwrites its fields before each
		/// post, and the completion handler reads them back.
		/// </summary>
		private RequestConstructibleUnlockFailureFlags request = new RequestConstructibleUnlockFailureFlags();

		private string cachedText = string.Empty;

		[SerializeField]
		private UILabel contentLabel;

		[SerializeField]
		private ConstructibleItemPortrait progressionConstructiblePortrait;

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			IConstructibleDefinitionProvider constructibleDefinitionProvider = target as IConstructibleDefinitionProvider;
			if (constructibleDefinitionProvider == null)
			{
				return false;
			}
			Mercury.Data.Simulation.ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
			if (constructibleDefinition == null)
			{
				return false;
			}
			// This is an exact type comparison, so any subclass of SettlementImprovementDefinition
			// is rejected as well.
			if (constructibleDefinition.GetType() != typeof(Mercury.Data.Simulation.SettlementImprovementDefinition))
			{
				return false;
			}
			StaticString family = constructibleDefinition.Family;
			if (StaticString.IsNullOrEmpty(family))
			{
				return false;
			}
			ConstructibleFamilyDefinition constructibleFamilyDefinition = Utils.GameUtils.GetConstructibleFamilyDefinition(family);
			if (constructibleFamilyDefinition == null)
			{
				Cyrotor.UI.Diagnostics.LogError("Constructible Family Definition '{0}' could not be found.", family.ToString());
				return false;
			}
			UIMapper value = null;
			if (!Utils.DataUtils.TryGetUIMapper(family, out value))
			{
				Cyrotor.UI.Diagnostics.LogError("Constructible Family UIMapper '{0}' could not be found.", family.ToString());
				return false;
			}
			int level = constructibleDefinition.Level;
			// Levels are zero-based. With LevelCount 3, level 2 takes the max-level title and is
			// displayed as "3".
			string format = (level == constructibleFamilyDefinition.LevelCount - 1) ? "%TooltipConstructibleFamilyNameAndLevelMaxTitle" : "%TooltipConstructibleFamilyNameAndLevelTitle";
			cachedText = Utils.TextUtils.Localize(format, Utils.TextUtils.Localize(value.Title), (level + 1).ToString());
			// A technology unlock item looks back to the downgrade; any other target looks forward
			// to the upgrade.
			if (target is TechnologyUnlockItem)
			{
				Mercury.Data.Simulation.ConstructibleDefinition downgradeOf = constructibleFamilyDefinition.GetDowngradeOf(constructibleDefinition);
				RefreshProgression(downgradeOf, "%TooltipConstructibleFamilyDowngradeTitle");
			}
			else
			{
				Mercury.Data.Simulation.ConstructibleDefinition upgradeOf = constructibleFamilyDefinition.GetUpgradeOf(constructibleDefinition);
				RefreshProgression(upgradeOf, "%TooltipConstructibleFamilyUpgradeTitle");
			}
			return true;
		}

		/// <summary>
		/// A null definition means there is no neighbour in that direction. The portrait is then
		/// hidden, its reserved margin is cleared, and the cached text is shown immediately.
		/// </summary>
		private void RefreshProgression(Mercury.Data.Simulation.ConstructibleDefinition constructibleDefinition, string locKey)
		{
			if (constructibleDefinition != null)
			{
				ConstructibleUIMapper uIMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(constructibleDefinition.Name);
				progressionConstructiblePortrait.UITransform.VisibleSelf = true;
				progressionConstructiblePortrait.Refresh(constructibleDefinition);
				progressionConstructiblePortrait.ConstructibleTexture = uIMapper.GetImage(DataUtils.ImageSize.Small);
				// The neighbour's localized title is appended on a new line. The label itself is
				// not written here; OnConstructibleUnlockFailureFlagsRequestCompleted sets it once
				// the failure flags are known.
				cachedText = cachedText + "\n" + Utils.TextUtils.Localize(locKey, Utils.TextUtils.Localize(uIMapper.Title), false);
				request.EmpireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
				request.ConstructibleDefinition = constructibleDefinition;
				SandboxManager.PostAndTrackRequest(request).UponCompletion(OnConstructibleUnlockFailureFlagsRequestCompleted);
				// The label's right margin is widened by the portrait's width so that the text
				// does not run under the portrait.
				contentLabel.UITransform.RightAnchor = contentLabel.UITransform.RightAnchor.SetMargin(progressionConstructiblePortrait.UITransform.Width);
			}
			else
			{
				progressionConstructiblePortrait.UITransform.VisibleSelf = false;
				contentLabel.UITransform.RightAnchor = contentLabel.UITransform.RightAnchor.SetMargin(0f);
				contentLabel.Text = cachedText;
			}
		}

		private void OnConstructibleUnlockFailureFlagsRequestCompleted()
		{
			// With no failure flags, or with no unlocker to name, the label shows the cached text
			// unchanged.
			if (request.FailureFlags == ConstructionFailureFlags.None || request.ConstructibleDefinition.Unlocker == null)
			{
				contentLabel.Text = cachedText;
				return;
			}
			// A definition without an era of unlock falls back to an empty name. A missing era
			// mapper also yields an empty era name.
			StaticString eraName = request.ConstructibleDefinition.EraOfUnlock?.Name ?? StaticString.Empty;
			EraUIMapper uIMapper = Utils.DataUtils.GetUIMapper<EraUIMapper>(eraName);
			string eraFullName = (!(uIMapper != null)) ? string.Empty : Utils.TextUtils.Localize(uIMapper.EraFullName);
			string localizedTitle = Utils.DataUtils.GetLocalizedTitle(request.ConstructibleDefinition.Unlocker.Name);
			// Each failure flag gets its parameter: the era name for a missing research era, and
			// the unlocker's localized title for the three missing-resource flags. The translated
			// result is appended on a new line.
			cachedText = cachedText + "\n" + request.FailureFlags.GenerateFailures().AppendParam(ConstructionFailureFlags.MissingResearchEra, eraFullName).AppendParam(ConstructionFailureFlags.MissingResourceCategory, localizedTitle)
				.AppendParam(ConstructionFailureFlags.MissingResourceProduction, localizedTitle)
				.AppendParam(ConstructionFailureFlags.MissingResourceReserve, localizedTitle)
				.Translate();
			contentLabel.Text = cachedText;
		}
	}
}
