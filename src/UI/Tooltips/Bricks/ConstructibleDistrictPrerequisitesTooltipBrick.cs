/*
 * Builds a tooltip section that lists the district-count prerequisites of a constructible in a
 * given settlement. Bind checks that the target supplies a constructible definition with at least
 * one district-count prerequisite and a valid settlement GUID. It then asks the effect mapper
 * service for an async evaluation and routes completion and failure to the base class handlers.
 * When the result arrives, BindRequestedData copies the evaluations into a working array on the
 * instance, sorts them and writes one line per evaluation into a single label, colouring unmet
 * ones with the failure colour. The duration provider kept from Bind lets both steps hide the
 * brick for queued items.
 */
using System;
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips.Bricks
{
	public class ConstructibleDistrictPrerequisitesTooltipBrick : AsyncTooltipBrick<ConstructibleDistrictPrerequisitesAsyncOperation>
	{
		/// <summary>
		/// Drops the duration provider taken from the last target so a later bind starts without
		/// it.
		/// </summary>
		public override void Unbind()
		{
			this.constructibleDurationProvider = null;
			base.Unbind();
		}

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
			ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
			if (constructibleDefinition == null)
			{
				return false;
			}
			// A null prerequisite array counts as zero entries, so constructibles without
			// district-count prerequisites are not bound.
			if (((constructibleDefinition.DistrictCountPrerequisites != null) ? constructibleDefinition.DistrictCountPrerequisites.Length : 0) <= 0)
			{
				return false;
			}
			ISettlementGUIDProvider settlementGUIDProvider = target as ISettlementGUIDProvider;
			if (settlementGUIDProvider == null)
			{
				return false;
			}
			SimulationEntityGUID settlementGUID = settlementGUIDProvider.SettlementGUID;
			if (!settlementGUID.IsValid)
			{
				return false;
			}
			this.constructibleDurationProvider = (target as IConstructibleDurationProvider);
			// A queued item that is not frozen gets no prerequisite tooltip. A frozen queued item,
			// or a target without a duration provider, goes on to the request.
			if (this.constructibleDurationProvider != null && this.constructibleDurationProvider.IsQueued && !this.constructibleDurationProvider.IsFrozen)
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			base.TrackAsyncOperation(service.GetConstructibleDistrictPrerequisitesAsyncOperation(settlementGUID, constructibleDefinition.Name).UponCompletion(new Action<RequestAsyncOperation>(base.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(base.OnAsyncOperationFailed)));
			return true;
		}

		protected override bool BindRequestedData(ConstructibleDistrictPrerequisitesAsyncOperation asyncOperation)
		{
			// For a queued item the list is shown only when the result reports missing districts.
			if (this.constructibleDurationProvider != null && this.constructibleDurationProvider.IsQueued && !asyncOperation.Output.AnyMissingDistricts)
			{
				return false;
			}
			int districtPrerequisiteOutputsCount = asyncOperation.Output.DistrictPrerequisiteOutputsCount;
			if (this.workingDistrictMissingOutputsCount < districtPrerequisiteOutputsCount)
			{
				global::System.Array.Resize<RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation>(ref this.workingDistrictMissingOutputs, districtPrerequisiteOutputsCount);
			}
			if (districtPrerequisiteOutputsCount <= 0)
			{
				return false;
			}
			global::System.Array.Copy(asyncOperation.Output.DistrictPrerequisiteOutputs, this.workingDistrictMissingOutputs, districtPrerequisiteOutputsCount);
			AllocFreeSorter.Sort<RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation>(this.workingDistrictMissingOutputs, ConstructibleDistrictPrerequisitesTooltipBrick.DistrictMissingOutputComparer.CompareRefDelegate);
			Utils.GameUtils.StringBuilder.Clear();
			for (int outputIndex = 0; outputIndex < districtPrerequisiteOutputsCount; outputIndex++)
			{
				ref RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation evaluation = ref this.workingDistrictMissingOutputs[outputIndex];
				// Met prerequisites keep their text as is, and unmet ones are wrapped in the
				// failure colour.
				Utils.GameUtils.StringBuilder.AppendInNewLine(evaluation.IsValid ? evaluation.Text : Utils.TextUtils.ColorizeText(evaluation.Text, TextUtils.FailureColorHexa), "\n");
			}
			this.districtCountMissing.Text = Utils.GameUtils.StringBuilder.ToString();
			// The brick counts as bound only if some text was produced.
			return Utils.GameUtils.StringBuilder.Length > 0;
		}

		[SerializeField]
		private UILabel districtCountMissing;

		/// <summary>
		/// Holds the evaluations copied from the last result and is sorted in place, so the order
		/// of the async output array is left unchanged.
		/// </summary>
		private RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation[] workingDistrictMissingOutputs;

		private IConstructibleDurationProvider constructibleDurationProvider;

		private int workingDistrictMissingOutputsCount = -1;

		/// <summary>
		/// Orders evaluations with met ones first, then by desired district count, then current
		/// count, then district definition name, all ascending. For example, a met entry wanting 3
		/// districts sorts before a met one wanting 5, and both sort before an unmet entry wanting
		/// 1.
		/// </summary>
		private struct DistrictMissingOutputComparer
		{
			private static int Compare(ref RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation lhs, ref RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation rhs)
			{
				if (lhs.IsValid != rhs.IsValid)
				{
					if (!lhs.IsValid)
					{
						return 1;
					}
					return -1;
				}
				else
				{
					if (lhs.DesiredDistrictCount != rhs.DesiredDistrictCount)
					{
						return lhs.DesiredDistrictCount.CompareTo(rhs.DesiredDistrictCount);
					}
					if (lhs.CurrentDistrictCount != rhs.CurrentDistrictCount)
					{
						return lhs.CurrentDistrictCount.CompareTo(rhs.CurrentDistrictCount);
					}
					return lhs.DistrictDefinitionName.CompareTo(rhs.DistrictDefinitionName);
				}
			}

			/// <summary>
			/// A single static delegate is handed to AllocFreeSorter, so each sort reuses it.
			/// </summary>
			public static AllocFreeSorter.CompareRef<RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation> CompareRefDelegate = new AllocFreeSorter.CompareRef<RequestConstructibleDistrictPrerequisites.ConstructibleDistrictPrerequisiteEvaluation>(ConstructibleDistrictPrerequisitesTooltipBrick.DistrictMissingOutputComparer.Compare);
		}
	}
}
