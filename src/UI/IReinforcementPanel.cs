/*
 * Exposes the UI transform that holds a reinforcement panel's content.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IReinforcementPanel
	{
		UITransform ContentTransform { get; }
	}
}
