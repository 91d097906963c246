// Stand-in for the game's terrain renderer MapValidation.
namespace Cyrotor.Mercury.Terrain
{
	public class MapValidation : UnityEngine.ScriptableObject
	{
		public virtual void Validate(ref MapValidationContext context)
		{
		}

		public virtual bool CanFix => default;
		public virtual void OnGUI(ref MapValidationContext context)
		{
		}

		public virtual void Fix(ref MapValidationContext context)
		{
		}

		public virtual void Focus(ref MapValidationContext context)
		{
		}

		public virtual void ShowMapFeedback(ref MapValidationContext context)
		{
		}
	}
}
