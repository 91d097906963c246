/*
 * Service contract that declares a single AfterDatabaseLoaded call.
 */
using Cyrotor.Framework;

namespace Cyrotor.Mercury.EffectMapper
{
	public interface IEffectMapperControlService : IService
	{
		void AfterDatabaseLoaded();
	}
}
