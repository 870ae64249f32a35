// Stand-in for UnityEngine.Object and ScriptableObject: names, Unity's null rules for destroyed
// objects, Instantiate (a clone of the whole hierarchy with references inside it remapped),
// Destroy at the end of the frame, DontDestroyOnLoad and FindObjectOfType.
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

        string m_Name;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        internal virtual bool IsAlive { get { return !destroyed; } }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.IsAlive;
            bool bNull = ReferenceEquals(b, null) || !b.IsAlive;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // The short type name is used here. Unity prints the full name with its namespace,
            // such as "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject)
            {
                var copy = (T)Cloner.CloneLoose(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Only GameObjects, Components and ScriptableObjects can be cloned here: any other
            // Object, such as a Texture2D, fails this cast. Unity clones such an object.
            GameObject source = original is GameObject go ? go : ((Component)(Object)original).gameObject;
            GameObject clone = Cloner.CloneHierarchy(source, parent);
            if (original is GameObject)
                return (T)(Object)clone;
            int index = source.components.IndexOf((Component)(Object)original);
            return (T)(Object)clone.components[index];
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            Engine.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
                return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            // This moves the root of any object here. Unity acts only on root GameObjects or on
            // components of them, and ignores others with a warning.
            go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyOnLoadScene;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.AllObjects())
            {
                if (type == typeof(GameObject))
                {
                    if (go.activeInHierarchy)
                        return go;
                    continue;
                }
                if (!go.activeInHierarchy)
                    continue;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && c.IsAlive)
                        return c;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            // With T as GameObject this finds nothing, because only components are gathered. Unity
            // returns the active GameObjects in that case.
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    list.AddRange(go.components.OfType<T>());
            return list.ToArray();
        }
    }

    /// <summary>Stand-in for UnityEngine.ScriptableObject: a plain data object.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves the name of a new instance empty; here it is set to the type's name.
            so.name = type.Name;
            return so;
        }
    }

    /// <summary>The copy Instantiate makes, following Unity's serialization rules.</summary>
    internal static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject clone;
            using (Engine.DeferLifecycle())
            {
                clone = CreateCopies(source, parent, map, pairs, true);
                foreach (var (from, to) in pairs)
                    CopyFields(from, to, map);
                if (parent == null)
                    clone.transform.localPosition = source.transform.localPosition;
            }
            Engine.Awaken(clone);
            return clone;
        }

        static GameObject CreateCopies(GameObject source, Transform parent, Dictionary<object, object> map,
            List<(Component, Component)> pairs, bool root)
        {
            var go = new GameObject(root ? source.name + "(Clone)" : source.name, false);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActiveRaw(source.activeSelf);
            map[source] = go;
            foreach (var c in source.components)
            {
                Component copy = c is Transform ? go.AttachRaw(c.GetType(), null) : go.AttachRaw(c.GetType(), c);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
                go.transform.SetParentRaw(parent);
            foreach (var child in source.transform.children.ToArray())
                CreateCopies(child.gameObject, go.transform, map, pairs, false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Serialization.SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            if (from is Transform tf)
            {
                var tt = (Transform)to;
                tt.localPosition = tf.localPosition;
                tt.localScale = tf.localScale;
                tt.eulerAngles = tf.eulerAngles;
                if (from is RectTransform rf && to is RectTransform rt)
                {
                    rt.anchoredPosition = rf.anchoredPosition;
                    rt.sizeDelta = rf.sizeDelta;
                    rt.anchorMin = rf.anchorMin;
                    rt.anchorMax = rf.anchorMax;
                    rt.pivot = rf.pivot;
                }
            }
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            if (value is string || type.IsPrimitive || type.IsEnum || value.GetType().IsValueType && !Serialization.IsPlainClass(value.GetType()))
                return value;
            if (value is Array array)
            {
                var et = value.GetType().GetElementType();
                var copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), et, map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var et = value.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(CopyValue(item, et, map));
                return copy;
            }
            if (Serialization.IsPlainClass(value.GetType()))
            {
                var copy = Serialization.New(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        public static object CloneLoose(object original)
        {
            var copy = Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            CopyFields(original, copy, map);
            return copy;
        }
    }

    /// <summary>Which fields Unity serializes.</summary>
    public static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var fields))
                    return fields;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                    && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                            continue;
                        // Auto-property backing fields are skipped here even when marked [field:
                        // SerializeField]. Unity does serialize those fields.
                        if (f.Name.Contains("k__BackingField"))
                            continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                            continue;
                        if (!IsSerializableType(f.FieldType))
                            continue;
                        list.Add(f);
                    }
                }
                list.Reverse();
                return cache[type] = list.ToArray();
            }
        }

        public static bool IsSerializableType(Type t)
        {
            // Collections of collections pass these checks, such as jagged arrays and lists of
            // lists or of arrays, though Unity serializes none of them.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
                return true;
            // Base-library types marked [Serializable], Dictionary among them, pass here though
            // Unity does not serialize them. Instantiate then shares such a value between the
            // original and the clone.
            return IsPlainClass(t) || t.IsSerializable;
        }

        /// <summary>A new object as Unity's serializer makes it: by its parameterless constructor,
        /// or without running a constructor when it has none.</summary>
        public static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        public static bool IsPlainClass(Type t)
        {
            return !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsPrimitive && !t.IsEnum
                && t != typeof(string) && !t.IsArray && !t.IsGenericType && t.Assembly != typeof(object).Assembly
                && t.Assembly != typeof(Object).Assembly;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
}
