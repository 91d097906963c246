/*
 * A test panel, visible from the start, that plays UI FX on demand. Load finds the first child
 * UIButton and subscribes to its left click. Each click makes sure the referenced UIFxDefinition
 * is resolved and loaded, then starts FX on every stamped UIFxRenderer found through
 * UIStampsManager. Without a definition, each renderer starts its default FX.
 */
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI.UIFx
{
  public class UIFxTesterPanel : UIPanel
  {
    [SerializeField]
    [DatatableElementReference(typeof (UIFxDefinition))]
    private DatatableElementReference uiFxDefinitionReference;
    [NonSerialized]
    private UIButton sourceButton;
    [NonSerialized]
    private UIFxDefinition uiFxDefinition;
    /// <summary>
    /// A reused buffer for stamp lookups, cleared after each click.
    /// </summary>
    [NonSerialized]
    private List<UIComponent> stampResearchResult = new List<UIComponent>();

    protected override bool InitialVisibility => true;

    protected override void Load()
    {
      // Only the first UIButton among the children is used, and it is loaded before base.Load.
      this.sourceButton = this.transform.GetComponentInChildren<UIButton>();
      this.sourceButton?.LoadIfNecessary();
      base.Load();
      if (!((UnityEngine.Object) this.sourceButton != (UnityEngine.Object) null))
        return;
      this.sourceButton.LeftClick += new Action<IUIButton>(this.SourceButton_LeftClick);
    }

    protected override void Unload()
    {
      if ((UnityEngine.Object) this.sourceButton != (UnityEngine.Object) null)
        this.sourceButton.LeftClick -= new Action<IUIButton>(this.SourceButton_LeftClick);
      base.Unload();
    }

    private void SourceButton_LeftClick(IUIButton source)
    {
      Diagnostics.Log("SourceButton_LeftClick");
      this.InitializeUIFxDefinitionIFN();
      UIStampsManager.Instance.FindStamps(UIFxRenderer.KeyGuid, ref this.stampResearchResult);
      for (int index = 0; index < this.stampResearchResult.Count; ++index)
      {
        if (this.stampResearchResult[index] is UIFxRenderer uiComponent)
        {
          if ((UnityEngine.Object) this.uiFxDefinition != (UnityEngine.Object) null)
          {
            // For this evolve option the FX start at the clicked button's position with an extra
            // flag set; otherwise each starts at its own renderer's position.
            if (this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.UIFxInstanceParam_Last_LifeBegin)
              uiComponent.StartUIFx(this.uiFxDefinition, (Vector2) source.GetUITransform().GlobalPosition, true);
            else
              uiComponent.StartUIFx(this.uiFxDefinition, (Vector2) uiComponent.UITransform.GlobalPosition);
          }
          else
            uiComponent.StartUIFx();
        }
      }
      this.stampResearchResult.Clear();
    }

    private void InitializeUIFxDefinitionIFN()
    {
      // The definition is fetched again when none is cached or when the reference's serialized
      // name no longer equals its element name. Static strings are initialized before the lookup.
      if (!string.IsNullOrEmpty(this.uiFxDefinitionReference.XmlSerializableElementName) && ((UnityEngine.Object) this.uiFxDefinition == (UnityEngine.Object) null || this.uiFxDefinitionReference.XmlSerializableElementName != this.uiFxDefinitionReference.ElementName.ToString()))
      {
        this.uiFxDefinitionReference.InitializeStaticStrings();
        this.uiFxDefinition = this.uiFxDefinitionReference.GetDatatableElement<UIFxDefinition>();
      }
      if (!((UnityEngine.Object) this.uiFxDefinition != (UnityEngine.Object) null) || this.uiFxDefinition.Loaded)
        return;
      // The FX manager of render context 0 is used.
      if (RenderContextAccess.GetInstance<IFxManager>(0) is IFxManager instance)
      {
        this.uiFxDefinition.LoadIFN(instance, FxEvolverMaterial.NextDoublonAvoidanceIndex());
        if (this.uiFxDefinition.Loaded)
          return;
        // After a failed load, the counter that enables dependency warnings, as checked in
        // UIFxRenderingManager, is raised for one retry and then restored, so the retry runs with
        // those warnings enabled.
        ++RenderContextAccess.WarnAboutFailedDependencies;
        this.uiFxDefinition.LoadIFN(instance, FxEvolverMaterial.NextDoublonAvoidanceIndex());
        --RenderContextAccess.WarnAboutFailedDependencies;
      }
      else
        Diagnostics.LogWarning("Unable to access FxManager");
    }
  }
}
