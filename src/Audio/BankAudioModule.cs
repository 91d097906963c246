/*
 * Loads the sound banks listed in a serialized array when the module loads, and unloads them on
 * release. Load first waits frame by frame for the bank service, and Release uses that same
 * service, so Release expects Load to have run. Each descriptor counts its loads and unloads.
 */
namespace Cyrotor.Mercury.Audio
{
    using Cyrotor;
    using Framework;
    using Wwise.Audio;
    using System;
    using System.Collections;
    using UnityEngine;

    public class BankAudioModule : AudioModule
    {
        /// <summary>
        /// Inspector-set entry; null entries or entries without a bank are skipped on both load and
        /// unload.
        /// </summary>
        [Serializable]
        public class AudioBankDescriptor
        {
            [SerializeField]
            public AudioBank AudioBank;
            [SerializeField]
            public int ReferenceCount;
            [SerializeField]
            public bool LoadAsync;
        }

        [SerializeField]
        private AudioBankDescriptor[] banks;

        private IBankService bankService;
        
        protected override IEnumerator Load(IAudioService audioService)
        {
            // Yields one frame at a time until the bank service is registered.
            while ((this.bankService = Services.GetService<IBankService>()) == null)
                yield return null;

            LoadBanks(this.banks);
        }

        protected override void Release()
        {
            UnloadBanks(this.banks);
            this.bankService = null;
        }

        private void LoadBanks(AudioBankDescriptor[] banks)
        {
            if (banks == null)
                return;

            for (int i = 0; i < banks.Length; i++)
            {
                AudioBankDescriptor bank = banks[i];
                if (bank == null || bank.AudioBank == null)
                    continue;

                if (bank.LoadAsync)
                    this.bankService.LoadBankAsync(bank.AudioBank).UponCompletion(delegate { bank.ReferenceCount++; });
                else
                {
                    this.bankService.LoadBank(bank.AudioBank);
                    bank.ReferenceCount++;
                }
            }
        }

        private void UnloadBanks(AudioBankDescriptor[] banks)
        {
            if (banks == null)
                return;

            for (int i = 0; i < banks.Length; i++)
            {
                if (banks[i] == null || banks[i].AudioBank == null)
                    continue;

                this.bankService.UnloadBank(banks[i].AudioBank);
                // Each unload lowers the count by one, matching the increment made for each load.
                banks[i].ReferenceCount--;
            }
        }
    }
}
