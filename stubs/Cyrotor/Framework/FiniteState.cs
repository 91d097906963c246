// Stand-in for the framework's finite state.
namespace Cyrotor.Framework
{
	public abstract class FiniteState
	{
		public FiniteStateMachine FiniteStateMachine { get; internal set; }

		public bool IsActive { get; private set; }

		public virtual void Begin(params object[] parameters)
		{
			this.IsActive = true;
		}

		public virtual void Run()
		{
		}

		public virtual void End(bool abort)
		{
			this.IsActive = false;
		}
	}
}
