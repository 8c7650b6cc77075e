/*
 * Polls a host over HTTP from the client side, keeping at most one request in flight per panel and
 * advancing only when UpdateNetwork is called. Connect adds the manager to the shared list and
 * creates a RequestDetails entry keyed by the manager's panel. Each UpdateNetwork call does one of
 * three things: it starts a request, drops a failed one, or reads a finished reply and hands the
 * parsed Command to the manager's behavior. When the behavior has nothing to send, an idle status
 * ping goes out at most once per second. The success and failure callbacks fire only when
 * m_wasConnected flips, so they mark transitions rather than individual replies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneExplorer
{
    public class FENVODORNetworkLogicClient : ITLGNetworkLogic
    {
        private bool m_stayConnected = true;
        private bool m_wasConnected = false;
        /// <summary>
        /// Static, so the entries are shared by every client instance. A panel keeps its first
        /// RequestDetails, including its m_manager, across later Connect calls.
        /// </summary>
        static Dictionary<ITLGEditorWindow, RequestDetails> m_requests = new Dictionary<ITLGEditorWindow, RequestDetails>();
        public class RequestDetails
        {
            public WWW m_www;
            public ITLGNetworkManager m_manager;
            /// <summary>
            /// Earliest time the next idle ping may go out. MinValue lets the first ping leave at
            /// once.
            /// </summary>
            public DateTime m_timer = DateTime.MinValue;
        }
        /// <summary>
        /// Kept from the latest Connect and fired from UpdateNetwork when the connection state
        /// flips.
        /// </summary>
        Action m_connect_OnSuccess;
        Action m_connect_OnFailure;
        public void Connect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure, Func<string> unhandedBehaviorResponse)
        {
            m_stayConnected = true;
            m_connect_OnSuccess = onSuccess;
            m_connect_OnFailure = onFailure;
            lock (managers) { if (!managers.Contains(manager)) { managers.Add(manager); } }
            if (!m_requests.ContainsKey(manager.GetPanel()))
            {
                RequestDetails rd = new RequestDetails();
                rd.m_manager = manager;
                m_requests.Add(manager.GetPanel(), rd);
            }
        }

        public void UpdateNetwork(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint)
        {
            if (m_requests.ContainsKey(manager.GetPanel()))
            {
                RequestDetails rd = m_requests[manager.GetPanel()];
                if (rd.m_www == null)
                {
                    Command command = manager.GetBehavior().GetCommandToSend(manager, string.Empty);
                    if (command == null && m_stayConnected)
                    {
                        // Time for a histerisis ping -- Do nothing if DateTime.Now < rd.m_timer
                        if (rd.m_timer < DateTime.Now)
                        {
                            // OK - it's time to check in and say that we are idle
                            command = new SceneExplorer.Command() { command = CommandCommon.SlaveStatusIdle, host = endPoint.Address, port = endPoint.Port, uid = SceneExplorerCommon.GetUID() };
                        }
                    }
                    if (command != null)
                    {
                        string jsonCommand = command.ConvertToJSON();
                        string url = string.Format("http://{0}:{1}{2}?j={3}", endPoint.Address, endPoint.Port, manager.GetConnectionGuid(), WWW.EscapeURL(jsonCommand));
                        rd.m_www = new UnityEngine.WWW(url);
                        // Set on every send, not only on pings. A ping therefore follows only
                        // after a full second in which no request was started.
                        rd.m_timer = DateTime.Now + TimeSpan.FromSeconds(1);
                    }
                }
                else if (rd.m_www.error != null)
                {
                    // A failed request is dropped so the next call can try again. Failure is
                    // reported only if an earlier request had succeeded.
                    rd.m_www.Dispose();
                    rd.m_www = null;
                    if (m_wasConnected)
                    {
                        m_wasConnected = false;
                        if (m_connect_OnFailure != null)
                        {
                            m_connect_OnFailure();
                        }
                    }
                }
                else if (rd.m_www.isDone)
                {
                    string text = rd.m_www.text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        try
                        {
                            // Parse or handler errors are logged with the reply text and URL, and
                            // the round trip still counts as a success below.
                            Command parsed = new Command(text);
                            rd.m_manager.GetBehavior().ReceiveCommand(rd.m_manager, parsed);
                        }
                        catch (Exception)
                        {
                            Debug.LogError(string.Format("Parse Exception text={0}", text));
                            Debug.LogError(string.Format("Parse Exception url={0}", rd.m_www.url));
                        }
                    }
                    rd.m_www.Dispose();
                    rd.m_www = null;
                    if (!m_wasConnected)
                    {
                        m_wasConnected = true;
                        if (m_connect_OnSuccess != null)
                        {
                            m_connect_OnSuccess();
                        }
                    }
                }
            }
        }

        public void Disconnect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure)
        {
            // Only stops idle pings. The panel's entry stays in m_requests, so commands the
            // behavior returns are still sent while UpdateNetwork is called.
            m_stayConnected = false;
            lock (managers) { if (managers.Contains(manager)) { managers.Remove(manager); } }
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
    }
}
