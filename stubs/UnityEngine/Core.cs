// Stand-in for the Unity engine's object model and script runner (UnityEngine): objects, GameObjects,
// components and transforms, time, the log, and the part of the engine that calls Awake, OnEnable,
// Start, Update and OnDisable. Only the members this project calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private bool _destroyed;

        public string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        /// <summary>
        /// Destruction here is immediate and sends no OnDestroy, unlike Unity, which delays
        /// destruction until after the current frame's updates and then calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                foreach (var child in gameObject.transform._children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (Object component in gameObject._components)
                {
                    component._destroyed = true;
                }
                GameObject._scene.Remove(gameObject);
            }
            obj._destroyed = true;
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return GameObject._scene.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().FirstOrDefault();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject._components.OfType<T>()
                .Concat(transform._children.Where(c => c.gameObject.activeInHierarchy).SelectMany(c => c.GetComponentsInChildren<T>()))
                .ToArray();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        // The engine finds a script's messages by name, whatever their access.
        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> _scene = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            _scene.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            _components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Activate(behaviour, true);
            }
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                ActivateHierarchy(value);
            }
        }

        private void ActivateHierarchy(bool active)
        {
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToArray())
            {
                Activate(behaviour, active);
            }
            foreach (var child in transform._children.Where(c => c.gameObject.activeSelf).ToArray())
            {
                child.gameObject.ActivateHierarchy(active);
            }
        }

        // Awake is deferred until the GameObject is first active, as in the engine.
        private static void Activate(MonoBehaviour behaviour, bool active)
        {
            if (active && !behaviour._awoken)
            {
                behaviour._awoken = true;
                behaviour.Send("Awake");
            }
            behaviour.Send(active ? "OnEnable" : "OnDisable");
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                _parent?._children.Add(this);
            }
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        /// <summary>
        /// Parent scale plays no part in position here, unlike Unity, where a parent's scale also
        /// applies.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message, Object context = null) => Console.WriteLine($"Error: {message}");
    }

    /// <summary>
    /// Stand-in only: the engine's part of running a scene, for the example and the tests. Its scene
    /// loader sets serialized fields, its player loop runs frames, and Reset unloads the scene.
    /// </summary>
    public static class StandInEngine
    {
        /// <summary>
        /// Adds a component to a GameObject and sets its serialized fields, as the scene loader does.
        /// </summary>
        public static T AddComponent<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component, new()
        {
            return SetFields(gameObject.AddComponent<T>(), fields);
        }

        /// <summary>
        /// Sets serialized fields by name, as the scene loader does.
        /// </summary>
        public static T SetFields<T>(T component, params (string field, object value)[] fields) where T : Component
        {
            foreach (var (field, value) in fields)
            {
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
            }
            return component;
        }

        /// <summary>
        /// One frame: time and playing audio advance, then Start runs for new scripts and Update for all.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var active = GameObject._scene.Where(g => g.activeInHierarchy).SelectMany(g => g._components).ToArray();
            foreach (var source in active.OfType<AudioSource>())
            {
                source.Advance(deltaTime);
            }
            var behaviours = active.OfType<MonoBehaviour>().ToArray();
            // There is no enabled flag, so every script on an active object is started and
            // updated, unlike Unity, which skips disabled ones.
            foreach (var behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy && !b._started))
            {
                behaviour._started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy))
            {
                behaviour.Send("Update");
            }
        }

        public static void Reset()
        {
            foreach (var gameObject in GameObject._scene.Where(g => g.transform.parent == null).ToArray())
            {
                Object.Destroy(gameObject);
            }
            Time.time = 0;
            Time.deltaTime = 0;
        }
    }
}
