/*
 * Service contract for avatars addressed by AvatarId. It covers creation from a summary or from a
 * seed, destruction, and depictions looked up by theater name. It also sets costume affinities,
 * answers personality and gender queries, and gets, forces or validates summaries, which pass by
 * ref.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Terrain.Avatar;

namespace Cyrotor.Mercury.Avatar
{
	public interface IAvatarService : IService
	{
		AvatarDepictionDirector DepictionDirector { get; }

		string DiplomacyTheaterName { get; }

		string OutgameTheaterName { get; }

		AvatarId CreateAvatar(string name, AvatarSummary avatarSummary, bool isOutGame = true);

		AvatarId CreateRandomAvatar(string name, int seed, bool isOutGame = true);

		/// <summary>
		/// The id passes by ref, so the implementation can change the caller's variable.
		/// </summary>
		void DestroyAvatar(ref AvatarId avatarId);

		AvatarDepiction GetOrCreateAvatarDepiction(AvatarId id, string theaterName);

		void SetCurrentCostumeAffinity(AvatarId id, StaticString costumeAffinityName, bool isLocalPlayer);

		void SetCostumeAffinityOverride(AvatarId id, StaticString costumeAffinityName);

		AvatarPersonalityDefinition GetPersonality(AvatarId id);

		Gender GetGender(AvatarId id);

		void GetRandomAvatarSummary(int seed, ref AvatarSummary avatarSummary);

		void GetAvatarSummary(AvatarId avatarId, ref AvatarSummary avatarSummary);

		void ForceAvatarSummaryTo(AvatarId avatarId, ref AvatarSummary avatarSummary);

		bool IsSummaryValid(ref AvatarSummary avatarSummary);

		void ForceDefaultAttitude(AvatarId avatarId);

		/// <summary>
		/// The target is spelled out as the Terrain.Avatar type and passes by ref; the source
		/// passes by value.
		/// </summary>
		void FillTerrainAvatarSummary(AvatarSummary avatarSummary, ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary terrainAvatarSummary);
	}

}
