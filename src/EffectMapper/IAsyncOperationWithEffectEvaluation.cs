/*
 * Exposes one read-only EffectEvaluation property.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public interface IAsyncOperationWithEffectEvaluation
	{
		EffectEvaluation EffectEvaluation { get; }
	}
}
