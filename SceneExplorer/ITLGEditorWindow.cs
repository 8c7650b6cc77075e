using UnityEngine;
using SceneExplorer;


/// <summary>
/// This is not a normal MonoBehaviour class.  This is used by the Editor Windows, so they can have a generic means to access the information required in a common manner.
/// </summary>

namespace SceneExplorer
{
    public interface ITLGEditorWindow
    {
        /// <summary>
        /// Casing differs from ITLGNetworkManager.GetConnectionGuid, so implementations must match
        /// each name exactly.
        /// </summary>
        string GetConnectionGUID();
    }
}
