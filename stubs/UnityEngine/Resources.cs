// Stands in for UnityEngine.Resources and TextAsset: loads plain-text prefabs and text files from AppContext.BaseDirectory/Resources/.
//
// Text prefab format (file Resources/P.prefab, loaded by the path P without extension):
//   # a comment; blank lines are skipped
//   UIPanel, MainScreenControll            first line(s) with neither ':' nor '=': the root's component class names
//   Child/Path: UILabel, BoxCollider       a child (path of names separated by '/', missing parents created blank)
//                                          carrying these components; nothing after ':' makes a blank child
//   !Child/Path: Component                 the same child, inactive (as a panel the code shows with SetActive(true))
//   m_Field = 3                            a field of the root: an array/List given that length, or a number/bool/string/enum value
//   m_Field = 1, 2, 3, 4                   a Vector2/3/4 value (as a panel's clipRange); a settable property works too
//                                          (Child/Path.localPosition = 0, 10, 0)
//   m_Field = Child/Path                   a field referring to a child of this prefab (its GameObject, Transform or component); "." the root
//   m_Field = Other/Path                   otherwise a reference to the prefab or asset loaded by that path (Resources.Load)
//   m_Field = A/B, C/D                     an array or List of such references
//   m_Field = null                         left null: no placeholder
//   Child/Path.m_Field = ...               the same for a field of a component on a child
// Component names are looked up by class name in every loaded assembly. The field goes to the first component
// of the object that has a field of that name. Values are trimmed; a string value may be quoted "like this".
// After that, each public or [SerializeField] field of a Component or GameObject type (or an array of them given a
// length) that is still null gets a blank child named after the field carrying that component: the placeholder for
// the missing layout. Placeholders of engine and NGUI types are active; placeholders of game scripts are inactive (so
// their Awake/Start wait until the game shows them) and get placeholders of their own, 3 levels deep at most.
// A loaded prefab is an inactive template: outside the scene, its scripts run only on instances (Instantiate).
//
// Other files: P.txt, P.xml, P.bytes, P.json or P with no extension is a TextAsset.
// A path with no file gives: for an asked art type (Texture, Material, AudioClip, Shader, Font...) a blank object of that type;
// for GameObject a blank GameObject template carrying UIAtlas, UIFont, UITexture and the particle components when the path is art (its first folder is Data, Atlas, Font(s),
// Texture(s), Sound(s), Particle(s), Effect(s), Material(s)), else null; for no type, null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public byte[] bytes { get { return m_Bytes; } }
        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }
        public override string ToString() { return text; }
    }

    public class Font : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExt = { ".txt", ".xml", ".bytes", ".json", "" };
        static readonly string[] s_ArtFolders = { "data", "atlas", "font", "fonts", "texture", "textures", "sound", "sounds", "particle", "particles", "effect", "effects", "material", "materials" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim().Trim('/');
            Type type = systemTypeInstance;
            Object o = LoadFile(path);
            if (o != null)
            {
                if (type == null || type.IsInstanceOfType(o)) return o;
                if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
                return null;
            }
            string key = "blank:" + (type != null ? type.FullName : "") + ":" + path;
            if (s_Cache.TryGetValue(key, out o)) return o;
            if (type == null) return null;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                if (!IsArtPath(path)) return null;
                o = new GameObject(LastName(path), false);
                // blank art: a GameObject carrying what atlas, font, texture and particle prefabs carry
                foreach (string art in new[] { "UIAtlas", "UIFont", "UITexture", "ParticleSystem", "ParticleEmitter", "ParticleRenderer", "ParticleAnimator" })
                {
                    Type t = PrefabBuilder.FindType(art);
                    if (t != null) ((GameObject)o).AddComponent(t);
                }
                // a texture prefab shows its texture
                Component tex = ((GameObject)o).GetComponent(PrefabBuilder.FindType("UITexture"));
                if (tex != null) tex.GetType().GetProperty("mainTexture").SetValue(tex, new Texture2D(1, 1) { name = LastName(path) });
            }
            else if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(TextAsset)) return null;
            else
            {
                o = (Object)Object.CreateInstance(type);
                o.name = LastName(path);
            }
            s_Cache[key] = o;
            return o;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object assetToUnload) { }

        static string LastName(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }
        static bool IsArtPath(string path)
        {
            int i = path.IndexOf('/');
            string first = (i < 0 ? path : path.Substring(0, i)).ToLowerInvariant();
            return Array.IndexOf(s_ArtFolders, first) >= 0;
        }

        // The file for path+ext under Resources/, matching names without case as Unity does.
        static string FindFile(string path, string ext)
        {
            string exact = Path.Combine(Root, path) + ext;
            if (File.Exists(exact)) return exact;
            string dir = Root;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir)) return null;
                bool last = i == parts.Length - 1;
                string want = last ? parts[i] + ext : parts[i];
                string found = null;
                foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(e), want, StringComparison.OrdinalIgnoreCase)) { found = e; break; }
                if (found == null) return null;
                dir = found;
            }
            return dir;
        }

        static Object LoadFile(string path)
        {
            Object o;
            if (s_Cache.TryGetValue(path, out o)) return o;
            string file = FindFile(path, ".prefab");
            if (file != null)
            {
                GameObject go = new GameObject(LastName(path), false);
                s_Cache[path] = go;
                try { PrefabBuilder.Build(go, File.ReadAllLines(file, Encoding.UTF8), path); }
                catch (Exception e) { Debug.LogError("Prefab " + path + ": " + e.Message); }
                return go;
            }
            foreach (string ext in s_TextExt)
            {
                file = FindFile(path, ext);
                if (file == null) continue;
                TextAsset t = new TextAsset();
                t.name = LastName(path);
                t.m_Bytes = File.ReadAllBytes(file);
                s_Cache[path] = t;
                return t;
            }
            return null;
        }

        // Builds a text prefab into the template root (format at the top of this file).
        static class PrefabBuilder
        {
            static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

            internal static void Build(GameObject root, string[] lines, string path)
            {
                List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
                bool header = true;
                foreach (string raw in lines)
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
                    int eq = line.IndexOf(" = ");
                    if (eq < 0 && line.EndsWith(" =")) eq = line.Length - 2;
                    int colon = line.IndexOf(':');
                    if (eq >= 0 && (colon < 0 || colon > eq))
                    {
                        header = false;
                        fields.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 2).Trim()));
                    }
                    else if (colon >= 0)
                    {
                        header = false;
                        GameObject child = MakePath(root, line.Substring(0, colon).Trim().TrimStart('!'));
                        AddComponents(child, line.Substring(colon + 1), path);
                        if (line.StartsWith("!")) child.m_ActiveSelf = false;
                    }
                    else if (header) AddComponents(root, line, path);
                    else Debug.LogError("Prefab " + path + ": cannot read line '" + line + "'");
                }
                foreach (KeyValuePair<string, string> f in fields) SetField(root, f.Key, f.Value, path);
                List<Component> all = new List<Component>(root.GetComponentsInChildren<Component>(true));
                foreach (Component c in all) AddPlaceholders(c, 0, new List<Type>());
            }

            static void AddComponents(GameObject go, string names, string path)
            {
                foreach (string n in names.Split(','))
                {
                    string name = n.Trim();
                    if (name.Length == 0) continue;
                    Type t = FindType(name);
                    if (t == null) { Debug.LogError("Prefab " + path + ": no component class " + name); continue; }
                    if (t == typeof(Transform)) continue;
                    Component c = (Component)Object.CreateInstance(t);
                    go.AddTemplateComponent(c);
                }
            }

            static GameObject MakePath(GameObject root, string childPath)
            {
                Transform t = root.transform;
                foreach (string part in childPath.Split('/'))
                {
                    if (part.Length == 0) continue;
                    Transform c = t.Find(part);
                    if (c == null) c = NewChild(t, part).transform;
                    t = c;
                }
                return t.gameObject;
            }
            static GameObject NewChild(Transform parent, string name)
            {
                GameObject go = new GameObject(name, false);
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
                return go;
            }

            internal static Type FindType(string name)
            {
                Type t;
                if (s_Types.TryGetValue(name, out t)) return t;
                foreach (string an in new[] { "Assembly-CSharp", "Plugins" })
                    try { Assembly.Load(an); } catch { }
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type c in types)
                        if (c != null && (c.Name == name || c.FullName == name) && typeof(Component).IsAssignableFrom(c) && !c.IsAbstract)
                        { t = c; break; }
                    if (t != null) break;
                }
                s_Types[name] = t;
                return t;
            }

            static void SetField(GameObject root, string left, string value, string path)
            {
                GameObject target = root;
                string fieldName = left;
                int dot = left.LastIndexOf('.');
                if (dot >= 0)
                {
                    Transform c = root.transform.Find(left.Substring(0, dot));
                    if (c == null) { Debug.LogError("Prefab " + path + ": no child " + left.Substring(0, dot)); return; }
                    target = c.gameObject;
                    fieldName = left.Substring(dot + 1);
                }
                foreach (Component comp in target.m_Components)
                {
                    FieldInfo f = FindField(comp.GetType(), fieldName);
                    PropertyInfo prop = f == null ? comp.GetType().GetProperty(fieldName) : null;
                    if (prop != null && prop.CanWrite)
                    {
                        try { prop.SetValue(comp, Parse(root, prop.PropertyType, value, path)); }
                        catch (Exception e) { Debug.LogError("Prefab " + path + ": " + left + " = " + value + ": " + e.Message); }
                        return;
                    }
                    if (f == null) continue;
                    if (value == "null") s_LeftNull.Add(comp.GetHashCode() + "." + f.Name);   // "m_Field = null": no placeholder
                    try { f.SetValue(comp, Parse(root, f.FieldType, value, path)); }
                    catch (Exception e) { Debug.LogError("Prefab " + path + ": " + left + " = " + value + ": " + e.Message); }
                    return;
                }
                Debug.LogError("Prefab " + path + ": no field " + left);
            }
            static FieldInfo FindField(Type type, string name)
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    BindingFlags vis = t.Assembly == typeof(Object).Assembly ? BindingFlags.Public : BindingFlags.Public | BindingFlags.NonPublic;
                    FieldInfo f = t.GetField(name, BindingFlags.Instance | vis | BindingFlags.DeclaredOnly);
                    if (f != null) return f;
                }
                return null;
            }

            static object Parse(GameObject root, Type type, string value, string path)
            {
                if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\"")) value = value.Substring(1, value.Length - 2);
                if (type == typeof(string)) return value;
                if (type.IsEnum) return Enum.Parse(type, value, true);
                if (type == typeof(bool)) return bool.Parse(value);
                if (type.IsPrimitive) return Convert.ChangeType(double.Parse(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4))
                {
                    float[] v = new float[4];
                    string[] parts = value.Split(',');
                    for (int i = 0; i < parts.Length && i < 4; i++) v[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                    return type == typeof(Vector2) ? new Vector2(v[0], v[1]) : type == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Vector4(v[0], v[1], v[2], v[3]);
                }
                Type elem = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                int n;
                if (elem != null)
                {
                    List<object> items = new List<object>();
                    if (int.TryParse(value, out n)) for (int i = 0; i < n; i++) items.Add(elem.IsValueType ? Activator.CreateInstance(elem) : null);
                    else foreach (string part in value.Split(',')) items.Add(Reference(root, elem, part.Trim()));
                    if (type.IsArray)
                    {
                        Array a = Array.CreateInstance(elem, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    IList l = (IList)Activator.CreateInstance(type);
                    foreach (object o in items) l.Add(o);
                    return l;
                }
                return Reference(root, type, value);
            }

            static object Reference(GameObject root, Type type, string value)
            {
                if (value == "null" || value.Length == 0) return null;
                Transform child = value == "." ? root.transform : root.transform.Find(value);   // "." is the root itself
                Object o = child != null ? child.gameObject : Load(value, typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                if (o is GameObject && type != typeof(GameObject) && typeof(Component).IsAssignableFrom(type))
                    o = ((GameObject)o).GetComponent(type);
                if (o != null && !type.IsInstanceOfType(o)) throw new InvalidCastException(value + " is no " + type.Name);
                return o;
            }

            static readonly HashSet<string> s_LeftNull = new HashSet<string>();

            // Blank children for the Component/GameObject fields the file left unset.
            static void AddPlaceholders(Component c, int depth, List<Type> chain)
            {
                Type ct = c.GetType();
                if (!IsGameType(ct) || depth > 3 || chain.Contains(ct)) return;
                chain.Add(ct);
                for (Type t = ct; t != null && IsGameType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), false) || s_LeftNull.Contains(c.GetHashCode() + "." + f.Name)) continue;
                        object v = f.GetValue(c);
                        if (f.FieldType.IsArray)
                        {
                            Array a = v as Array;
                            Type et = f.FieldType.GetElementType();
                            if (a == null || !Placeable(et)) continue;
                            for (int i = 0; i < a.Length; i++)
                                if (a.GetValue(i) == null) a.SetValue(Placeholder(c, f.Name + " " + i, et, depth, chain), i);
                        }
                        else if (v == null && Placeable(f.FieldType))
                            f.SetValue(c, Placeholder(c, f.Name, f.FieldType, depth, chain));
                    }
                }
                chain.Remove(ct);
            }
            static bool IsGameType(Type t)
            {
                string an = t.Assembly.GetName().Name;
                return t.Assembly != typeof(Object).Assembly && an != "Plugins";
            }
            static bool Placeable(Type t)
            {
                return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
            }
            static object Placeholder(Component owner, string name, Type type, int depth, List<Type> chain)
            {
                GameObject go = NewChild(owner.transform, name);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                Component c = (Component)Object.CreateInstance(type);
                go.AddTemplateComponent(c);
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) go.AddTemplateComponent((Component)Object.CreateInstance(rc.m_Type0));
                if (IsGameType(type))
                {
                    go.m_ActiveSelf = false;
                    AddPlaceholders(c, depth + 1, chain);
                }
                return c;
            }
        }
    }
}
