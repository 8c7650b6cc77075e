/*
 * Declares the contracts for the networking layer. A logic object runs the connect, per-update and
 * disconnect steps for one manager, given the full manager list and an endpoint, and reports the
 * connect and disconnect outcomes through success and failure callbacks. Each manager exposes its
 * panel, command handler, connection state and mode, and can host, join or leave an endpoint.
 */
using UnityEngine;
using System.Collections.Generic;
using SceneExplorer;

namespace SceneExplorer
{
    public interface ITLGNetworkLogic
    {
        /// <summary>
        /// Only the connect step takes the string-returning function, passed alongside its success
        /// and failure callbacks.
        /// </summary>
        void Connect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, System.Action onSuccess, System.Action onFailure, System.Func<string> unhandedBehaviorResponse);

        void UpdateNetwork(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint);

        void Disconnect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, System.Action onSuccess, System.Action onFailure);

    }
    public interface ITLGNetworkManager
    {
        ITLGEditorWindow GetPanel();
        ITLGCommandHandler GetBehavior();
        bool IsConnected();
        FENVODORNetworkConnectionState GetState();
        FENVODORNetworkConnectModes GetMode();
       
        void CreateHost(FENVODORNetworkEndPoint endPoint);
        void ConnectToHost(FENVODORNetworkEndPoint endPoint);
        void Disconnect(FENVODORNetworkEndPoint endPoint);

        string GetConnectionGuid();

    }

    public enum FENVODORNetworkConnectModes
    {
        None,
        Master,
        Client,
    }


    public enum FENVODORNetworkConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        ConnectFailed,
        DisconnectFailed,
    }
}
