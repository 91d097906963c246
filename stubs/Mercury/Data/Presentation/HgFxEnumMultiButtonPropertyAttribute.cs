// Stand-in for the game's data HgFxEnumMultiButtonPropertyAttribute.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class HgFxEnumMultiButtonPropertyAttribute : System.Attribute
	{
		public enum BehaviourEnum
		{
			None = 0,
			SwitchAndSetField = 1,
			Switch = 2,
		}

		public HgFxEnumMultiButtonPropertyAttribute(System.Type enumType, BehaviourEnum behaviour)
		{
			this.EnumType = enumType;
			this.Behaviour = behaviour;
		}

		public System.Type EnumType { get; }

		public BehaviourEnum Behaviour { get; }
	}
}
