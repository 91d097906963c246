/*
 * UI item keyed by an era star definition name that binds, refreshes and unbinds against era star
 * info passed by ref.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
	public interface IEraStarItem
	{
		StaticString EraStarDefinitionName { get; }

		void Bind(ref EraStarInfo eraStarInfo);

		void Unbind();

		void Refresh(ref EraStarInfo eraStarInfo);
	}
}
