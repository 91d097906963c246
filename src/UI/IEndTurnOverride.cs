/*
 * Describes an end-turn override: its priority, whether it is interactable, ignorable or
 * auto-activated, its icon, tooltip and audio profile, and the action run by Activate.
 */
using Cyrotor.UI;
using Cyrotor.UI.Audio;

namespace Cyrotor.Mercury.UI
{
	public interface IEndTurnOverride
	{
		int Priority { get; }

		bool Interactable { get; }

		bool Ignorable { get; }

		bool AutoActivate { get; }

		UITexture Icon { get; }

		string Tooltip { get; }

		AudioProfile AudioProfile { get; }

		void Activate();
	}
}
