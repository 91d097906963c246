#pragma warning disable 660, 661

using UnityEngine;
using Cyrotor.Graphics.Modifiers;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Views;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// This base binds a pin to one TInfo, its pins subset and a config index taken from that
    /// subset's definition.
    /// </summary>
    public abstract class Pin<TInfo>: Pin
    {
        #region Attributes And Properties

        /// <summary>
        /// Returns if the pin is bound to this specific transient information.
        /// Subclasses should define it and decide how to proceed.
        /// </summary>
        public abstract bool IsBoundTo(TInfo presentationInfo);

        /// <summary>
        /// The <see cref="PinsSubset_Old{TInfo}"/> holding this <see cref="Pin"/>.
        /// </summary>
        [System.NonSerialized]
        private PinsSubset_Old<TInfo> pinsSubset;

        /// <summary>
        /// Holds the presentation context this pin is bound to.
        /// </summary>
        private TInfo presentationInfo;

        /// <summary>
        /// Holds the presentation context this pin is bound to.
        /// </summary>
        public TInfo PresentationInfo
        {
            get { return this.presentationInfo; }
            protected set { this.presentationInfo = value; }
        }

        /// <summary>
        /// Direct read/write access of the <see cref="PresentationInfo"/> structure.
        /// </summary>
        public ref TInfo PresentationInfoRef
        {
            // The ref accessor lets a struct TInfo be read or changed in place. The
            // PresentationInfo getter returns a copy for value types.
            get { return ref this.presentationInfo; }
        }

        /// <summary>
        /// The index of the current information in its parent collection.
        /// </summary>
        public int PresentationInfoIndex { get; set; }

        /// <summary>
        /// Is this pin always visible in the foreground? This enables it to be
        /// shown in front of the fog of war. False by default.
        /// </summary>
        public virtual bool AlwaysOnForeground
        {
            get { return false; }
        }
        #endregion

        #region Fields & Properties

        /// <summary>
        /// Holds the index of the current <see cref="PinsConfig"/>.
        /// </summary>
        private int pinsConfigIndex = -1;

        /// <summary>
        /// Gets the associated <see cref="PinsSubsetConfigDefinition"/> hold by our parent <see cref="pinsSubset"/>.
        /// </summary>
        protected PinsSubsetConfigDefinition PinsSubsetConfigDefinition
        {
            // This is null until PostLoad provides the subset and again after PreUnload.
            get { return this.pinsSubset?.PinsSubsetConfigDefinition; }
        }

        /// <summary>
        /// Gets the associated <see cref="PinsConfig"/>.
        /// </summary>
        protected PinsConfig PinsConfig
        {
            get
            {
                PinsSubsetConfigDefinition psconfig = this.PinsSubsetConfigDefinition;

                // A config index of -1 means no config has been assigned yet, and Unbind resets it
                // to -1.
                if (psconfig == null || this.pinsConfigIndex < 0)
                {
                    return null;
                }

                // The index must be within the definition's Configs.
                return psconfig.Configs[this.pinsConfigIndex];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executed after the pin has been hooked up with its <see cref="PinsSubset_Old{TInfo}"/>.
        /// </summary>
        /// <param name="pinsSubset">Associated <see cref="PinsSubset_Old{TInfo}"/>.</param>
        public virtual void PostLoad(PinsSubset_Old<TInfo> pinsSubset)
        {
            this.pinsSubset = pinsSubset;
        }

        /// <summary>
        /// Executed before the pin is unhooked from its <see cref="PinsSubset_Old{TInfo}"/>.
        /// </summary>
        public virtual void PreUnload()
        {
            this.pinsSubset = null;
        }

        /// <summary>
        /// Binds the presentation information to the pin.
        /// </summary>
        /// <param name="presentationInfo">The presentation information to bind.</param>
        public virtual void Bind(TInfo presentationInfo)
        {
            // An info with a zero simulation entity GUID is ignored, and the previous binding
            // remains in place.
            if(presentationInfo is IInfoWithSimulationEntityGUID information && information.SimulationEntityGUID == SimulationEntityGUID.Zero)
                return; 

            this.PresentationInfo = presentationInfo;
        }

        public virtual void Unbind()
        {
            this.PresentationInfo = default(TInfo);
            // Clearing the config index makes the next OnPinsConfigChanged call apply even if it
            // passes the same index as before.
            this.pinsConfigIndex = -1;
        }

        /// <summary>
        /// Updates the presentation information.
        /// </summary>
        /// <param name="info">Holds our updated presentation information.</param>
        public void Refresh(TInfo info)
        {
            // Unlike Bind, there is no zero-GUID check here. The pin refreshes immediately instead
            // of waiting for a dirty pass.
            this.PresentationInfo = info;
            this.RefreshNow();
        }

        /// <summary>
        /// Updates the PinsConfig for this <see cref="Pin{TInfo}"/>.
        /// </summary>
        /// <param name="pinsConfigIndex">The <see cref="PinsConfig"/> index.</param>
        public void OnPinsConfigChanged(int pinsConfigIndex)
        {
            // Passing the same index does not mark the pin dirty, so no refresh follows.
            if (pinsConfigIndex == this.pinsConfigIndex)
            {
                return;
            }

            this.pinsConfigIndex = pinsConfigIndex;
            this.Dirtyfy();
        }

        /// <summary>
        /// Gets the current <typeparamref name="TSubsetConfig"/>.
        /// </summary>
        /// <typeparam name="TSubsetConfig">The type of the returned <see cref="PinsSubsetConfigDefinition"/>.</typeparam>
        /// <returns></returns>
        protected TSubsetConfig GetSubsetConfig<TSubsetConfig>() where TSubsetConfig : PinsSubsetConfigDefinition
        {
            return this.PinsSubsetConfigDefinition as TSubsetConfig;
        }

        /// <summary>
        /// Gets the current <typeparamref name="TPinsConfig"/>.
        /// </summary>
        /// <typeparam name="TPinsConfig">The type of the returned <see cref="PinsConfig"/>.</typeparam>
        protected TPinsConfig GetPinsConfig<TPinsConfig>() where TPinsConfig : PinsConfig
        {
            PinsSubsetConfigDefinition psconfig = this.PinsSubsetConfigDefinition;

            if (psconfig == null || this.pinsConfigIndex < 0)
            {
                // The result is null when there is no subset or config index, and also when the
                // config is of another type.
                return default(TPinsConfig);
            }

            return psconfig.Configs[this.pinsConfigIndex] as TPinsConfig;
        }

        #endregion
    }
}
