using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Data.GameOptions;

namespace Cyrotor.Mercury.Options
{
	/// <summary>
	/// IsValueResolved tells whether a random option has been given its value.
	/// </summary>
	public interface IGameOption : IOption<GameOptionDefinition>
	{
		bool CanBeRandomized { get; }

		bool IsRandom { get; }

		OptionState RandomState { get; }

		int RandomStateIndex { get; }

		bool IsValueResolved { get; }

		/// <summary>
		/// The state that a preset falls back to when its own value is not available.
		/// </summary>
		OptionState PresetFallbackState { get; }

		/// <summary>
		/// Returns the state at the given index of the option's states.
		/// </summary>
		OptionState GetState(int index);

		/// <summary>
		/// Tells whether the option itself is visible, hidden or disabled.
		/// </summary>
		OptionVisibilityState GetOptionVisibility();

		/// <summary>
		/// Tells whether the state at the given index is visible, hidden or disabled.
		/// </summary>
		OptionVisibilityState GetStateVisibility(int index);
	}
}
