/*
 * Forwards connect, disconnect and polling calls to a single logic object, host or client, chosen
 * by the last ConfigureHost or ConfigureClient call. Every forwarded call passes the same
 * s_managers list, which the logic objects lock whenever they read or change it. Until one of the
 * Configure calls runs, hosting, joining, disconnecting and polling do nothing. Each Configure
 * call replaces s_logic with a new instance. Per-instance state such as callbacks and flags
 * therefore starts over, while the logic classes' static tables carry on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SceneExplorer
{
    public static class FENVODORNetworkSDK
    {
        public const string REQUEST_INVALID = "Invalid request";
        public const string REQUEST_IDLE = "Idle";
        static List<ITLGNetworkManager> s_managers = new List<ITLGNetworkManager>();
        static ITLGNetworkLogic s_logic = null;
        public static bool DebugNetworking = false;

        public static void ConfigureHost()
        {
            if (DebugNetworking) { Debug.Log("ConfigureHost"); }
            s_logic = new FENVODORNetworkLogicHost();
        }

        public static void ConfigureClient()
        {
            if (DebugNetworking) { Debug.Log("ConfigureClient"); }
            s_logic = new FENVODORNetworkLogicClient();
        }

        public static void HostServer(ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure)
        {
            // Logged whether or not DebugNetworking is set, unlike the other calls.
            Debug.Log(string.Format("HostServer ConnectionGUID={0} connection={1}", manager.GetConnectionGuid(), (s_logic == null ? string.Empty : s_logic.GetType().ToString())));
            if (s_logic != null)
            {
                // The host appends this delegate's text to replies for unmatched paths. The client
                // logic ignores it.
                s_logic.Connect(s_managers, manager, endPoint, onSuccess, onFailure, delegate ()
                {
                    return "Welcome : This Is A Custom Response - " + System.Diagnostics.Process.GetCurrentProcess().Id;
                });
            }
        }

        public static void JoinServer(ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure)
        {
            if (DebugNetworking) { Debug.Log(string.Format("JoinServer ConnectionGUID={0} connection={1}", manager.GetConnectionGuid(), (s_logic == null ? string.Empty : s_logic.GetType().ToString()))); }
            if (s_logic != null)
            {
                s_logic.Connect(s_managers, manager, endPoint, onSuccess, onFailure, delegate ()
                {
                    return "Welcome : This Is A Custom Response - " + System.Diagnostics.Process.GetCurrentProcess().Id;
                });
            }
        }

        public static FENVODORNetworkConnectionState GetConnectionState(ITLGNetworkManager manager)
        {
            if (DebugNetworking) { Debug.Log(string.Format("GetConnectionState ConnectionGUID={0}", manager.GetConnectionGuid())); }
            return manager.GetState();
        }

        public static FENVODORNetworkConnectModes GetConnectionMode(ITLGNetworkManager manager)
        {
            if (DebugNetworking) { Debug.Log(string.Format("GetConnectionMode ConnectionGUID={0}", manager.GetConnectionGuid())); }
            return manager.GetMode();
        }

        public static void Disconnect(ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure)
        {
            if (DebugNetworking) { Debug.Log(string.Format("Disconnect ConnectionGUID={0}", manager.GetConnectionGuid())); }
            if (s_logic != null)
            {
                s_logic.Disconnect(s_managers, manager, endPoint, onSuccess, onFailure);
            }
        }

        /// <summary>
        /// Must be called repeatedly for the client to make progress. With host logic it does
        /// nothing.
        /// </summary>
        public static void UpdateNetwork(ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint)
        {
            if (s_logic != null)
            {
                s_logic.UpdateNetwork(s_managers, manager, endPoint);
            }
        }
    }
}
