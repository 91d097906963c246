/*
 * Lists ten phoneme groups with Rest last; as declared, their underlying values run from 0 to 9.
 */
namespace IxlaVio.Lipsync
{
	public enum Phoneme
	{
		AI,
		E,
		U,
		O,
		CDGKNRSThYZ,
		FV,
		L,
		MBP,
		WQ,
		Rest
	}
}
