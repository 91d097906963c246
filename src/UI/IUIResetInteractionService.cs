/*
 * Service that takes IResetInteraction entries through Add and Remove, and resets all interactions
 * through one enumerator.
 */
using System.Collections;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI
{
	public interface IUIResetInteractionService : IService
	{
		void Add(IResetInteraction resetInteraction);

		void Remove(IResetInteraction resetInteraction);

		IEnumerator ResetAllInteractions();
	}
}
