/*
 * Base class for scenario editor tabs: it tracks whether the tab is started and which empire or
 * animal group is selected. It calls OnEmpireIndexChanged only for real selection changes made
 * while started.
 */
namespace Cyrotor.Mercury.Overlay.Scenario
{
	public abstract class EditorTab
	{
		public abstract string Name { get; }
		public abstract EmpireTypeFlags AllowedEmpireTypeFlags { get; }

		public bool IsStarted
		{
			get;
			private set;
		}

		public virtual void Start()
		{
			this.IsStarted = true;
		}

		public virtual void Stop()
		{
			this.IsStarted = false;
		}

		public virtual void Draw()
		{
		}

		public void SetEmpireIndex(EmpireTypeFlags empireType, int empireIndex, int animalGroupIndex)
		{
			// Setting the same type and indices again is ignored, so subclasses are not restarted
			// needlessly.
			if (empireType == this.currentEmpireType && empireIndex == this.empireIndex && animalGroupIndex == this.animalGroupIndex)
			{
				return;
			}
			this.currentEmpireType = empireType;
			this.empireIndex = empireIndex;
			this.animalGroupIndex = animalGroupIndex;
			if (this.IsStarted)
			{
				this.OnEmpireIndexChanged();
			}
		}

		protected virtual void OnEmpireIndexChanged()
		{
		}

		protected EmpireTypeFlags currentEmpireType;
		/// <summary>
		/// -1 means nothing is selected yet.
		/// </summary>
		protected int empireIndex = -1;
		protected int animalGroupIndex = -1;
	}
}
