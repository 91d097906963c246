// Stand-in for the game's data asset base of the animation events of a controller.
using System;

namespace Cyrotor.Mercury.Data.World
{
	[Serializable]
	public class MecanimEventData : UnityEngine.ScriptableObject
	{
	}
}
