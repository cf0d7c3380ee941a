// Stand-in for the Unity engine: the scene's objects, their components and the player loop a host calls once per frame.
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

        /// <summary>
        /// Only a GameObject is destroyed here, and at once. Unity also removes a Component passed
        /// in, and destroys at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null) return;
            foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
            go.transform.parent = null;
            Player.objects.Remove(go);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        // Clones a GameObject with its components; an inactive original stands for a prefab asset, so the clone joins the scene active.
        public static Object Instantiate(Object original)
        {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : (GameObject)original;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.tag = source.tag;
            clone.transform.position = source.transform.position;
            clone.transform.rotation = source.transform.rotation;
            clone.transform.localScale = source.transform.localScale;
            // Only the source's own components are copied here and its children are not cloned,
            // unlike Unity, which copies the whole hierarchy.
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                MonoBehaviour b = copy as MonoBehaviour;
                if (b != null) b.awoken = b.started = false;
                clone.components.Add(copy);
                Player.Awake(copy);
            }
            return comp != null ? clone.components[source.components.IndexOf(comp)] : clone;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Player.objects.Where(o => o.active).SelectMany(o => o.components).FirstOrDefault(c => type.IsInstanceOfType(c));
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        private bool _active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Player.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (value) foreach (Component c in components.ToArray()) Player.Awake(c);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == className && typeof(Component).IsAssignableFrom(t));
            return AddComponent(type);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Player.Awake(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }

        // Calls a method by name on every script of this object; one that returns IEnumerator runs as a coroutine.
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Player.Find(b.GetType(), methodName, 1);
                // A missing receiver is passed over silently here, while Unity by default logs an
                // error.
                if (m == null) continue;
                IEnumerator routine = m.Invoke(b, new object[] { value }) as IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (Player.Step(c)) Player.coroutines.Add(c);
            return c;
        }
    }

    public class Transform : Component
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        // Keeps the world pose, as the engine does: no parent here ever moves.
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
            }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, localScale); } }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    // The player loop: the host calls Frame once a frame.
    public static class Player
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        public static bool Busy { get { return coroutines.Count > 0; } }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            GL.lines.Clear();
            foreach (MonoBehaviour b in Live()) if (!b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToArray()) if (!Step(c)) coroutines.Remove(c);
            foreach (MonoBehaviour b in Live()) if (b.started) Call(b, "LateUpdate");
            foreach (MonoBehaviour b in Live()) if (b.GetComponent<Camera>() != null) Call(b, "OnPostRender");
            GUI.BeginFrame();
            // OnGUI runs once a frame here; Unity calls it several times a frame, once per GUI
            // event such as layout and repaint.
            foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
        }

        static MonoBehaviour[] Live()
        {
            return objects.Where(o => o.active).SelectMany(o => o.components).OfType<MonoBehaviour>()
                .Where(b => b.enabled).ToArray();
        }

        internal static void Awake(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.awoken || !b.gameObject.active) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                if (m != null) return m;
            }
            return null;
        }

        // A message that throws is logged and the frame goes on, as the engine does.
        static void Call(MonoBehaviour b, string message)
        {
            MethodInfo m = Find(b.GetType(), message, 0);
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        // Runs a coroutine to its next yield; false once it has ended.
        internal static bool Step(Coroutine c)
        {
            // Only an unfinished WWW holds a coroutine here. Any other yielded value, such as a
            // nested Coroutine, resumes the next frame, unlike Unity.
            WWW wait = c.routine.Current as WWW;
            if (wait != null && !wait.isDone) return true;
            try { return c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); return false; }
        }
    }
}
