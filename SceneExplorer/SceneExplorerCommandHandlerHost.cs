using UnityEngine;
using System;

namespace SceneExplorer
{
    // A command handler for processing network communications on the master (that is, the host/server)
    public class SceneExplorerCommandHandlerHost : ExampleCommandHandlerCommon, ITLGCommandHandler
    {
        public delegate void HandlerCommandSendSceneHierarchy(Command receivedCommand);		// Where user can receive this command
        public HandlerCommandSendSceneHierarchy OnCommandSendSceneHierarchy;

        public delegate void HandlerCommandSendComponents(Command receivedCommand);		    // Where user can receive this command
        public HandlerCommandSendComponents OnCommandSendComponents;

        public delegate void HandlerCommandSendComponentDetails(Command receivedCommand);	// Where user can receive this command
        public HandlerCommandSendComponentDetails OnCommandSendComponentDetails;

        // This is called once when host/client is created
        public SceneExplorerCommandHandlerHost(SceneExplorerNetworkManager manager)
        {
            m_manager = manager;
            // Registering here means the handlers are live as soon as the host is constructed.
            RegisterCommands();
        }

        // This is used to unregister commands when a connection is shutdown
        public void UnRegisterCommands()
        {
            // Names and handlers must match those passed in RegisterCommands, or the registration
            // is not removed.
            UnregisterCommand(m_manager, CommandCommon.SlaveStatusIdle, HandleSlaveStatusIdle);
            UnregisterCommand(m_manager, "CommandSendSceneHierarchy", HandleCommandSendSceneHierarchy);
            UnregisterCommand(m_manager, "CommandSendComponents", HandleCommandSendComponents);
            UnregisterCommand(m_manager, "CommandSendComponentDetails", HandleCommandSendComponentDetails);
        }

        public void RegisterCommands()
        {
            RegisterCommand(m_manager, CommandCommon.SlaveStatusIdle, HandleSlaveStatusIdle);
            // These names must match the command names the clients send, character for character.
            RegisterCommand(m_manager, "CommandSendSceneHierarchy", HandleCommandSendSceneHierarchy);
            RegisterCommand(m_manager, "CommandSendComponents", HandleCommandSendComponents);
            RegisterCommand(m_manager, "CommandSendComponentDetails", HandleCommandSendComponentDetails);
        }

        // This is a callback to process the registered command
        public void HandleSlaveStatusIdle(Command receivedCommand)
        {
            // Store the client information
            ClientDetails firstTime = new ClientDetails();
            firstTime.m_uid = receivedCommand.uid;
            firstTime.m_lastSeen = DateTime.Now;
            // Contains and IndexOf rely on how ClientDetails defines equality, since firstTime is
            // a fresh instance.
            if (m_clients.Contains(firstTime))
            {
                int index = m_clients.IndexOf(firstTime);
                // Replacing the stored entry refreshes m_lastSeen for a known client instead of
                // adding a duplicate.
                m_clients[index] = firstTime;
            }
            else
            {
                m_clients.Add(firstTime);
            }
        }

        // This is a callback to process the registered command
        public void HandleCommandSendSceneHierarchy(Command receivedCommand)
        {
            // With no subscriber the delegate is null and the command is dropped; invoking it
            // unchecked would throw NullReferenceException.
            if (OnCommandSendSceneHierarchy != null)
            {
                OnCommandSendSceneHierarchy(receivedCommand);
            }
        }

        // This is a callback to process the registered command
        public void HandleCommandSendComponents(Command receivedCommand)
        {
            if (OnCommandSendComponents != null)
            {
                OnCommandSendComponents(receivedCommand);
            }
        }

        // This is a callback to process the registered command
        public void HandleCommandSendComponentDetails(Command receivedCommand)
        {
            if (OnCommandSendComponentDetails != null)
            {
                OnCommandSendComponentDetails(receivedCommand);
            }
        }
    }
}
