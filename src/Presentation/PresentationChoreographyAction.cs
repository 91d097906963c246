namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using UnityEngine;

	/// <summary>
	/// Base class for the choreography actions. It tracks status, timing and a fail-safe lifetime
	/// for each action.
	/// </summary>
	public abstract class PresentationChoreographyAction
	{
		/// <summary>
		/// Either the user preference or the auto-test preference makes a timeout end the action
		/// without an error log.
		/// </summary>
		public static bool EndActionOnFailSafeLifeTime { get { return Cyrotor.Mercury.MercuryPreferences.EndActionOnFailSafeLifeTime || Cyrotor.Mercury.MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime; } }
		public static bool VerboseLog { get { return false; } }

		public const float PawnActionFailSafeLifeTime = 15; // If 0: disable the time out and can be a breaking bug
		public const float UnitActionFailSafeLifeTime = 30; // If 0: disable the time out and can be a breaking bug
		public static float PawnActionMaxLifeTime = 0; // Debug only for recording the current averages
		public static float UnitActionMaxLifeTime = 0; // Debug only for recording the current averages

		public System.Action UponCompletion; // completion function call

		protected PresentationBattle battle;
		
		protected ActionScope actionScope;
		protected ActionStatus actionStatus;

		protected float creationTime;
		protected float startTime;
		protected float lifetime;
		protected int startFrame;
		protected bool hasTimedOut;

		protected bool blockingAction;
		protected PresentationChoreographyActionParameters parameters;

		public ActionScope ActionScope { get { return actionScope; } }
		public ActionStatus ActionStatus { get { return actionStatus; } }
		public float CreationTime{ get{ return creationTime; } }
		public float StartTime { get { return startTime; } }
		public float Lifetime { get { return lifetime; } }
		public bool IsBlockingAction { get { return blockingAction; } }
		public PresentationChoreographyActionParameters Parameters { get { return parameters; } }

		/// <summary>
		/// The choreography controller of the running presentation, which the actions create their
		/// sub-actions, pairings and kills through.
		/// </summary>
		protected static PresentationChoreographyController PresentationChoreographyController { get { return Presentation.PresentationChoreographyController; } }

		/// <summary>
		/// The creation time uses real time, so it ignores the time scale; lifetime uses scaled
		/// time.
		/// </summary>
		protected void Initialize(ActionScope actionScope, PresentationBattle battle, bool blockingAction = true)
		{
			this.actionStatus = ActionStatus.Created;
			this.actionScope = actionScope;
			this.battle = battle;
			this.blockingAction = blockingAction;
			this.creationTime = Time.realtimeSinceStartup;
		}

		protected virtual void SetParameters(PresentationChoreographyActionParameters actionParameters)
		{
			this.parameters = actionParameters;
		}
		
		protected void Start()
		{
			this.actionStatus = ActionStatus.Running;
			this.startTime = Time.realtimeSinceStartup;
			this.startFrame = Time.frameCount;
		}

		protected void Update()
		{
			if (actionStatus == ActionStatus.Running)
			{
				// Time are updated with the choreography timescale,
				// Note that the battle timescale is already applied by Update(Time.time) which is also based on Time.timescale.
				lifetime += Time.deltaTime * battle.GetChoreographyTimescale();
			}
		}

		protected void OnEnd()
		{
			actionStatus = ActionStatus.Ended;
			// Runs after the status is set to Ended, so the callback already sees the action as
			// ended.
			this.UponCompletion?.Invoke();
		}
	}
}
