/*
 * Flattens Unity objects and values into plain serializable fields so they can be sent as JSON.
 * Each ToSafeObject fills the fields from a live object. Unity's null check turns a missing or
 * destroyed object into a zero id and empty strings. Value types come back from ToObject rebuilt
 * from the stored numbers. For objects, ToObject takes the live instance from the caller and
 * returns it, and the material version logs when the shader name differs from the stored one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using LitJson;

namespace SceneExplorer
{
    // Objects that can be serialized ToJSON from a SafeObject and can be converted to their original instance with ToObject
    [Serializable]
    public class SafeArray
    {
        public string[] safeItems;

        public void ToSafeObject(Array o)
        {
            if (o != null)
            {
                var jsonItems = new List<string>();
                // Each element is serialized separately with LitJson, so the result is an array of
                // JSON strings rather than one JSON array.
                foreach (var item in o)
                {
                    var json = JsonMapper.ToJson(item);
                    jsonItems.Add(json);
                }
                safeItems = jsonItems.ToArray();
            }
            else
            {
                safeItems = new string[0];
            }
        }
        public GameObject ToObject() { return null; }
    }

    [Serializable]
    public struct SafeGameObject
    {
        public int instanceId;
        public string name;

        public void ToSafeObject(GameObject o) { if (o) { instanceId = o.GetInstanceID(); name = o.name; } else { instanceId = 0; name = string.Empty; } }
        public GameObject ToObject() { return null; }
    }

    [Serializable]
    public struct SafeMaterial
    {
        public int instanceId;
        public string name;
        public string shaderName;

        public void ToSafeObject(Material o)
        {
            if (o)
            {
                instanceId = o.GetInstanceID();
                name = o.name;
                // A material with no shader stores an empty name. ToObject then logs a mismatch
                // for any live material that does have a shader.
                if (o.shader)
                {
                    shaderName = o.shader.name;
                }
                else
                {
                    shaderName = string.Empty;
                }
            }
            else
            {
                instanceId = 0;
                name = string.Empty;
                shaderName = string.Empty;
            }
        }

        public Material ToObject(Material val)
        {
            // Example error checking -- check if this is valid
            if (val)
            {
                if (val.shader)
                {
                    if (val.shader.name != shaderName)
                    {
                        Debug.LogError(string.Format("Shader Name changed {0} != {1}", val.shader.name, shaderName));
                    }
                }
            }
            return val;
        }
    }

    [Serializable]
    public struct SafeQuaternion
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Stored as Euler degrees from eulerAngles, each in the range 0 to 360. For example, a
        /// turn of -90 degrees about Y is stored as y = 270, and Quaternion.Euler turns that back
        /// into the same rotation.
        /// </summary>
        public void ToSafeObject(Quaternion o) { x = o.eulerAngles.x; y = o.eulerAngles.y; z = o.eulerAngles.z; }
        public Quaternion ToObject() { return Quaternion.Euler(x, y, z); }
    }

    [Serializable]
    public struct SafeTransform
    {
        public int instanceId;
        public string name;
        public int gameObjectInstanceId;

        /// <summary>
        /// The owning GameObject's id is kept as well, so the receiver can relate the transform to
        /// its object.
        /// </summary>
        public void ToSafeObject(Transform o) { if (o) { instanceId = o.GetInstanceID(); name = o.name; if (o.gameObject) { gameObjectInstanceId = o.gameObject.GetInstanceID(); } else { gameObjectInstanceId = 0; } } else { instanceId = 0; name = string.Empty; gameObjectInstanceId = 0; } }
        public Transform ToObject(Transform t) { return t; }
    }

    [Serializable]
    public struct SafeVector2
    {
        public float x;
        public float y;

        public void ToSafeObject(Vector2 o) { x = o.x; y = o.y; }
        public Vector2 ToObject() { return new Vector2(x, y); }
    }

    [Serializable]
    public struct SafeVector3
    {
        public float x;
        public float y;
        public float z;

        public void ToSafeObject(Vector3 o) { x = o.x; y = o.y; z = o.z; }
        public Vector3 ToObject() { return new Vector3(x, y, z); }
    }
}
