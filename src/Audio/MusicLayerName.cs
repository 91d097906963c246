/*
 * Music layers with explicit values, listed from 5 down to OutGame at 0.
 */
namespace Cyrotor.Mercury.Audio
{
	public enum MusicLayerName
	{
		EndGameResign = 5,
		EndGamePodium = 4,
		EndGameCameraSequence = 3,
		Battle = 2,
		Ambiance = 1,
		OutGame = 0
	}
}
