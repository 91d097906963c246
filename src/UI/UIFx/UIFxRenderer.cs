/*
 * Hosts a UI particle effect inside a UI renderer. In play mode it creates a UIFxParticleShooter
 * on load, then forwards starts, stops, position changes and resolution changes to it. During
 * Render it retries loading the shooter and draws it inside a command submission. The effect
 * definition comes from a serialized datatable reference, resolved lazily and resolved again when
 * the reference name changes.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.UI.UIFx
{
    public class UIFxRenderer : UIRenderer, IUIResolutionDependent
    {
        /// <summary>
        /// The stamp under which the effect renderers are found (the tester panel starts every
        /// effect that carries it).
        /// </summary>
        public static readonly StaticString KeyGuid = new StaticString("UIFxRenderer");

        /// <summary>
        /// Definition played by the parameterless StartUIFx; its name can be replaced at runtime.
        /// </summary>
        [SerializeField]
        [DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference uiFxDefinitionReference;

        [NonSerialized]
        private UIFxParticleShooter       uiFxParticleShooter;

        [NonSerialized]
        private UIFxDefinition            uiFxDefinition;

        public DatatableElementReference UIFxDefinitionReference => this.uiFxDefinitionReference;
        /// <summary>
        /// -1 when there is no shooter or no renderer reserved.
        /// </summary>
        public int RendererIndex => this.uiFxParticleShooter != null ? this.uiFxParticleShooter.RendererIndex : -1;


        /// <summary>
        /// Only the name changes. The next StartUIFx resolves the definition again because the name
        /// then differs from ElementName.
        /// </summary>
        public void SetUIFxDefinitionReference(string uiFxDefinitionName)
        {
            this.uiFxDefinitionReference.XmlSerializableElementName = uiFxDefinitionName;
        }

        public void SetUIFxDefinitionReference(ref DatatableElementReference uiFxDefinitionReference)
        {
            this.uiFxDefinitionReference = uiFxDefinitionReference;
        }

        /// <summary>
        /// Plays the serialized definition at the transform's global position with add false, so
        /// the primary evolver is restarted.
        /// </summary>
        public void StartUIFx()
        {
            if (this.Loaded == false || this.uiFxParticleShooter == null)
            {
                return;
            }

            this.InitializeUIFxDefinitionIFN();

            if (this.uiFxDefinition != null)
            {
                this.uiFxParticleShooter.StartUIFx(this.uiFxDefinition, this.UITransform.GlobalPosition, add:false);
            }
        }

        /// <summary>
        /// A null definition is ignored; add true lets effects overlap on extra evolvers.
        /// </summary>
        public void StartUIFx(UIFxDefinition definition, Vector2 globalPosition, bool add = false)
        {
            if (this.Loaded == false || this.uiFxParticleShooter == null)
            {
                return;
            }

            if (definition != null)
            {
                this.uiFxParticleShooter.StartUIFx(definition, globalPosition, add);
            }
        }
        public void StopUIFx()
        {
            if (this.Loaded == false || this.uiFxParticleShooter == null)
            {
                return;
            }

            this.uiFxParticleShooter.StopUIFx();
        }

        public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            if (this.Loaded && this.uiFxParticleShooter != null)
            {
                this.uiFxParticleShooter.OnResolutionChanged();
            }
        }

        protected sealed override void OnTransformGlobalPositionChanged()
        {
            if (this.Loaded && this.uiFxParticleShooter != null)
            {
                this.uiFxParticleShooter.Position = this.UITransform.GlobalPosition;
            }
        }

        /// <summary>
        /// The shooter exists only in play mode. If its dependencies are not ready yet, Render
        /// retries the load. Setting Position also works before load, because the value is stored
        /// and converted when LoadIFN runs.
        /// </summary>
        protected override void Load()
        {
            base.Load();

            InitializeUIFxDefinitionIFN();
            if (UnityEngine.Application.isPlaying)
            {
                this.uiFxParticleShooter = new UIFxParticleShooter(this);
                if (this.uiFxParticleShooter.DependenciesResolved())
                {
                    this.uiFxParticleShooter.LoadIFN();
                }
                this.uiFxParticleShooter.Position = this.UITransform.GlobalPosition;
            }
        }

        protected override void Unload()
        {
            this.uiFxParticleShooter?.UnloadIFN();
            this.uiFxParticleShooter = null;

            base.Unload();
        }


        protected override void Render(UIPrimitiveDrawer drawer)
        {
            // Retries loading on each render until all dependencies resolve.
            if (this.uiFxParticleShooter != null && this.uiFxParticleShooter.Loaded == false && this.uiFxParticleShooter.DependenciesResolved())
            {
                this.uiFxParticleShooter.LoadIFN();
            }

            if (this.uiFxParticleShooter != null && this.uiFxParticleShooter.Loaded)
            {
                CommandBuffer commandBuffer = drawer.BeginCommandSubmission();
                drawer.UpdateUifxMask();
                this.uiFxParticleShooter.Render(commandBuffer);
                drawer.EndCommandSubmission();
            }
        }

        /// <summary>
        /// Skips an empty name. It resolves again when nothing is cached or when the serialized
        /// name differs from the resolved ElementName.
        /// </summary>
        private void InitializeUIFxDefinitionIFN()
        {
            if (string.IsNullOrEmpty(this.uiFxDefinitionReference.XmlSerializableElementName) == false)
            {
                if (this.uiFxDefinition == null || this.uiFxDefinitionReference.XmlSerializableElementName != this.uiFxDefinitionReference.ElementName.ToString())
                {
                    this.uiFxDefinitionReference.InitializeStaticStrings();
                    this.uiFxDefinition = this.uiFxDefinitionReference.GetDatatableElement<UIFxDefinition>();
                }
            }
        }
    }
}
