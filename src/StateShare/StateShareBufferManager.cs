/*
 * During service binding, registers itself and then polls each frame until the state-share
 * transaction service is available. If that service reports a startup buffer, it keeps the buffer
 * and unpacks a StateShareHeader from offset 0. If unpacking throws, it clears both cached values,
 * tells the transaction service to invalidate its buffer, and logs the exception. The two getters
 * return whatever is cached, which is null before binding reaches that point, after a failed
 * unpack, or after ClearStartupData.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.StateShare;
using Cyrotor.IO;

namespace Cyrotor.Mercury.StateShare
{
    public class StateShareBufferManager : Manager, IStateShareBufferManagerService, IService
    {
        public const string DefaultBufferPath = "";

        private StateShareHeader sharedStateHeader;
        private byte[] startupBuffer;

        public StateShareHeader GetStateShareHeader()
        {
            return sharedStateHeader;
        }

        public byte[] GetStartupBuffer()
        {
            return startupBuffer;
        }

        public void ClearStartupData()
        {
            sharedStateHeader = null;
            startupBuffer = null;
        }

        protected override IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();

            Services.AddService<IStateShareBufferManagerService>(this);

            // The transaction service may bind after this manager, so the lookup is retried after
            // each yielded frame. Binding does not go past this loop until the service appears.
            IStateShareTransactionService stateShareTransactionService = Services.GetService<IStateShareTransactionService>();
            while (stateShareTransactionService == null)
            {
                yield return null;
                stateShareTransactionService = Services.GetService<IStateShareTransactionService>();
            }

            // With no startup buffer, both cached fields stay null.
            if (stateShareTransactionService.HasStartupBuffer == false)
                yield break;

            this.startupBuffer = stateShareTransactionService.GetStartupBuffer();
            try
            {
                // The header is read from the start of the buffer, at offset 0.
                BinaryMemoryStream stream = new(this.startupBuffer);
                this.sharedStateHeader = new StateShareHeader();
                this.sharedStateHeader.Unpack(stream, 0);
            }
            catch (Exception exception)
            {
                // On a failed unpack, the buffer is dropped here and invalidated at its source, so
                // neither side keeps data that could not be read.
                this.ClearStartupData();
                stateShareTransactionService.InvalidateStartupBuffer();
                Cyrotor.Diagnostics.LogException(exception);
            }
        }
    }
}
