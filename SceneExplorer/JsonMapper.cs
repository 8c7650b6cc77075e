/*
 * Declares a Condition enum plus exporter and importer delegate shapes, each in an untyped
 * internal form and a generic public form.
 */
using LitJson;

namespace SceneExplorer {
	internal enum Condition {
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}

	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);

	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson, TValue> (TJson input);

}
