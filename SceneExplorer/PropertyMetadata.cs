/*
 * Bundles a reflected member with its Type and a flag telling whether it is a field.
 */
using System;
using System.Reflection;

namespace SceneExplorer {
	internal struct PropertyMetadata {
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}
}
