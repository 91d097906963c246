/*
 * Service contract for an avatar customization session. StartAvatarCustomization returns an
 * AvatarId, the Change methods each take an index, and there are Save, Revert and Stop calls.
 * Content structs pass by ref, so an implementation fills or reads the caller's struct in place.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Terrain.Avatar;

namespace Cyrotor.Mercury.Avatar
{
	public interface IAvatarCustomizationService : IService
	{
		/// <summary>
		/// A ref return, so callers can read and change the stored struct without copying it.
		/// </summary>
		ref AvatarManager.AvailableAvatarElements AvatarAvailableElements { get; }

		void FillAvatarContent(ref AvatarManager.AvatarContent content);

		AvatarId StartAvatarCustomization();

		void StopAvatarCustomization();

		void SaveChanges();

		void RevertChanges(ref AvatarManager.AvatarContent content);

		void ApplyAvatarPreset(AvatarPreset avatarPreset, ref AvatarManager.AvatarContent content);

		void ChangeBody(int bodyIndex);

		void ChangeFragment(int fragmentIndex);

		void ChangeColor(int colorIndex);

		void ChangePersonality(int personalityIndex);

		void ChangeBeardMorph(int beardMorphIndex);

		void ChangeMorph(int morphIndex, DepictionMorph customisationType);

		void ApplyContent(ref AvatarManager.AvatarContent content);
	}

}
