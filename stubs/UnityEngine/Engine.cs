// Stands in for the Unity engine: its scene objects, behaviours, coroutines and the host that runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a || b ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        // The object goes at the end of the frame, with its children.
        public static void Destroy(GameObject obj) { Host.doomed.Add(obj); }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here; in Unity, a GameObject made with new has a
            // plain Transform.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) Wake();
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            activeSelf = value;
            if (transform.parent != null && transform.parent.gameObject.activeInHierarchy) Debug.Log((value ? "[shown] " : "[hidden] ") + name);
            if (activeInHierarchy) Wake();
        }

        // A behaviour wakes once, when its object is first active in the hierarchy, as when a scene loads.
        private void Wake()
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                Host.behaviours.Add(behaviour);
                Host.Call(behaviour, "Awake");
            }
            foreach (var child in transform.children.Where(c => c.gameObject.activeSelf).ToArray()) child.gameObject.Wake();
        }

        internal void Remove()
        {
            foreach (var child in transform.children.ToArray()) child.gameObject.Remove();
            destroyed = true;
            Host.objects.Remove(this);
            foreach (var component in components)
            {
                component.destroyed = true;
                var behaviour = component as MonoBehaviour;
                if (behaviour != null && Host.behaviours.Remove(behaviour)) Host.Call(behaviour, "OnDestroy");
            }
            transform.parent = null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchorMin, anchorMax, pivot, anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        /// <summary>
        /// Returns nothing here; Unity's StartCoroutine returns a Coroutine that can be stopped or
        /// yielded.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); }
    }

    // The host's part of the engine: it runs the frames and loads serialized fields.
    public static class Host
    {
        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public Func<bool> ready;
        }

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();

        // Sets a [SerializeField] field by name, as loading a scene does.
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        /// <summary>
        /// Runs Start and coroutines only; Update, LateUpdate, OnEnable and OnDisable, which Unity
        /// calls on its behaviours, are never called here.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.time += deltaTime;
            var waiting = routines.ToArray();
            foreach (var behaviour in behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy).ToArray())
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var routine in waiting)
            {
                // A routine ends here only when its owner is destroyed; Unity also stops a
                // behaviour's coroutines when its object is deactivated.
                if (!routine.owner) routines.Remove(routine);
                else if (routine.ready()) Advance(routine);
            }
            foreach (var obj in doomed.Where(o => o).ToArray()) obj.Remove();
            doomed.Clear();
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            var found = behaviour.GetType().GetMethod(method, Members, null, Type.EmptyTypes, null);
            if (found != null) found.Invoke(behaviour, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Advance(routine);
        }

        // Runs a routine up to its next yield; null waits a frame, WaitForSeconds game time, WWW its download.
        private static void Advance(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext())
                {
                    routines.Remove(routine);
                    return;
                }
            }
            catch (Exception e)
            {
                routines.Remove(routine);
                Debug.LogError(e);
                return;
            }
            var download = routine.steps.Current as WWW;
            var wait = routine.steps.Current as WaitForSeconds;
            float until = Time.time + (wait == null ? 0 : wait.seconds);
            // Any other yielded value, a nested IEnumerator included, waits one frame here; Unity
            // waits for a yielded IEnumerator to run to its end.
            routine.ready = () => download != null ? download.isDone : Time.time >= until;
        }
    }
}
