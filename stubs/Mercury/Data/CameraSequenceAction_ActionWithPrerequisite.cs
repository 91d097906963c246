// Stand-in for the game's data CameraSequenceAction_ActionWithPrerequisite.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_ActionWithPrerequisite : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		[System.Flags]
		public enum ActionPrerequisites
		{
			None = 0,
			EraStar_Culture = 1,
			EraStar_Diplomacy = 2,
			EraStar_Domination = 4,
			EraStar_Money = 8,
			EraStar_Monument = 16,
			EraStar_None = 32,
			EraStar_Power = 64,
			EraStar_Science = 128,
			HasAllieDuringLongTime = 256,
			HasAverageLowPolluion = 512,
			HasBuiltWonder = 1024,
			HasFinishedSpaceRace = 2048,
			HasGoneAtWarDuringLongTime = 4096,
			IsLastPolluter = 8192,
			Rank_1 = 16384,
			Rank_2_3 = 32768,
			Rank_X_X_X_4 = 65536,
			ReligionLeader = 131072,
		}

		public Cyrotor.Mercury.Data.CameraSequenceAction Action;
		public Cyrotor.Mercury.Data.CameraSequenceAction_ActionWithPrerequisite.ActionPrerequisites ActionPrerequisite;
		public string NarratorEntryName;
	}
}
