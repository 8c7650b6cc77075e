/*
 * Defines the JSON envelope exchanged between host and client, the per-process uid stamped on idle
 * pings, the shared command names, and the type holding the host address and port. A Command
 * parses with LitJson into a temporary instance and copies its fields, so a null parse result
 * leaves the defaults in place.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using LitJson;

namespace SceneExplorer
{
    // Core network commands sent between master and client
    public class Command
    {
        public string guid = string.Empty;			// Connection hash
        public string uid = string.Empty;				// User hash
        public string host = string.Empty;
        public int port = 80;
        public System.DateTime date = System.DateTime.MinValue;
        public string command = string.Empty;
        public string innerJSON = string.Empty;

        public Command() { }
        public Command(string jsonData) { CreateFromJSON(jsonData); }
        public Command ConvertFromJSON(string jsonData) { return JsonMapper.ToObject<Command>(jsonData); }
        public string ConvertToJSON() { return JsonMapper.ToJson(this); }
        public void CreateFromJSON(string jsonData)
        {
            // Null input is logged and becomes an empty string before parsing.
            if (string.IsNullOrEmpty(jsonData))
            {
                Debug.Log("Command: jsonData=(empty)");
                jsonData = string.Empty;
            }

            Command deserialized = ConvertFromJSON(jsonData);
            if (deserialized != null)
            {
                guid = deserialized.guid;
                host = deserialized.host;
                port = deserialized.port;
                uid = deserialized.uid;
                date = deserialized.date;
                command = deserialized.command;
                innerJSON = deserialized.innerJSON;
            }
        }
    }

    public class SceneExplorerCommon
    {
        /// <summary>
        /// Created once per process load as 32 hex digits without hyphens. The host passes it back
        /// when choosing replies and stores it to tell clients apart.
        /// </summary>
        static readonly string s_uid = System.Guid.NewGuid().ToString("N");   // User hash of this process

        public static string GetUID() { return s_uid; }
    }

    public class CommandCommon
    {
        public const string SlaveOnAccept = "SlaveOnAccept";
        public const string SlaveOnBusy = "SlaveOnBusy";
        public const string SlaveStatusIdle = "SlaveStatusIdle";
        public const string SlaveStatusWorking = "SlaveStatusWorking";
        public const string SlaveDisconnect = "SlaveDisconnect";
    }

    public class FENVODORNetworkEndPoint
    {
        /// <summary>
        /// These defaults apply when the caller sets neither field.
        /// </summary>
        public string Address = "localhost";					// IP address of the server, could be IPv4 or IPv6, but presumably IPv4
        public int Port = 80;							// Port
    }
}
