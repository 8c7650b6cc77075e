using UnityEngine;
using System.Collections.Generic;
using SceneExplorer;


/// <summary>
/// This is not a normal MonoBehaviour class.  This is used by the networking layer to handle commands received and send back commands.
/// </summary>

namespace SceneExplorer
{
    public interface ITLGCommandHandler
    {
        void UnRegisterCommands();
        void RegisterCommands();

        /// <summary>
        /// Every call carries its manager, so one handler can answer several connections.
        /// </summary>
        void ReceiveCommand(ITLGNetworkManager manager, Command receiveCommand);

        void SendCommand(ITLGNetworkManager manager, Command receiveCommand);

        Command GetCommandToSend(ITLGNetworkManager manager, string uid);

        /// <summary>
        /// ClientDetails is nested in ExampleCommandHandlerCommon, so every implementer depends on
        /// that class.
        /// </summary>
        List<ExampleCommandHandlerCommon.ClientDetails> GetClients();
    }
}
