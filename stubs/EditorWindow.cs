// A plain stand-in for Unity's editor window (UnityEditor.EditorWindow); the editor is not rebuilt.
namespace UnityEditor
{
    public class EditorWindow : UnityEngine.ScriptableObject { }
}
