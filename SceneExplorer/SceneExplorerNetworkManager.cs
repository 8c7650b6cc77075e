/*
 * Holds one panel's network connection: its mode, state, end point and command handler. Setup,
 * teardown and polling are routed through the static SDK. CreateHost and ConnectToHost first
 * switch the SDK to host or client logic, then install the matching handler before connecting.
 * After that, connection state changes only through the callbacks the logic fires. UpdateNetwork
 * must be called regularly, because it runs one deferred handler and, for a client, advances the
 * HTTP polling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneExplorer
{
    // This will live for the life of the program, but will be created and destroyed on host/connection
    public class SceneExplorerNetworkManager : ITLGNetworkManager
    {
        // Internal variables
        ITLGEditorWindow m_panel;
        public ITLGEditorWindow GetPanel() { return m_panel; }

        #region ITLGNetworkManager

        public Action OnConnect;
        public Action<Exception> OnConnectFailed;
        public Action OnDisconnect;
        public Action<string> OnNetworkError;

        // Network variables
        internal FENVODORNetworkEndPoint m_endPoint;				// Network address/port of Host machine (us if we are the Host)
        private ITLGCommandHandler m_commandHandler;		// Behavior logic to use
        internal FENVODORNetworkConnectModes m_mode;				// Network Mode - We are a Host or a Client
        internal FENVODORNetworkConnectionState m_state;			// Network Connection State
        List<KeyValuePair<Action<Command>, Command>> m_deferMainAction = new List<KeyValuePair<Action<Command>, Command>>();

        public SceneExplorerNetworkManager(ITLGEditorWindow panel) { m_panel = panel; }
        /// <summary>
        /// Null until CreateHost or ConnectToHost has run.
        /// </summary>
        public ITLGCommandHandler GetBehavior() { return m_commandHandler; }
        public FENVODORNetworkEndPoint GetEndPoint() { return m_endPoint; }

        // Simple getters
        public bool IsConnected() { return m_state == FENVODORNetworkConnectionState.Connected; }
        public bool IsConnecting() { return m_state == FENVODORNetworkConnectionState.Connecting; }
        public FENVODORNetworkConnectionState GetState() { return m_state; }
        public FENVODORNetworkConnectModes GetMode() { return m_mode; }

        // Simple network commands
        public void CreateHost(FENVODORNetworkEndPoint endPoint)
        {
            FENVODORNetworkSDK.ConfigureHost();
            m_endPoint = endPoint;
            m_commandHandler = new SceneExplorerCommandHandlerHost(this);
            m_mode = FENVODORNetworkConnectModes.Master;
            // The host logic calls back during this call, so the state is Connected or
            // ConnectFailed by the time it returns.
            FENVODORNetworkSDK.HostServer(this, endPoint, CreateHost_OnSuccess, CreateHost_OnFailure);
        }
        private void CreateHost_OnSuccess()
        {
            Debug.Log("CreateHost_OnSuccess");
            m_state = FENVODORNetworkConnectionState.Connected;
        }
        private void CreateHost_OnFailure()
        {
            Debug.LogError("CreateHost_OnFailure");
            m_state = FENVODORNetworkConnectionState.ConnectFailed;
        }

        public void ConnectToHost(FENVODORNetworkEndPoint endPoint)
        {
            FENVODORNetworkSDK.ConfigureClient();
            m_endPoint = endPoint;
            // Stays Connecting until the client's first completed reply arrives in a later
            // UpdateNetwork. Errors before any reply leave it Connecting, because the client
            // reports failure only after a success.
            m_state = FENVODORNetworkConnectionState.Connecting;
            m_commandHandler = new SceneExplorerCommandHandlerClient(this);
            m_mode = FENVODORNetworkConnectModes.Client;
            FENVODORNetworkSDK.JoinServer(this, endPoint, JoinServer_OnSuccess, JoinServer_OnFailure);
        }
        private void JoinServer_OnSuccess()
        {
            m_state = FENVODORNetworkConnectionState.Connected;
        }
        private void JoinServer_OnFailure()
        {
            m_state = FENVODORNetworkConnectionState.ConnectFailed;
        }

        public string GetConnectionGuid()
        {
            // Used as the URL path prefix by both sides. A panel guid of abc gives "/abc_".
            return string.Format("/{0}_", GetPanel().GetConnectionGUID());
        }

        private void ClearCurrentConnections()
        {
            if (m_commandHandler != null)
            {
                m_commandHandler.UnRegisterCommands();
            }
        }

        public void Disconnect(FENVODORNetworkEndPoint endPoint)
        {
            // Handlers are unregistered first. The logic then removes this manager from the shared
            // list.
            ClearCurrentConnections();
            FENVODORNetworkSDK.Disconnect(this, endPoint, Disconnect_OnSuccess, Disconnect_OnFailure);
        }
        private void Disconnect_OnSuccess()
        {
            m_state = FENVODORNetworkConnectionState.Disconnected;
        }
        private void Disconnect_OnFailure()
        {
            m_state = FENVODORNetworkConnectionState.DisconnectFailed;
        }

        public void ReceiveCommand(Command receiveCommand)
        {
            Debug.Log(string.Format("ReceivedCommand={0} ConnectionGuid={1}", receiveCommand.command, GetConnectionGuid()));
        }
        #endregion

        /// <summary>
        /// Queues a handler and its command so the handler runs on the thread that calls
        /// UpdateNetwork rather than on the caller's thread.
        /// </summary>
        public void WaitForMainThread(Action<Command> handler, Command command)
        {
            KeyValuePair<Action<Command>, Command> kvp = new KeyValuePair<Action<Command>, Command>(handler, command);
            m_deferMainAction.Add(kvp);
        }

        /// <summary>
        /// Runs at most one queued handler per call, oldest first, so a backlog of n entries takes
        /// n calls to drain.
        /// </summary>
        public void UpdateMainThread()
        {
            if (m_deferMainAction.Count > 0)
            {
                KeyValuePair<Action<Command>, Command> kvp = m_deferMainAction[0];
                m_deferMainAction.RemoveAt(0);
                if (kvp.Key != null)
                {
                    kvp.Key(kvp.Value);
                }
            }
        }

        public void UpdateNetwork(FENVODORNetworkEndPoint endPoint)
        {
            // The deferred handler runs before any network polling in the same call.
            UpdateMainThread();
            FENVODORNetworkSDK.UpdateNetwork(this, endPoint);
        }
    }
}
