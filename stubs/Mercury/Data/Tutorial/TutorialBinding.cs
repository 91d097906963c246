// Stand-in for the game's data TutorialBinding.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct TutorialBinding
	{
		public enum Type
		{
			None = 0,
			Action = 1,
			KeyCode = 2,
		}

		public Cyrotor.Mercury.Data.InputAction Action;
		public Type BindingType;
		public UnityEngine.KeyCode KeyCode;
	}
}
