// Stand-in for the Unity engine, which no registry serves: objects, game objects and components,
// with only the members the game's scripts call. UnityPlayer.cs runs their frames.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661 // Equality is Unity's: a destroyed object equals null.

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        DontSave
    }

    public enum PrimitiveType
    {
        Sphere,
        Cylinder,
        Cube
    }

    public class Object
    {
        /// <summary>
        /// Objects handed to Destroy; they are destroyed at the end of the frame.
        /// </summary>
        internal static readonly List<Object> PendingDestroy = new List<Object>();

        private bool destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                PendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.DestroyNow();
            }
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            return GameObject.FindObjects<T>().FirstOrDefault();
        }

        /// <summary>
        /// Destroys what Destroy was handed, including what an OnDestroy hands it meanwhile.
        /// </summary>
        internal static void DestroyPending()
        {
            while (PendingDestroy.Count > 0)
            {
                Object obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                DestroyImmediate(obj);
            }
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = a is null || a.destroyed;
            bool bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone == bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every game object that is not destroyed, in the order it was created.
        /// </summary>
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Scene.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// A primitive holds a renderer and a collider the size of its mesh: a cylinder is 2 high,
        /// a cube and a sphere 1 across.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<Renderer>();
            primitive.AddComponent<Collider>().size = new Vector3(1f, type == PrimitiveType.Cylinder ? 2f : 1f, 1f);
            return primitive;
        }

        /// <summary>
        /// Runs Awake, then OnEnable, before it returns, as Unity does for an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Send("Awake");
                behaviour.Send("OnEnable");
            }

            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal static IEnumerable<T> FindObjects<T>()
        {
            return Scene.SelectMany(gameObject => gameObject.components).OfType<T>();
        }

        /// <summary>
        /// Destroys the components, then the children, then the object itself.
        /// </summary>
        internal override void DestroyNow()
        {
            foreach (Component component in components.Where(component => component != transform).ToList())
            {
                component.DestroyNow();
            }

            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }

            transform.SetParent(null, false);
            transform.DestroyNow();
            Scene.Remove(this);
            base.DestroyNow();
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Searches this object, then its children depth first. The stand-in has no inactive
        /// objects, so includeInactive changes nothing.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponent<T>();
            for (int index = 0; found == null && index < transform.children.Count; index++)
            {
                found = transform.children[index].GetComponentInChildren<T>(includeInactive);
            }

            return found;
        }

        internal override void DestroyNow()
        {
            gameObject.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Calls the script's method of that name, private ones too, as Unity sends its messages.
        /// </summary>
        internal void Send(string message, params object[] arguments)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        internal override void DestroyNow()
        {
            Send("OnDisable");
            Send("OnDestroy");
            base.DestroyNow();
        }
    }
}
