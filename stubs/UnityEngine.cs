// A plain stand-in for the parts of Unity's engine (UnityEngine) that this project calls.
// The engine is not rebuilt: objects live in memory and Find looks among the ones not destroyed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_lastInstanceId;
        readonly int m_instanceId = Interlocked.Increment(ref s_lastInstanceId);
        internal bool m_destroyed;

        public virtual string name { get; set; }
        public int GetInstanceID() { return m_instanceId; }

        /// <summary>
        /// Only this bool conversion treats a destroyed object as missing. Here == null is a plain
        /// reference test, unlike Unity, whose Object overloads == so that a destroyed object
        /// equals null.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null && !o.m_destroyed; }

        /// <summary>
        /// Destroy acts at once and drops a GameObject from Find immediately, unlike Unity, which
        /// destroys it after the current frame's updates.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.m_destroyed = true;
            GameObject go = o as GameObject;
            if (go != null) { go.OnDestroy(); }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Transform : Component { }
    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_live = new List<GameObject>();
        readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            lock (s_live) { s_live.Add(this); }
        }

        public Transform transform { get; private set; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in m_components)
            {
                if (c is T) { return (T)c; }
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            lock (s_live) { return s_live.Find(go => go.name == name); }
        }

        internal void OnDestroy()
        {
            foreach (Component c in m_components) { c.m_destroyed = true; }
            lock (s_live) { s_live.Remove(this); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    // Kept in memory for the life of the process
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>();

        public static bool HasKey(string key) { return s_strings.ContainsKey(key); }
        /// <summary>
        /// A missing key throws here, unlike Unity, which returns an empty string.
        /// </summary>
        public static string GetString(string key) { return s_strings[key]; }
        public static void SetString(string key, string value) { s_strings[key] = value; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    // Holds its rotation as the Euler angles it was made from; no rotation maths is done
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }
}
