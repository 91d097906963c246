using Cyrotor.AI.Heuristics;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	/// <summary>
	/// Defines the base component for any audio scale components.
	/// </summary>
	public abstract class AudioScaleComponent : Cyrotor.Framework.Behaviour
	{
		/// <summary>
		/// Defines the audio entity reference.
		/// </summary>
		protected AudioEntity audioEntity;
		/// <summary>
		/// Defines the audio scale service reference.
		/// </summary>
		protected IAudioScaleService audioScaleService;

		/// <summary>
		/// <see cref="M:UnityEngine.MonoBehaviour.Awake"/>
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// The AudioEntity may be absent; masters then register with an invalid GUID, while
			// slaves need it.
			this.audioEntity = base.GetComponent<AudioEntity>();
		}

		/// <summary>
		/// <see cref="M:UnityEngine.MonoBehaviour.OnEnable"/>
		/// </summary>
		protected virtual void OnEnable()
		{
			// The service is fetched again on each enable and cleared on disable, so a disabled
			// component holds no reference to it.
			this.audioScaleService = Services.GetService<IAudioScaleService>();
			if (this.audioScaleService == null)
			{
				throw new MissingServiceException(typeof(IAudioScaleService));
			}
		}

		/// <summary>
		/// <see cref="M:UnityEngine.MonoBehaviour.OnDisable"/>
		/// </summary>
		protected virtual void OnDisable()
		{
			this.audioScaleService = null;
		}
	}

	/// <summary>
	/// Defines a component implementing an audio score master.
	/// </summary>
	public abstract class AudioScaleMaster<TContext> : AudioScaleComponent
		where TContext : MonoBehaviour
	{
		/// <summary>
		/// Defines the unity context pointed by this audio scale.
		/// </summary>
		protected TContext context;

		/// <summary>
		/// Defines the unity context's transform pointed by this audio scale.
		/// </summary>
		protected Transform contextTransform;

		/// <summary>
		/// Defines the audio entity GUID tied to this audio master.
		/// </summary>
		private AudioEntityGUID guid;

		/// <summary>
		/// Defines an abstract method forcing the fire to define an heuristic to score the likelihood a unity object to gain an higher or lower bracket index.
		/// </summary>
		protected abstract HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext);

		/// <summary>
		/// Registers the tracked context as a master for bracket computation.
		/// </summary>
		protected void Register(MonoBehaviour context)
		{
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}

			// When there is no AudioEntity, the manager receives AudioEntityGUID.Invalid and adds
			// no entity to the group.
			this.guid = this.audioEntity != null ? this.audioEntity.AudioEntityGUID : AudioEntityGUID.Invalid;
			// this.GetType() is the grouping key, so every concrete master class gets its own list
			// of groups.
			this.audioScaleService.RegisterAudioScaleMaster(this.guid, context, ComputeAudioScore, this.GetType());
		}

		/// <summary>
		/// Unregisters the tracked context
		/// </summary>
		protected void Unregister(MonoBehaviour context)
		{
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}

			this.audioScaleService.UnregisterAudioScaleMaster(this.guid, context, this.GetType());
			this.guid = AudioEntityGUID.Invalid;
		}

		/// <summary>
		/// <see cref="Cyrotor.Mercury.Audio.AudioScaleComponent.OnEnable"/>
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			this.context = this.GetComponent<TContext>();
			// contextTransform is cached for score computation, which reads its position on every
			// refresh.
			this.contextTransform = this.context != null ? this.context.transform : null;
			// Register throws when the component lacks its TContext, so the component cannot be
			// enabled without one.
			this.Register(this.context);
		}
		/// <summary>
		/// <see cref="Cyrotor.Mercury.Audio.AudioScaleComponent.OnDisable"/>
		/// </summary>
		protected override void OnDisable()
		{
			// Unregistering happens before the context is cleared, because the context is the
			// dictionary key.
			this.Unregister(this.context);
			this.context = null;
			this.contextTransform = null;
			base.OnDisable();
		}
	}

	/// <summary>
	/// Defines a component implementing an audio score slave.
	/// </summary>
	public abstract class AudioScaleSlave : AudioScaleComponent
	{
		/// <summary>
		/// Registers the tracked context as a slave for bracket computation.
		/// </summary>
		protected void Register(MonoBehaviour context)
		{
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}

			// The master for this context must be registered first, otherwise only an error is
			// logged. Enable order therefore matters when master and slave share an object.
			this.audioScaleService.RegisterAudioScaleSlave(this.audioEntity.AudioEntityGUID, context);
		}

		/// <summary>
		/// Unregisters the tracked context
		/// </summary>
		protected void Unregister(MonoBehaviour context)
		{
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}

			this.audioScaleService.UnregisterAudioScaleSlave(this.audioEntity.AudioEntityGUID, context);
		}
	}
}
