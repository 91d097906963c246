/*
 * UI item keyed by a catch-up definition name that binds to, refreshes from and unbinds from
 * catch-up info passed by ref.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
	public interface IEraStarCatchupItem
	{
		StaticString EraStarCatchupDefinitionName { get; }

		void Bind(ref EraStarCatchupInfo eraStarInfo);

		void Unbind();

		void Refresh(ref EraStarCatchupInfo eraStarInfo);
	}
}
