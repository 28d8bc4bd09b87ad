// Stand-in for the Unity engine (UnityEngine): game objects, components, the transform tree and
// the scripts' life cycle. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// As in Unity, an object of an unloaded scene counts as null.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            return aAlive && bAlive ? ReferenceEquals(a, b) : aAlive == bAlive;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Equals compares references only, so a destroyed object does not equal null here,
            // while Unity's Equals applies the same null rule as ==.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the original's game object with its components and children; public fields are
        /// copied, and references into the copied tree point at the copies. An active copy wakes at
        /// once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = source.CloneTree(null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                // Every public instance field is copied and nothing else, whereas Unity copies
                // serialized fields, including private ones marked SerializeField.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(pair.Key);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                        value = mapped;
                    field.SetValue(pair.Value, value);
                }
                var behaviour = pair.Key as Behaviour;
                if (behaviour != null)
                    ((Behaviour)pair.Value).enabledSelf = behaviour.enabledSelf;
            }
            if (copy.activeInHierarchy)
                copy.Propagate(true);
            return (T)map[original];
        }

        /// <summary>
        /// The components of type T on the active objects of the current scene, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            activeSelf = true;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            var behaviour = component as Behaviour;
            // During a scene build the behaviour is not woken here; LoadPendingScene wakes it
            // after the build, while Unity's AddComponent runs Awake at once.
            if (behaviour != null && activeInHierarchy && !Engine.building)
                behaviour.Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Activating wakes the object and its active children (Awake once, then OnEnable);
        /// deactivating calls their OnDisable and stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            var wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy && !Engine.building)
                Propagate(value);
        }

        internal void Propagate(bool active)
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToArray())
            {
                if (active)
                {
                    behaviour.Wake();
                }
                else
                {
                    behaviour.Sleep();
                    var mono = behaviour as MonoBehaviour;
                    if (mono != null)
                        mono.StopAllCoroutines();
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    child.gameObject.Propagate(active);
            }
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Where(c => !(c is Transform)))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (var child in transform.children)
                child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        internal bool enabledSelf = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                enabledSelf = value;
                if (!awoken || !gameObject.activeInHierarchy)
                    return;
                if (value)
                    Wake();
                else
                    Sleep();
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (enabledSelf && !onEnabled)
            {
                onEnabled = true;
                Call("OnEnable");
            }
        }

        internal void Sleep()
        {
            if (onEnabled)
            {
                onEnabled = false;
                Call("OnDisable");
            }
        }

        /// <summary>
        /// Calls the script's own message method (Awake, Start, Update...) when it has one.
        /// </summary>
        internal void Call(string message)
        {
            var type = GetType();
            MethodInfo method;
            var key = type.FullName + "." + message;
            if (!Methods.TryGetValue(key, out method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                Methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                // A script's exception leaves RunFrame and stops the rest of that frame, whereas
                // Unity logs such exceptions and goes on.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine up to its first yield now; the rest runs a step a frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no check for an inactive object: Unity refuses to start a coroutine there,
            // while this stub starts it.
            var coroutine = new Coroutine(routine);
            if (coroutine.MoveNext())
                coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        internal void StepCoroutines(float deltaTime)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && !coroutine.Step(deltaTime))
                    coroutines.Remove(coroutine);
            }
        }
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        private readonly int startFrame = Engine.frame;
        private float waitLeft;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool MoveNext()
        {
            if (!routine.MoveNext())
                return false;
            // Only WaitForSeconds delays. Any other yielded value, a nested IEnumerator included,
            // resumes next frame, whereas Unity runs a yielded IEnumerator as a nested coroutine
            // and waits for it.
            var wait = routine.Current as WaitForSeconds;
            waitLeft = wait != null ? wait.seconds : 0;
            return true;
        }

        /// <summary>
        /// A routine resumes from the frame after the one it started in.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            if (startFrame == Engine.frame)
                return true;
            waitLeft -= deltaTime;
            return waitLeft > 0 || MoveNext();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Position is the parent's position plus the local one: the tree carries translation only.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTrans;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentTrans == null ? localPosition : parentTrans.position + localPosition; }
            set { localPosition = parentTrans == null ? value : value - parentTrans.position; }
        }

        public Transform parent
        {
            get { return parentTrans; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// A parent within this transform's own subtree is not refused here, unlike Unity, and
        /// makes a loop in the tree.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            if (parentTrans != null)
                parentTrans.children.Remove(this);
            parentTrans = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            // Setting keeps x and y and sets z to 0, unlike Unity, whose anchoredPosition is
            // measured from the anchors and leaves z alone.
            set { localPosition = value; }
        }
    }
}
