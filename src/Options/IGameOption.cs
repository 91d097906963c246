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
	}
}
