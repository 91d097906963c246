// Stand-in for the framework's simulation controller; this client holds no simulation of its own.
namespace Cyrotor.Framework.Simulation
{
	public static class SimulationController
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsCompiled { get; private set; }

		public static void Initialize()
		{
			SimulationController.IsInitialized = true;
		}

		public static void Compile()
		{
			SimulationController.IsCompiled = true;
		}

		public static void Release()
		{
			SimulationController.IsCompiled = false;
			SimulationController.IsInitialized = false;
		}
	}
}
