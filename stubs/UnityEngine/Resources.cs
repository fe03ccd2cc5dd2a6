// Stand-in for the Unity engine: Resources and JsonUtility. Prefabs are views (<path>.json, built into a template
// GameObject kept out of the scene), art is a blank PNG (Texture2D/Sprite), a ScriptableObject asset a JSON file of its fields.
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
    /// <summary>
    /// Resolves load paths against files under Application.dataPath/Resources and caches each
    /// result by path and requested type, loading again only once the cached object reads as null.
    /// A PNG gives a texture or sprite, while a JSON file gives either a ScriptableObject populated
    /// through JsonUtility's settings or a view that Views builds into a GameObject. Views looks up
    /// component types by name across the loaded assemblies and applies a named view file's keys
    /// before the spec's own. It adds the listed components and fills their serialized fields from
    /// keys of the form TypeName.fieldName, searched along the base types. An unset reference takes
    /// a matching component already gathered on the object or its ancestors (for types outside the
    /// engine assembly), or else a new child object; assets and serializable objects are made
    /// blank, and nesting past depth 24 throws.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
        internal static string Root => Path.Combine(Application.dataPath, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (s_cache.TryGetValue((path, type), out Object cached) && cached != null) return cached;
            Object o = LoadFile(path, type);
            if (o != null) { o.m_name = Path.GetFileName(path); s_cache[(path, type)] = o; }
            return o;
        }

        internal static void Clear() => s_cache.Clear();

        static Object LoadFile(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            bool png = File.Exists(file + ".png"), json = File.Exists(file + ".json");
            if (png && (type == typeof(Object) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)))
            {
                byte[] b = File.ReadAllBytes(file + ".png");
                // Only the PNG header is read: the big-endian width and height at bytes 16 and 20.
                // The texture therefore carries a size and no pixels, unlike Unity, which imports
                // the image itself.
                int W(int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
                var tex = new Texture2D(W(16), W(20)) { m_name = Path.GetFileName(path) };
                // Any PNG gives a whole-image sprite with a centred pivot at 100 pixels per unit,
                // where Unity returns a sprite only for an image imported as one.
                return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            if (json && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                // The asset is a JSON file of its serialized fields, where Unity reads the
                // serialized .asset.
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), so, JsonUtility.Settings);
                return so;
            }
            if (json && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject go = Views.Build(path);
                return type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            return null;
        }
    }

    /// <summary>JSON of the public and [SerializeField] fields, as Unity's serializer writes them (through Newtonsoft.Json).</summary>
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SerializedFields() };
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);

        class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Views.SerializedFieldsOf(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(member, ms);
                p.Writable = p.Readable = true;
                return p;
            }
        }
    }

    /// <summary>Builds a view (see the team's view format) into a template GameObject that stays out of the scene.</summary>
    internal static class Views
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly Assembly s_engine = typeof(Object).Assembly;

        internal static GameObject Build(string path)
        {
            var go = new GameObject(Path.GetFileName(path), true);
            Build(go, Spec(path), new Dictionary<string, JToken>(), new List<Component>(), null, 0);
            return go;
        }

        static JObject Spec(string path) => JObject.Parse(File.ReadAllText(Path.Combine(Resources.Root, path + ".json")));

        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            if (t == null) throw new ArgumentException("View names an unknown component type: " + name);
            return s_types[name] = t;
        }

        internal static IEnumerable<FieldInfo> SerializedFieldsOf(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        // The view spec: its own keys over those of the view file it names.
        static void Build(GameObject go, JObject spec, Dictionary<string, JToken> outer, List<Component> ancestors, Type required, int depth)
        {
            if (depth > 24)
            {
                var names = new List<string>();
                for (Transform t = go.transform; t != null; t = t.parent) names.Add(t.name + ":" + string.Join("+", t.gameObject.m_components.Skip(1).Select(c => c.GetType().Name)));
                throw new InvalidOperationException("View nesting too deep at " + string.Join(" < ", names));
            }
            var fields = new Dictionary<string, JToken>(outer);
            if (spec["view"] != null)
            {
                JObject file = Spec((string)spec["view"]);
                foreach (var p in (file["fields"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) fields[p.Name] = p.Value;
                if (file["name"] != null) go.m_name = (string)file["name"];
                if (file["active"] != null) go.m_activeSelf = (bool)file["active"];
                AddComponents(go, file);
            }
            foreach (var p in (spec["fields"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) fields[p.Name] = p.Value;
            if (spec["name"] != null) go.m_name = (string)spec["name"];
            if (spec["active"] != null) go.m_activeSelf = (bool)spec["active"];
            AddComponents(go, spec);
            if (required != null && required != typeof(GameObject) && go.GetComponent(required) == null && !required.IsAbstract) go.AddComponent(required);
            var chain = ancestors.Concat(go.m_components.Skip(1)).ToList();
            foreach (Component c in go.m_components.Skip(1).ToList()) Fill(c, c.GetType(), go, fields, chain, depth);
            // "children": plain child objects that no field names (e.g. the rows of a list), each a nested view
            foreach (JObject c in (spec["children"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var child = new GameObject("child", true);
                child.transform.SetParent(go.transform, false);
                Build(child, c, fields, chain, null, depth + 1);
            }
        }

        static void AddComponents(GameObject go, JObject spec)
        {
            foreach (JToken n in (spec["components"] as JArray) ?? new JArray())
            {
                Type t = FindType((string)n);
                if (go.GetComponent(t) == null) go.AddComponent(t);
            }
        }

        // Fills the serialized fields of a component (or of a plain [Serializable] object it holds).
        static void Fill(object target, Type type, GameObject owner, Dictionary<string, JToken> fields, List<Component> chain, int depth)
        {
            foreach (FieldInfo f in SerializedFieldsOf(type).Where(x => Cloner.UnityType(x.FieldType)))
            {
                JToken spec = null;
                for (Type t = type; spec == null && t != null; t = t.BaseType) fields.TryGetValue(t.Name + "." + f.Name, out spec);
                object value = f.GetValue(target);
                Type ft = f.FieldType;
                Type elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (elem != null)
                {
                    IList list;
                    if (spec is JArray arr)
                    {
                        list = NewList(ft, elem, arr.Count);
                        for (int i = 0; i < arr.Count; i++) list[i] = Element(elem, arr[i], f.Name + i, owner, fields, chain, depth);
                    }
                    else
                    {
                        int n = spec != null ? (int)spec : value is IList old ? old.Count : 0;
                        list = NewList(ft, elem, n);
                        for (int i = 0; i < n; i++)
                            list[i] = spec == null && ((IList)value)[i] != null ? ((IList)value)[i] : Make(elem, null, null, f.Name + i, owner, fields, chain, depth);
                    }
                    f.SetValue(target, list);
                }
                else if (spec != null) f.SetValue(target, Element(ft, spec, f.Name, owner, fields, chain, depth));
                else if (value == null || value is Object o && o == null) f.SetValue(target, Make(ft, null, null, f.Name, owner, fields, chain, depth));
            }
        }

        static IList NewList(Type listType, Type elem, int n)
        {
            if (listType.IsArray) return Array.CreateInstance(elem, n);
            var l = (IList)Activator.CreateInstance(listType);
            for (int i = 0; i < n; i++) l.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
            return l;
        }

        // A value given in the view: a nested view (object), a component type name (string) for a reference, the Resources path
        // of an asset (string), else a plain value.
        static object Element(Type t, JToken spec, string name, GameObject owner, Dictionary<string, JToken> fields, List<Component> chain, int depth)
        {
            bool reference = typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject);
            if (reference && spec is JObject view) return Make(t, view, null, name, owner, fields, chain, depth);
            if (reference && spec.Type == JTokenType.String) return Make(t, null, FindType((string)spec), name, owner, fields, chain, depth);
            if (spec.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(t) && spec.Type == JTokenType.String) return Resources.Load((string)spec, t);
            return spec.ToObject(t);
        }

        // A blank value of the type: a child object with the component (or the ancestor that has it), a blank asset, an empty string, a new serializable object.
        static object Make(Type t, JObject view, Type concrete, string name, GameObject owner, Dictionary<string, JToken> fields, List<Component> chain, int depth)
        {
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                if (view == null && concrete == null)
                {
                    Component a = t.Assembly != s_engine ? chain.LastOrDefault(c => t.IsInstanceOfType(c)) : null;
                    // A Graphic (a button's target graphic) is the one beside it, else an Image there, as Unity makes a UI button.
                    if (t == typeof(UI.Graphic)) a = owner.GetComponent<UI.Graphic>() ?? owner.AddComponent<UI.Image>();
                    if (a != null || t.IsAbstract) return a;
                }
                var child = new GameObject(name, true);
                child.transform.SetParent(owner.transform, false);
                Build(child, view ?? new JObject(), fields, chain, concrete ?? t, depth + 1);
                return t == typeof(GameObject) ? child : (object)child.GetComponent(t);
            }
            if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { m_name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { m_name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return t.IsAbstract ? null : ScriptableObject.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(t, true);
            if (t == typeof(string)) return "";
            if (t.IsClass && Cloner.UnityType(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && depth < 10)
            {
                object o = Activator.CreateInstance(t);
                Fill(o, t, owner, fields, chain, depth + 1);
                return o;
            }
            return null;
        }
    }
}
