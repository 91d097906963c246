// Stand-in for the game's data asset base of an animation-event responder.
using System;

namespace Cyrotor.Mercury.Data.World
{
	[Serializable]
	public abstract class Alteration : UnityEngine.ScriptableObject
	{
	}
}
