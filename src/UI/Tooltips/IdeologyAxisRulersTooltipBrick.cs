/*
 * Builds a tooltip that previews how a narrative event choice would move each ideological axis.
 * PostLoad creates one ruler per axis definition and binds each ruler to its definition; PreUnload
 * unbinds them. Bind starts an ideology effects request for the current empire and subscribes
 * SpecificUpdate to the tooltip window's update event; Unbind clears the labels and unsubscribes.
 * When the result arrives, BindRequestedData positions each ruler from its current and preview
 * values and writes the lost and new effect texts.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Object = UnityEngine.Object;



namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
public class IdeologyAxisRulersTooltipBrick : AsyncTooltipBrick<NarrativeEventChoiceIdeologyEffectsAsyncOperation>
{
	public override void PostLoad()
	{
		base.PostLoad();
		// The ruler count equals the number of axis definitions. Ruler i is bound to definition i,
		// so the table must yield at least axisCount rulers.
		IdeologicalAxisDefinition[] values = Databases.GetDatabase<IdeologicalAxisDefinition>(true).GetValues();
		this.axisCount = values.Length;
		this.ideologyAxisRulersTable.ReserveChildren(this.axisCount, this.ideologyAxisRulerPrefab.transform, "IdeologicalAxisRuler");
		this.ideologicalAxisRulers = this.ideologyAxisRulersTable.GetComponentsInChildren<IdeologicalAxisRuler>();
		for (int i = 0; i < this.axisCount; i++)
		{
			this.ideologicalAxisRulers[i].Bind(values[i]);
		}
	}

	public override void PreUnload()
	{
		// axisCount is left unchanged here while the ruler array is set to null.
		for (int i = 0; i < this.axisCount; i++)
		{
			this.ideologicalAxisRulers[i].Unbind();
		}
		this.ideologicalAxisRulers = null;
		base.PreUnload();
	}

	public override void OnTooltipShown(string message, object target, object context)
	{
		base.OnTooltipShown(message, target, context);
		// Every ruler's hover state is refreshed each time the tooltip is shown.
		for (int i = 0; i < this.axisCount; i++)
		{
			this.ideologicalAxisRulers[i].RefreshHoverState(false, false, true);
			this.ideologicalAxisRulers[i].RefreshHoverState(true, false, false);
		}
	}

	public override void Unbind()
	{
		this.descriptionLabel.Text = string.Empty;
		this.currentEffectsLabel.Text = string.Empty;
		this.previewEffectsLabel.Text = string.Empty;
		// Removes the handler added in Bind. If the window is missing in both calls, no handler
		// was ever attached.
		MercuryTooltipWindow window = WindowsUtils.GetWindow<MercuryTooltipWindow>();
		if (window != null)
		{
			window.OnSpecificUpdate -= this.SpecificUpdate;
		}
		base.Unbind();
	}

	protected override bool Bind(string message, object target, object context)
	{
		base.Bind(message, target, context);
		INarrativeEventChoiceProvider narrativeEventChoiceProvider = target as INarrativeEventChoiceProvider;
		if (narrativeEventChoiceProvider == null)
		{
			return false;
		}
		this.descriptionLabel.Text = narrativeEventChoiceProvider.Description;
		IEffectMapperService service = Services.GetService<IEffectMapperService>();
		// The request uses the current empire's index, not anything from the target.
		base.TrackAsyncOperation(service.GetNarrativeEventChoiceIdeologyEffectsAsyncOperation(GameUtils.GetCurrentEmpireInfo().EmpireIndex, narrativeEventChoiceProvider.NarrativeEventChoice).UponCompletion(new Action<RequestAsyncOperation>(this.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(this.OnAsyncOperationFailed)));
		MercuryTooltipWindow window = WindowsUtils.GetWindow<MercuryTooltipWindow>();
		if (window != null)
		{
			// Lets the rulers run SpecificUpdate on every tooltip window update while the tooltip
			// is bound.
			window.OnSpecificUpdate += this.SpecificUpdate;
		}
		return true;
	}

	protected override bool BindRequestedData(NarrativeEventChoiceIdeologyEffectsAsyncOperation request)
	{
		this.BindRulers(request.CurrentAxisInfos, request.PreviewAxisInfos);
		this.BindEffects(ref request.LostEffectsEvaluation, ref request.LostCostModifiersEvaluation, ref request.NewEffectsEvaluation, ref request.NewCostModifiersEvaluation);
		return true;
	}

	private void SpecificUpdate()
	{
		for (int i = 0; i < this.axisCount; i++)
		{
			this.ideologicalAxisRulers[i].SpecificUpdate();
		}
	}

	private void BindRulers(IdeologicalAxisInfo[] currentAxisInfos, IdeologicalAxisInfo[] previewAxisInfos)
	{
		for (int i = 0; i < this.axisCount; i++)
		{
			IdeologicalAxisRuler ideologicalAxisRuler = this.ideologicalAxisRulers[i];
			// For each ruler, scans the infos for a matching AxisName. previewAxisInfos is indexed
			// in step with currentAxisInfos, so it must be at least as long. A ruler with no match
			// is left as it was.
			for (int j = currentAxisInfos.Length, k = 0; k < j; k++)
			{
				ref IdeologicalAxisInfo currentAxisInfo = ref currentAxisInfos[k];
				ref IdeologicalAxisInfo previewAxisInfo = ref previewAxisInfos[k];
				if (currentAxisInfo.AxisName == ideologicalAxisRuler.AxisName)
				{
					// An unchanged axis is faded to axisRulerFadeOut and shows only its current
					// value. A changed axis is drawn at full alpha with both values. For example,
					// current 3 and preview 3 gives alpha 0.5 by default, while preview 5 gives
					// alpha 1 and a preview marker.
					if (currentAxisInfo.Value == previewAxisInfo.Value)
					{
						UIMaterialModifierExtension.SetAlpha(ideologicalAxisRuler.MaterialModifier, this.axisRulerFadeOut);
						ideologicalAxisRuler.Refresh(ref currentAxisInfo);
						break;
					}
					UIMaterialModifierExtension.SetAlpha(ideologicalAxisRuler.MaterialModifier, 1f);
					ideologicalAxisRuler.Refresh(ref currentAxisInfo, ref previewAxisInfo);
					break;
				}
			}
		}
	}

	private void BindEffects(ref EffectEvaluation lostEffects, ref LocalizedCostModifierLineCollection lostCostModifiers, ref EffectEvaluation newEffects, ref LocalizedCostModifierLineCollection newCostModifiers)
	{
		// Lost effects and cost modifiers go to the current label; new ones go to the preview
		// label. The shared builder is cleared between the two passes.
		bool hasCurrentEffects = false;
		GameUtils.StringBuilder.Clear();
		lostEffects.BuildEffectsString(GameUtils.StringBuilder);
		lostCostModifiers.BuildCostModifiersString(GameUtils.StringBuilder);
		hasCurrentEffects = (GameUtils.StringBuilder.Length > 0);
		this.currentEffectsLabel.Text = GameUtils.StringBuilder.ToString();
		bool hasPreviewEffects = false;
		GameUtils.StringBuilder.Clear();
		newEffects.BuildEffectsString(GameUtils.StringBuilder);
		newCostModifiers.BuildCostModifiersString(GameUtils.StringBuilder);
		hasPreviewEffects = (GameUtils.StringBuilder.Length > 0);
		this.previewEffectsLabel.Text = GameUtils.StringBuilder.ToString();
		// Both sections are shown or hidden together. If only one side has text, the other shows
		// NoEffectKey. For example, a choice that only adds effects gives NoEffectKey in the
		// current label.
		bool hasAnyEffects = hasCurrentEffects || hasPreviewEffects;
		this.currentEffectsTitleTransform.VisibleSelf = hasAnyEffects;
		this.currentEffectsLabel.UITransform.VisibleSelf = hasAnyEffects;
		this.previewEffectsTitleTransform.VisibleSelf = hasAnyEffects;
		this.previewEffectsLabel.UITransform.VisibleSelf = hasAnyEffects;
		if (hasAnyEffects)
		{
			if (!hasCurrentEffects)
			{
				this.currentEffectsLabel.Text = IdeologyAxisRulersTooltipBrick.NoEffectKey;
			}
			if (!hasPreviewEffects)
			{
				this.previewEffectsLabel.Text = IdeologyAxisRulersTooltipBrick.NoEffectKey;
			}
		}
	}

	[UnityEngine.SerializeField]
	private UILabel descriptionLabel;

	[UnityEngine.SerializeField]
	private UITransform currentEffectsTitleTransform;

	[UnityEngine.SerializeField]
	private UILabel currentEffectsLabel;

	[UnityEngine.SerializeField]
	private UITransform previewEffectsTitleTransform;

	[UnityEngine.SerializeField]
	private UILabel previewEffectsLabel;

	[UnityEngine.SerializeField]
	private UITransform ideologyAxisRulersTable;

	[UnityEngine.SerializeField]
	private IdeologicalAxisRuler ideologyAxisRulerPrefab;

	[UnityEngine.SerializeField]
	[UnityEngine.Range(0f, 1f)]
	private float axisRulerFadeOut = 0.5f;

	private IdeologicalAxisRuler[] ideologicalAxisRulers;

	private StringBuilder stringBuilder = new StringBuilder();

	/// <summary>
	/// Set in PostLoad from the axis database size and used as the loop bound everywhere.
	/// </summary>
	private int axisCount;

	private static readonly string NoEffectKey = "%IdeologyAxisRulersTooltipNoEffect";
}
}
