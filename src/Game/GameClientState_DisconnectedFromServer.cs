/*
 * On entry, hands the client's exit over to the runtime. It fetches the runtime service, throwing
 * MissingServiceException if the service is absent, and posts RuntimeState_OutGame to the
 * runtime's state machine with the same parameters this state received, such as an error popup or
 * rehost parameter.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Game
{
    internal class GameClientState_DisconnectedFromServer : GameClientState
    {
        #region Constructors

        public GameClientState_DisconnectedFromServer(GameClient gameClient) : base(gameClient)
        {
        }

        #endregion

        public override void Begin(params object[] parameters)
        {
            // Base.
            base.Begin(parameters);

            // IRuntimeService.
            IRuntimeService runtimeService = Services.GetService<IRuntimeService>();

            if (runtimeService == null)
            {
                throw new MissingServiceException(typeof(IRuntimeService));
            }

            // Signal game server change.
            runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), parameters);
        }
    }
}
