using UnityEngine;
using System;
using System.Collections.Generic;

namespace SceneExplorer
{
    // The part of a command handler that the master (host) and the client share
    public class ExampleCommandHandlerCommon
    {
        public class ClientDetails
        {
            public string m_uid;
            public DateTime m_lastSeen;

            // A client is known by its uid alone, so a client that checks in again is found
            public override bool Equals(object obj)
            {
                ClientDetails other = obj as ClientDetails;
                return other != null && other.m_uid == m_uid;
            }

            public override int GetHashCode() { return m_uid == null ? 0 : m_uid.GetHashCode(); }
        }

        protected SceneExplorerNetworkManager m_manager;
        protected List<ClientDetails> m_clients = new List<ClientDetails>();
        Dictionary<string, Action<Command>> m_handlers = new Dictionary<string, Action<Command>>();
        List<Command> m_commandsToSend = new List<Command>();      // Taken by the host's listener threads

        public List<ClientDetails> GetClients() { return m_clients; }

        public void RegisterCommand(ITLGNetworkManager manager, string commandName, Action<Command> handler)
        {
            lock (m_handlers) { m_handlers[commandName] = handler; }
        }

        public void UnregisterCommand(ITLGNetworkManager manager, string commandName, Action<Command> handler)
        {
            lock (m_handlers) { m_handlers.Remove(commandName); }
        }

        // Called on the host's listener threads, so the handler is deferred to the main thread
        public void ReceiveCommand(ITLGNetworkManager manager, Command receiveCommand)
        {
            SceneExplorerNetworkManager sceneManager = (SceneExplorerNetworkManager)manager;
            sceneManager.ReceiveCommand(receiveCommand);
            Action<Command> handler;
            lock (m_handlers)
            {
                if (!m_handlers.TryGetValue(receiveCommand.command, out handler)) { return; }
            }
            sceneManager.WaitForMainThread(handler, receiveCommand);
        }

        public void SendCommand(ITLGNetworkManager manager, Command sendCommand)
        {
            lock (m_commandsToSend) { m_commandsToSend.Add(sendCommand); }
        }

        // An empty uid takes the first command queued for anyone
        public Command GetCommandToSend(ITLGNetworkManager manager, string uid)
        {
            lock (m_commandsToSend)
            {
                int index = m_commandsToSend.FindIndex(c => string.IsNullOrEmpty(uid) || c.uid == uid);
                if (index < 0) { return null; }
                Command command = m_commandsToSend[index];
                m_commandsToSend.RemoveAt(index);
                return command;
            }
        }
    }
}
