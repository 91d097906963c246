/*
 * Supplies a gameplay orientation with header text, hint text and a title-visibility flag, all
 * read-only.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IGameplayOrientationHintProvider
	{
		GameplayOrientation GameplayOrientation { get; }

		string Header { get; }

		bool IsTitleVisible { get; }

		string Hint { get; }
	}
}
