/*
 * Enumerates JSON value kinds, splitting numbers into int, long, single and double.
 */
using System;

namespace SceneExplorer
{
    public enum JsonType {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Single,
        Double,
        Boolean
    }
}
