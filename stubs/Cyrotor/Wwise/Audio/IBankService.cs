// Stand-in for the audio layer's sound-bank loading service.
namespace Cyrotor.Wwise.Audio
{
	public interface IBankService : Cyrotor.Framework.IService
	{
		void LoadBank(AudioBank audioBank);

		AsyncOperation LoadBankAsync(AudioBank audioBank);

		void UnloadBank(AudioBank audioBank);
	}
}
