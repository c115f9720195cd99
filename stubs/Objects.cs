// Stand-in for Unity (UnityEngine): game objects, components, prefab clones and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        //Clones the original's whole hierarchy into the scene: references to parts of the original point at the clone's parts
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clones = new Dictionary<Object, Object>();
            GameObject clone = Clone(original as GameObject ?? (original as Component).gameObject, null, clones);
            clone.name += "(Clone)";
            foreach (Component part in clones.Values.OfType<Component>())
            {
                for (Type type = part.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(part) is Object value && clones.TryGetValue(value, out Object copy))
                        {
                            field.SetValue(part, copy);
                        }
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            PlayerLoop.Add(clone);
            return (T)clones[original];
        }

        private static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clones[original] = clone;
            clones[original.transform] = clone.transform;
            foreach (Component part in original.components.Skip(1))
            {
                // Each component is copied with MemberwiseClone, so every field, serialized or
                // not, keeps the original's current value and any list is shared with it. Unity
                // copies only serialized fields.
                clones[part] = (Component)part.MemberwiseClone();
                clone.components.Add((Component)clones[part]);
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, clone.transform, clones);
            }
            return clone;
        }

        //Removes the object and its children at the end of the frame, or t seconds later
        public static void Destroy(GameObject obj, float t = 0)
        {
            foreach (Transform part in obj.GetComponentsInChildren<Transform>())
            {
                part.gameObject.destroyFrame = Math.Min(part.gameObject.destroyFrame, PlayerLoop.frame + PlayerLoop.Frames(t));
            }
        }

        public static T[] FindObjectsOfType<T>() => PlayerLoop.scene.SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();
        internal bool started;
        internal int destroyFrame = int.MaxValue;

        /// <summary>
        /// Unlike in Unity, where a new object is in the scene at once, it joins PlayerLoop.scene
        /// only through Load or Instantiate, and AddComponent calls no Awake.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
        /// <summary>
        /// A tag that is not defined gives an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.scene.Where(o => o.tag == tag).ToArray();

        //Calls the method of that name on each component that has one
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A missing method is skipped silently, where Unity's SendMessage logs an error by
                // default. enabled is not checked, so unlike in Unity a disabled component still
                // gets Update and FixedUpdate.
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Only the parent's position is added: unlike in Unity, a parent's rotation and scale
            // neither move nor turn its children.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        //Keeps the world position, as Unity does
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 right => new Vector3(Mathf.Cos(rotation.z * Mathf.Deg2Rad), Mathf.Sin(rotation.z * Mathf.Deg2Rad), 0);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { PlayerLoop.Step(this, routine); }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color;
    }

    //The player loop, which the example drives: one frame is Start for new objects, FixedUpdate,
    //a physics step, Update, coroutines, then the destroys that are due
    public static class PlayerLoop
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static int frame;
        private static List<(MonoBehaviour owner, IEnumerator routine, int frame)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();

        //Replaces the scene with these objects and their children: Awake, then Start
        public static void Load(params GameObject[] roots)
        {
            Unload();
            RemoveDestroyed();
            foreach (GameObject root in roots)
            {
                Add(root);
            }
            StartNew();
        }

        public static void Frame()
        {
            StartNew();
            Send("FixedUpdate");
            Physics2D.Simulate();
            Send("Update");
            var due = coroutines.FindAll(c => c.frame <= frame);
            coroutines.RemoveAll(c => c.frame <= frame);
            foreach (var c in due)
            {
                Step(c.owner, c.routine);
            }
            RemoveDestroyed();
            frame++;
        }

        internal static void Add(GameObject root)
        {
            GameObject[] parts = root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToArray();
            scene.AddRange(parts);
            foreach (GameObject part in parts)
            {
                part.SendMessage("Awake");
            }
        }

        internal static void Unload()
        {
            scene.ForEach(o => Object.Destroy(o));
        }

        //Runs a coroutine to its next yield, and has it go on when that is over
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((owner, routine, frame + (routine.Current is WaitForSeconds wait ? Frames(wait.seconds) : 1)));
            }
        }

        internal static int Frames(float seconds) => (int)MathF.Round(seconds / Time.fixedDeltaTime);

        private static void StartNew()
        {
            for (GameObject o; (o = scene.Find(s => !s.started)) != null; )
            {
                o.started = true;
                o.SendMessage("Start");
            }
        }

        private static void Send(string message)
        {
            foreach (GameObject o in scene.ToArray())
            {
                o.SendMessage(message);
            }
        }

        private static void RemoveDestroyed()
        {
            foreach (GameObject o in scene.FindAll(o => o.destroyFrame <= frame))
            {
                scene.Remove(o);
                coroutines.RemoveAll(c => c.owner.gameObject == o);
                o.SendMessage("OnDestroy");
            }
        }
    }
}
