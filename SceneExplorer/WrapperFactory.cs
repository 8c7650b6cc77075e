/*
 * Declares a parameterless delegate type whose calls each return an IJsonWrapper.
 */
using LitJson;

namespace SceneExplorer {
	public delegate IJsonWrapper WrapperFactory ();
}
