/*
 * Serves HTTP requests on the host side with one HttpListener per port, shared through a static
 * table, and five worker threads started for each new listener. Connect starts the listener and
 * its workers the first time a port is used, then records the manager as a user of that port and
 * in the shared manager list. Each worker blocks for a request and then either answers a
 * cross-domain policy query, routes the request to the manager whose connection guid prefixes the
 * path, or returns a fallback text. Replies are built on the worker thread from the behavior's
 * next command for the sender. Disconnect stops the listener once its last user leaves.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Debug = UnityEngine.Debug;

namespace SceneExplorer
{
    //////////////////////////////////////////////////////////////////////////
    // HOST HANDLERS
    //////////////////////////////////////////////////////////////////////////
    public class FENVODORNetworkLogicHost : ITLGNetworkLogic
    {
        /// <summary>
        /// Read by every worker loop and cleared only when the last user of a port disconnects. It
        /// belongs to the instance, while m_listeners is static.
        /// </summary>
        private bool m_stayConnected = true;
        /// <summary>
        /// Number of worker threads started per new listener. Each handles one request at a time,
        /// so this many requests on a port can be served at once.
        /// </summary>
        const int MAX_LISTENING_THREADS = 5;		        // Maximum number of listener (must be 0 or greater)
        /// <summary>
        /// Keyed by port. An entry whose m_listener is null counts as free, so a port whose
        /// listener failed to start is retried on the next Connect.
        /// </summary>
        static Dictionary<int, ListenerDetails> m_listeners = new Dictionary<int, ListenerDetails>();
        class ListenerDetails
        {
            public HttpListener m_listener;
            /// <summary>
            /// Managers using this port. Disconnect stops the listener when this list becomes
            /// empty.
            /// </summary>
            public List<ITLGNetworkManager> m_users = new List<ITLGNetworkManager>();
        }
        /// <summary>
        /// Called by workers for requests no manager claims. Each Connect replaces it.
        /// </summary>
        Func<string> m_unhandedBehaviorResponse;
        public void Connect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure, Func<string> unhandedBehaviorResponse)
        {
            m_unhandedBehaviorResponse = unhandedBehaviorResponse;
            try
            {
                if (!m_listeners.ContainsKey(endPoint.Port)
                    || m_listeners[endPoint.Port] == null
                    || m_listeners[endPoint.Port].m_listener == null)
                {
                    m_stayConnected = true;
                    Debug.Log(string.Format("StayConnected={0}", m_stayConnected));
                    // If another service already exists recycle this existing
                    // service
                    if (!m_listeners.ContainsKey(endPoint.Port))
                    {
                        m_listeners[endPoint.Port] = new ListenerDetails();
                    }
                    else if (m_listeners[endPoint.Port] == null)
                    {
                        m_listeners[endPoint.Port] = new ListenerDetails();
                    }

                    // Start listening
                    HttpListener listener = new HttpListener();

                    // Adding listening prefixes
                    string prefix = string.Format("http://*:{0}/", endPoint.Port).ToLower();
                    if (!listener.Prefixes.Contains(prefix))
                    {
                        listener.Prefixes.Add(prefix);
                    }

                    foreach (string s in listener.Prefixes)
                    {
                        Debug.Log(string.Format("Listening: {0}", s));
                    }

                    // Start requests listener
                    listener.Start();

                    Debug.Log("Spawning threads");
                    // Workers start before the listener is stored below. Until then they find
                    // m_listener null and loop on Thread.Sleep(0).
                    for (int i = 0; i < MAX_LISTENING_THREADS; i++)
                    {
                        // Create threads to listen
                        // This makes the network connection more responsive
                        ParameterizedThreadStart pts = new ParameterizedThreadStart(ListenWorker);
                        Thread t = new Thread(pts);
                        object[] args = new object[2];
                        args[0] = managers;
                        args[1] = endPoint;
                        t.Start(args);
                        Debug.Log(string.Format("Spawned thread: {0}", i));
                    }
                    m_listeners[endPoint.Port].m_listener = listener;
                }
                else
                {
                    Debug.Log("Recycling http listener");
                }

                // Reached for both new and recycled listeners, so several managers can share one
                // port and are told apart by their path prefix.
                if (!m_listeners[endPoint.Port].m_users.Contains(manager)) { m_listeners[endPoint.Port].m_users.Add(manager); }
                lock (managers) { if (!managers.Contains(manager)) { managers.Add(manager); } }
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            catch (Exception e)
            {
                // Any exception before registration, such as Start failing to bind the port, is
                // logged and reported through onFailure. In that case the manager is not added as
                // a user or to the shared list.
                Debug.LogError(string.Format("Listener.Start: Error Host={0} Port={1} Exception={2}", endPoint.Address, endPoint.Port, e));
                if (onFailure != null)
                {
                    onFailure();
                }
            }
        }

        // Listen to http call
        void ListenWorker(object wrapper)
        {
            // The argument is the two-element array built in Connect: the shared manager list,
            // then the end point.
            List<ITLGNetworkManager> managers = (wrapper as object[])[0] as List<ITLGNetworkManager>;
            FENVODORNetworkEndPoint endPoint = (wrapper as object[])[1] as FENVODORNetworkEndPoint;
            try
            {
                Debug.Log(string.Format("StayConnected={0}", m_stayConnected));
                // The flag is rechecked only after a request completes, because GetContext blocks.
                // Stopping the listener in Disconnect makes that call throw, and the outer catch
                // then ends the worker.
                while (m_stayConnected)
                {
                    if (m_listeners.ContainsKey(endPoint.Port)
                        && m_listeners[endPoint.Port] != null
                        && m_listeners[endPoint.Port].m_listener != null)
                    {
                        // Wait and accept incoming http calls
                        HttpListenerContext context = m_listeners[endPoint.Port].m_listener.GetContext();
                        try
                        {
                            // Handle only valid request
                            if (context != null)
                            {
                                HttpListenerRequest req = context.Request;
                                HttpListenerResponse response = context.Response;

                                if (req != null)
                                {
                                    System.IO.Stream st = response.OutputStream;
                                    response.ContentEncoding = Encoding.UTF8;
                                    bool handled = false;
                                    StringBuilder sb = new StringBuilder();

                                    // Answers crossdomain.xml with a policy that allows only the
                                    // end point's address. This is checked before any manager
                                    // routing.
                                    if (req.Url.LocalPath.ToLower().Equals("/crossdomain.xml"))
                                    {
                                        response.ContentType = "application/xml";
                                        sb.Append("<?xml version=\"1.0\"?>\r\n");
                                        sb.Append("<cross-domain-policy>");
                                        sb.Append("\r\n\t<allow-access-from domain=\"");
                                        sb.Append(endPoint.Address.ToLower());
                                        sb.Append("\"/>\r\n");
                                        sb.Append("</cross-domain-policy>");
                                        byte[] buf = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                                        st.Write(buf, 0, buf.Length);
                                        handled = true;
                                    }

                                    if (!handled)
                                    {
                                        ITLGNetworkManager[] current;
                                        // Copied under the lock so managers can connect or
                                        // disconnect while this request is being matched.
                                        lock (managers) { current = managers.ToArray(); }
                                        foreach (ITLGNetworkManager mgr in current)
                                        {
                                            // Case-insensitive prefix match on the path, so guid
                                            // "/abc_" also claims "/ABC_" and any longer path. The
                                            // first matching manager wins.
                                            if (req.Url.LocalPath.ToLower().StartsWith(mgr.GetConnectionGuid().ToLower()))
                                            {
                                                response.ContentType = "application/json";
                                                // A usable query is at least "?j=" plus one
                                                // character. Anything shorter gets the
                                                // invalid-request text.
                                                if (req.Url.Query.Length < 4) { sb.Append(FENVODORNetworkSDK.REQUEST_INVALID); }
                                                else
                                                {
                                                    // Drops the three characters "?j=" that the client
                                                    // puts before the payload, so "?j=%7B..." becomes
                                                    // "%7B..." before unescaping.
                                                    string jrequest = req.Url.Query.Substring(3);
                                                    string json = WWW.UnEscapeURL(jrequest);
                                                    if (string.IsNullOrEmpty(json)) { sb.Append(FENVODORNetworkSDK.REQUEST_INVALID); }
                                                    else
                                                    {
                                                        SceneExplorer.Command receivedCommand = new Command(json);
                                                        // Runs on this listener thread, so the behavior's
                                                        // handlers run off Unity's main thread.
                                                        mgr.GetBehavior().ReceiveCommand(mgr, receivedCommand);

                                                        // Try to answer the query from the same thread
                                                        Command sendCommand = mgr.GetBehavior().GetCommandToSend(mgr, receivedCommand.uid);
                                                        if (sendCommand != null)
                                                        {
                                                            string sendJson = sendCommand.ConvertToJSON();
                                                            sb.Append(sendJson);
                                                        }
                                                        else
                                                        {
                                                            // Sent when the behavior has nothing queued, so a
                                                            // matched request always gets a non-empty body.
                                                            sb.Append("[OK]");
                                                        }
                                                    }
                                                }
                                                byte[] buf2 = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                                                st.Write(buf2, 0, buf2.Length);
                                                st.Flush();
                                                handled = true;
                                                break;
                                            }
                                        }
                                    }

                                    // Fallback body: a fixed first line followed by the
                                    // unhandled-response text, which the SDK sets to include the
                                    // process id.
                                    if (!handled)
                                    {
                                        response.ContentType = "application/json";
                                        sb.Append("GarteZo Network\n");
                                        if (m_unhandedBehaviorResponse != null)
                                        {
                                            string str = m_unhandedBehaviorResponse();
                                            if (!string.IsNullOrEmpty(str)) { sb.Append(str); }
                                        }
                                        byte[] buf2 = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
                                        st.Write(buf2, 0, buf2.Length);
                                    }
                                    st.Flush();
                                    // Closing the response completes the request. The catch below
                                    // also closes it when handling throws.
                                    response.Close();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            string str = string.Format("FENVODORNetworkMasterLogic.ListenWorker: Context failed Host={0} Port={1}\n Exception={2}", endPoint.Address, endPoint.Port, e);
                            Debug.LogWarning(str);
                            context.Response.Close();
                        }
                    }

                    // Yields the time slice. When no listener is stored for the port the loop
                    // never blocks, so this yield is its only pause.
                    Thread.Sleep(0);
                }
            }
            catch (Exception e)
            {
                string str = string.Format("FENVODORNetworkMasterLogic.ListenWorker: Context failed Host={0} Port={1}\n Exception={2}", endPoint.Address, endPoint.Port, e);
                Debug.LogWarning(str);
            }
            Debug.Log("Listen worker exited");
        }

        public void Disconnect(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint, Action onSuccess, Action onFailure)
        {
            Debug.Log(string.Format("Disconnect ConnectionGUID={0}", manager.GetConnectionGuid()));
            lock (managers) { if (managers.Contains(manager)) { managers.Remove(manager); } }
            if (m_listeners.ContainsKey(endPoint.Port)
                && m_listeners[endPoint.Port] != null
                && m_listeners[endPoint.Port].m_listener != null)
            {
                if (m_listeners[endPoint.Port].m_users.Contains(manager)) { m_listeners[endPoint.Port].m_users.Remove(manager); }
                // Only the last user of a port tears it down. Clearing the flag stops this
                // instance's workers, and Stop unblocks them. Removing the entry lets a later
                // Connect build a fresh listener.
                if (m_listeners[endPoint.Port].m_users.Count == 0)
                {
                    m_stayConnected = false;
                    Debug.Log(string.Format("Set StayConnected={0}", m_stayConnected));
                    m_listeners[endPoint.Port].m_listener.Stop();
                    m_listeners[endPoint.Port].m_listener = null;
                    m_listeners.Remove(endPoint.Port);
                }
            }
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        /// <summary>
        /// Has nothing to poll, because the worker threads serve requests as they arrive.
        /// </summary>
        public void UpdateNetwork(List<ITLGNetworkManager> managers, ITLGNetworkManager manager, FENVODORNetworkEndPoint endPoint)
        {
        }
    }
}
