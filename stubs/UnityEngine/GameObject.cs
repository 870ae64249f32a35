// Stand-in for Unity's object model: GameObject with its components, Component, Transform and
// RectTransform (a hierarchy with positions and scales, no rotation maths), Behaviour and
// MonoBehaviour with coroutines. Lifecycle calls (Awake, OnEnable, Start, Update, ...) are made by
// Engine the way Unity makes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal SceneManagement.Scene scene;
        bool m_Active = true;

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that the project does not
        /// define.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool lifecycle)
        {
            this.name = name;
            isAsset = Engine.LoadingAssets;
            var transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset)
            {
                scene = SceneManagement.SceneManager.GetActiveScene();
                Engine.Register(this);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !m_Active)
                    return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveRaw(bool value)
        {
            m_Active = value;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || destroyed)
                return;
            bool before = activeInHierarchy;
            m_Active = value;
            bool after = activeInHierarchy;
            if (before && !after)
                Engine.Deactivate(this);
            else if (!before && after)
                Engine.Awaken(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// RequireComponent and DisallowMultipleComponent are not checked here, unlike Unity, which
        /// adds required components and refuses duplicates.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = AttachRaw(type, null);
            if (activeInHierarchy && !Engine.Deferred)
                Engine.AwakenComponent(component);
            return component;
        }

        internal Component AttachRaw(Type type, Component template)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var old = transform;
                    var rect = new RectTransform();
                    rect.gameObject = this;
                    rect.TakeOver(old);
                    components[0] = rect;
                }
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeSelf)
                return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in go.transform.children)
                Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        /// <summary>
        /// A method that no component has is skipped silently; Unity's default options log an error
        /// when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed)
                    Engine.Call(mb, methodName);
        }

        /// <summary>
        /// Matches exact names only, while Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return Engine.AllObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override bool IsAlive { get { return !destroyed && gameObject != null && !gameObject.destroyed; } }

        public Transform transform { get { return gameObject.transform; } }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }

        public override string ToString()
        {
            return (gameObject != null ? gameObject.name : "null") + " (" + GetType().Name + ")";
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }

        public Vector3 localEulerAngles
        {
            get { return eulerAngles; }
            set { eulerAngles = value; }
        }

        /// <summary>
        /// This class does no rotation maths. rotation and localRotation are the same value, and
        /// neither position nor lossyScale accounts for a parent's rotation as Unity does.
        /// </summary>
        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public Quaternion localRotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            if (m_Parent != null)
                m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var child in children)
                child.m_Parent = this;
            localPosition = old.localPosition;
            localScale = old.localScale;
            eulerAngles = old.eulerAngles;
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null)
                    t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // A root reports 0 here, where Unity gives its index among the scene's roots.
            return m_Parent == null ? 0 : m_Parent.children.IndexOf(this);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Only position is kept when worldPositionStays is true; Unity also keeps world rotation
        /// and scale.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            bool before = gameObject.activeInHierarchy;
            SetParentRaw(parent);
            if (worldPositionStays)
                position = world;
            bool after = gameObject.activeInHierarchy;
            if (before && !after)
                Engine.Deactivate(gameObject);
            else if (!before && after)
                Engine.Awaken(gameObject);
        }

        internal void SetParentRaw(Transform parent)
        {
            if (m_Parent != null)
                m_Parent.children.Remove(this);
            m_Parent = parent;
            if (parent != null)
                parent.children.Add(this);
            else if (!gameObject.isAsset)
                gameObject.scene = SceneManagement.SceneManager.GetActiveScene();
        }

        public void SetAsLastSibling()
        {
            // Roots are not reordered here or in the two sibling methods below, while Unity
            // reorders them among the scene's roots.
            if (m_Parent == null)
                return;
            m_Parent.children.Remove(this);
            m_Parent.children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (m_Parent == null)
                return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(0, this);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
                return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Math.Min(index, m_Parent.children.Count), this);
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
            set
            {
                if (m_Parent == null)
                {
                    localPosition = value;
                    return;
                }
                var s = m_Parent.lossyScale;
                var d = value - m_Parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public void Translate(Vector3 translation)
        {
            position += translation;
        }

        /// <summary>
        /// Angles are added component-wise to eulerAngles rather than composed as local-space
        /// rotations as Unity does.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            eulerAngles += new Vector3(xAngle, yAngle, zAngle);
        }

        public void Rotate(Vector3 eulers)
        {
            eulerAngles += eulers;
        }

        /// <summary>
        /// Matches direct children by exact name only; Unity's Transform.Find also takes a path
        /// through descendants.
        /// </summary>
        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Size comes from sizeDelta alone; Unity adds the parent's size times anchorMax minus
        /// anchorMin.
        /// </summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }

        /// <summary>
        /// Writes sizeDelta directly, while Unity subtracts the parent's anchored share first.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (awoken && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value)
                        Engine.Enable(this);
                    else
                        Engine.Disable(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }

        internal virtual void EngineAwake() { }

        internal virtual void EngineEnable() { }

        internal virtual void EngineUpdate() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null)
                return;
            routine.Stop();
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.Holds(routine)).ToList())
                StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToList())
                c.Stop();
            coroutines.Clear();
        }

        /// <summary>
        /// Runs as a coroutine here, so StopAllCoroutines cancels it; in Unity, StopAllCoroutines
        /// leaves Invoke calls pending.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time));
        }

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
