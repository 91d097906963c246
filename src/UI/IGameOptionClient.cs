/*
 * Receives a new string value for the given game option.
 */
using Cyrotor.Mercury.Options;

namespace Cyrotor.Mercury.UI
{
	public interface IGameOptionClient
	{
		void SetGameOption(IGameOption gameOption, string newValue);
	}
}
