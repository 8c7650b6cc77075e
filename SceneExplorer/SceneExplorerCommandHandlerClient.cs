using UnityEngine;

namespace SceneExplorer
{
    // A command handler for processing network communications on the client
    public class SceneExplorerCommandHandlerClient : ExampleCommandHandlerCommon, ITLGCommandHandler
    {
        // This is called once when host/client is created
        public SceneExplorerCommandHandlerClient(SceneExplorerNetworkManager manager)
        {
            m_manager = manager;
            RegisterCommands();
        }

        // No command of a host is handled by the client itself; a caller registers its own with RegisterCommand
        public void UnRegisterCommands()
        {
        }

        public void RegisterCommands()
        {
        }
    }
}
