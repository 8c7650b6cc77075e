using UnityEngine;
using UnityEditor;
using System;

namespace SceneExplorer
{
    // The editor window that hosts or joins a scene explorer connection and runs its network every frame
    public class SceneExplorerWindow : EditorWindow, ITLGEditorWindow
    {
        public string m_connectionGUID = string.Empty;          // Host and client must share it: it is the path that the client asks
        public FENVODORNetworkEndPoint m_endPoint = new FENVODORNetworkEndPoint();     // Where to host, or the host to join
        SceneExplorerNetworkManager m_manager;

        public string GetConnectionGUID() { return m_connectionGUID; }

        public string EvaluationKey
        {
            get { return PRIRIRIOEvaluation.EvaluationKey; }
            set { PRIRIRIOEvaluation.EvaluationKey = value; }
        }

        // Returns false, and hosts nothing, when the evaluation key is refused
        public bool Host()
        {
            if (!ValidateEvaluation()) { return false; }
            m_manager = new SceneExplorerNetworkManager(this);
            m_manager.CreateHost(m_endPoint);
            SceneExplorerCommandHandlerHost host = (SceneExplorerCommandHandlerHost)m_manager.GetBehavior();
            host.OnCommandSendSceneHierarchy = LogCommand;
            host.OnCommandSendComponents = LogCommand;
            host.OnCommandSendComponentDetails = LogCommand;
            return true;
        }

        // Returns false, and joins nothing, when the evaluation key is refused
        public bool Connect()
        {
            if (!ValidateEvaluation()) { return false; }
            m_manager = new SceneExplorerNetworkManager(this);
            m_manager.ConnectToHost(m_endPoint);
            return true;
        }

        public void Disconnect()
        {
            if (m_manager != null)
            {
                m_manager.Disconnect(m_endPoint);
            }
        }

        // Unity calls this on an open editor window every frame
        void Update()
        {
            if (m_manager != null)
            {
                m_manager.UpdateNetwork(m_endPoint);
            }
        }

        bool ValidateEvaluation()
        {
            bool isKeyGood;
            bool isExpired;
            int index;
            DateTime evalStart;
            DateTime evalEnd;
            PRIRIRIOEvaluation.EvalValidate(EvaluationKey, out isKeyGood, out isExpired, out index, out evalStart, out evalEnd);
            if (!isKeyGood)
            {
                Debug.LogError("The evaluation key is not good");
                return false;
            }
            if (isExpired)
            {
                Debug.LogError(string.Format("The evaluation key expired on {0}", evalEnd));
                return false;
            }
            return true;
        }

        void LogCommand(Command receivedCommand)
        {
            Debug.Log(string.Format("{0}: {1}", receivedCommand.command, receivedCommand.innerJSON));
        }
    }
}
