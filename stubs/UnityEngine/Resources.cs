// Stand-in for UnityEngine.Resources and JsonUtility. JsonUtility follows Unity's rules (public and
// [SerializeField] fields of [Serializable] classes, arrays and List<T>; no properties, no
// dictionaries) and hands the work to Newtonsoft.Json. Resources.Load reads the game's data from
// the Resources folder beside the build: a ScriptableObject or prefab is <path>.json read with the
// JsonUtility rules, where a nested object in a field of a Component type is a component added on
// the prefab's GameObject, in a ScriptableObject field a new instance, and in a GameObject field a
// child object ({"name", "tag", "layer", "active", "position", "scale", "components": {"Type":
// {fields}}, "children": [...]}); the prefab's own object takes "$tag", "$layer" and "$components"
// the same way. A TextAsset is <path>.txt. Sprites, textures and audio clips are blank placeholders
// named after the path. A missing data file gives null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                if (Serialization.IsPlainClass(property.PropertyType))
                    property.Converter = NullAsNewConverter.Instance;
                return property;
            }
        }
    }

    /// <summary>Unity's serializer has no null for a [Serializable] class: a null in the JSON
    /// gives a new default instance.</summary>
    sealed class NullAsNewConverter : JsonConverter
    {
        public static readonly NullAsNewConverter Instance = new NullAsNewConverter();

        public override bool CanWrite { get { return false; } }
        public override bool CanConvert(Type objectType) { return true; }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return Serialization.New(objectType);
            var value = Serialization.New(objectType);
            serializer.Populate(reader, value);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static string root;

        /// <summary>Stand-in only: the folder the data is read from (UNITY_RESOURCES, else Resources
        /// beside the program).</summary>
        public static string Root
        {
            get { return root ?? (root = Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources")); }
            set { root = value; cache.Clear(); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue((path, type), out var cached) && cached)
                    return cached;
                var asset = Read(path, type);
                if (asset != null)
                    cache[(path, type)] = asset;
                return asset;
            }
        }

        /// <summary>The end of the player: every loaded asset is gone, so the next load reads the
        /// data again.</summary>
        internal static void UnloadAll()
        {
            lock (cache)
            {
                foreach (var asset in cache.Values)
                {
                    asset.destroyed = true;
                    if (asset is Component c)
                        c.gameObject.destroyed = true;
                }
                cache.Clear();
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Returns an operation that is already finished and frees nothing, while Unity unloads
            // unreferenced assets over the following frames.
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }

        static Object Placeholder(Type type, string path)
        {
            var name = path.Split('/').Last();
            // A Texture2D is always one pixel wide and high here, with no image read from disk.
            Object asset = type == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        static bool IsArt(Type type)
        {
            return type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type) || type == typeof(AudioClip);
        }

        static Object Read(string path, Type type)
        {
            // Sprites, textures and audio clips come back for any path, even one with no file
            // behind it, while Unity returns null for a missing asset; Load caches them like any
            // other asset.
            if (IsArt(type))
                return Placeholder(type, path);
            if (type == typeof(TextAsset))
            {
                // Only a .txt file is looked for here, while Unity also loads a TextAsset from
                // .json, .bytes, .csv and other text extensions.
                var textFile = Path.Combine(Root, path + ".txt");
                return File.Exists(textFile) ? new TextAsset(File.ReadAllText(textFile)) { name = path.Split('/').Last() } : null;
            }
            var file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file))
                return null;
            var json = JObject.Parse(File.ReadAllText(file));
            var name = path.Split('/').Last();
            Engine.LoadingAssets = true;
            try
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var so = ScriptableObject.CreateInstance(type);
                    so.name = name;
                    Populate(so, json, null);
                    return so;
                }
                if (type == typeof(GameObject))
                    return ReadGameObject(json, null, name);
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var go = new GameObject(name);
                    ApplyGameObjectKeys(go, json, "$");
                    var component = go.AttachRaw(type, null);
                    Populate(component, json, go);
                    return component;
                }
                // Any other Object type, such as a material or shader, gives null here even when
                // its .json file exists, while Unity loads those assets.
                return null;
            }
            finally
            {
                Engine.LoadingAssets = false;
            }
        }

        static Type FindType(string name)
        {
            lock (typesByName)
            {
                if (typesByName.TryGetValue(name, out var t))
                    return t;
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
                {
                    try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
                }).FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
                if (t == null)
                    throw new InvalidDataException("No component type " + name);
                return typesByName[name] = t;
            }
        }

        static void ApplyGameObjectKeys(GameObject go, JObject json, string prefix)
        {
            if (json.TryGetValue(prefix + "tag", out var tag))
                go.tag = (string)tag;
            if (json.TryGetValue(prefix + "layer", out var layer))
                go.layer = (int)layer;
            if (json.TryGetValue(prefix + "active", out var active))
                go.SetActiveRaw((bool)active);
            if (json.TryGetValue(prefix + "position", out var position))
                go.transform.localPosition = position.ToObject<Vector3>(JsonUtility.Serializer);
            if (json.TryGetValue(prefix + "scale", out var scale))
                go.transform.localScale = scale.ToObject<Vector3>(JsonUtility.Serializer);
            if (json.TryGetValue(prefix + "components", out var components))
            {
                foreach (var pair in (JObject)components)
                {
                    var component = go.AttachRaw(FindType(pair.Key), null);
                    Populate(component, (JObject)pair.Value, go);
                }
            }
            if (json.TryGetValue(prefix + "children", out var children))
            {
                foreach (JObject child in children)
                    ReadGameObject(child, go.transform, "child");
            }
        }

        static GameObject ReadGameObject(JObject json, Transform parent, string name)
        {
            var go = new GameObject(json.TryGetValue("name", out var n) ? (string)n : name);
            if (parent != null)
                go.transform.SetParentRaw(parent);
            ApplyGameObjectKeys(go, json, "");
            return go;
        }

        static void Populate(object target, JObject json, GameObject owner)
        {
            foreach (var field in Serialization.SerializedFields(target.GetType()))
            {
                if (json.TryGetValue(field.Name, out var token))
                    field.SetValue(target, ReadValue(token, field.FieldType, owner, field.Name));
            }
        }

        static object ReadValue(JToken token, Type type, GameObject owner, string name)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var items = ((JArray)token).Select((t, i) => ReadValue(t, et, owner, name + "_" + i)).ToArray();
                var array = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (var t in (JArray)token)
                    list.Add(ReadValue(t, et, owner, name + "_" + i++));
                return list;
            }
            if (type == typeof(GameObject))
                return ReadGameObject((JObject)token, owner != null ? owner.transform : null, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var json = (JObject)token;
                var actual = json.TryGetValue("$type", out var t) ? FindType((string)t) : type;
                if (owner == null)
                    owner = new GameObject(name);
                var component = owner.AttachRaw(actual, null);
                Populate(component, json, owner);
                return component;
            }
            if (IsArt(type))
                return token.Type == JTokenType.String ? Load((string)token, type) : null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
                var json = (JObject)token;
                obj.name = json.TryGetValue("name", out var n) ? (string)n : name;
                Populate(obj, json, owner);
                return obj;
            }
            if (Serialization.IsPlainClass(type) && token is JObject plain)
            {
                var obj = Serialization.New(type);
                Populate(obj, plain, owner);
                return obj;
            }
            return token.ToObject(type, JsonUtility.Serializer);
        }
    }
}
