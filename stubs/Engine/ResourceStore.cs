// Stand-in engine internals (not an engine API): UnityEngine.Resources over the project's own files
// in src/Assets/Resources (see EngineSettings.ResourcesPath). Paths are relative to that
// folder, without extension, "/" separated. Loaded assets are cached: loading a path twice gives the
// same object. Files, in their plainest forms:
//
//   <path>.prefab.json  a prefab: one object with its children and components:
//     { "name": "Shop",                      (optional; default the file name)
//       "active": true, "tag": "Untagged", "layer": 5,            (optional)
//       "rect": true,                        (optional: a RectTransform; UI components imply it)
//       "position": [0,0,0], "rotation": [0,0,0] (Euler degrees), "scale": [1,1,1],
//       "anchoredPosition": [0,0], "sizeDelta": [100,100],
//       "anchorMin": [0.5,0.5], "anchorMax": [0.5,0.5], "pivot": [0.5,0.5],      (all optional, local)
//       "components": [ { "type": "Full.Type.Name", "enabled": true,
//                         "fields": { "fieldName": value, ... } } ],
//       "children": [ { ...the same form... } ] }
//     Field values are JsonUtility's forms: numbers, booleans, strings, enums as numbers or names,
//     arrays, objects for [Serializable] classes and structs (vectors and colours also as [x, y, z(, w)]).
//     A field holding an engine object (GameObject, a component, Sprite, ScriptableObject, ...) is a
//     string: "." names the prefab's root and "./A/B" an object inside this prefab (the field gets that
//     object, its Transform, or its component of the field's type); any other string is a Resources path
//     (another prefab, an asset, art). null leaves the field empty; a field not given gets a placeholder
//     (Stubs.Engine.Placeholders). A loaded prefab is an inactive template outside the scene: Instantiate
//     copies it.
//
//   <path>.asset.json   a ScriptableObject (or a PhysicsMaterial2D with its bounciness and friction): { "type": "Full.Type.Name", "data": { ...JsonUtility JSON... } }
//     with engine-object fields as Resources paths. Awake and OnEnable run after the data is read.
//
//   <path>.json / .txt / .bytes / .csv / .xml   a TextAsset (text and bytes).
//
// Art (Sprite, Texture2D, AudioClip, Material, Font, ...) never ships: loading such a type by any
// path gives a blank asset named after the path's last part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    public static class ResourceStore
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> _blanks = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Type, string> _assetPathByType = new Dictionary<Type, string>();
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        private const string PrefabExt = ".prefab.json";
        private const string AssetExt = ".asset.json";

        /// <summary>Forgets every loaded asset (a fresh start).</summary>
        public static void Clear()
        {
            _loaded.Clear();
            _blanks.Clear();
            _assetPathByType.Clear();
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim().Trim('/');
        }

        private static string FullPath(string relative)
        {
            var root = EngineSettings.ResourcesPath;
            return root == null ? null : Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>Resources.Load: the asset at path that is (or carries) the type, else null.</summary>
        public static Object Load(string path, Type type)
        {
            path = Normalize(path);
            type = type ?? typeof(Object);
            var asset = LoadAny(path, type);
            var fitted = Fit(asset, type);
            if (fitted != null)
            {
                return fitted;
            }
            if (typeof(IBlankAsset).IsAssignableFrom(type) && !type.IsAbstract && path.Length > 0)
            {
                return Blank(type, path.Substring(path.LastIndexOf('/') + 1), path);
            }
            return null;
        }

        /// <summary>Resources.LoadAll: every asset in the folder (and its subfolders) that fits the type.</summary>
        public static Object[] LoadAll(string folder, Type type)
        {
            folder = Normalize(folder);
            type = type ?? typeof(Object);
            var result = new List<Object>();
            var dir = FullPath(folder);
            if (dir == null || !Directory.Exists(dir))
            {
                var single = Load(folder, type);
                if (single != null && !(single is IBlankAsset))
                {
                    result.Add(single);
                }
                return result.ToArray();
            }
            var root = EngineSettings.ResourcesPath;
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var rel = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
                var assetPath = StripExtension(rel);
                if (assetPath == null || !seen.Add(assetPath))
                {
                    continue;
                }
                var fitted = Fit(LoadAny(assetPath, type), type);
                if (fitted != null)
                {
                    result.Add(fitted);
                }
            }
            return result.ToArray();
        }

        private static string StripExtension(string rel)
        {
            if (rel.EndsWith(PrefabExt, StringComparison.OrdinalIgnoreCase))
            {
                return rel.Substring(0, rel.Length - PrefabExt.Length);
            }
            if (rel.EndsWith(AssetExt, StringComparison.OrdinalIgnoreCase))
            {
                return rel.Substring(0, rel.Length - AssetExt.Length);
            }
            foreach (var ext in TextExtensions)
            {
                if (rel.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    return rel.Substring(0, rel.Length - ext.Length);
                }
            }
            return null;
        }

        /// <summary>The asset itself when it is of the type; for a prefab and a component type, the root's component.</summary>
        private static Object Fit(Object asset, Type type)
        {
            if (asset == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            if (asset is GameObject g2 && type.IsInterface)
            {
                return g2.GetComponent(type);
            }
            return null;
        }

        private static Object LoadAny(string path, Type wanted)
        {
            if (path.Length == 0)
            {
                return null;
            }
            if (_loaded.TryGetValue(path, out var cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            var full = FullPath(path);
            if (full == null)
            {
                return null;
            }
            try
            {
                if (File.Exists(full + PrefabExt))
                {
                    return LoadPrefab(path, full + PrefabExt);
                }
                if (File.Exists(full + AssetExt))
                {
                    return LoadAsset(path, full + AssetExt);
                }
                foreach (var ext in TextExtensions)
                {
                    if (File.Exists(full + ext))
                    {
                        var text = new TextAsset();
                        text.name = Path.GetFileName(path);
                        text._bytes = File.ReadAllBytes(full + ext);
                        _loaded[path] = text;
                        return text;
                    }
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                Debug.LogError("Resources: could not load '" + path + "': " + e.Message);
            }
            return null;
        }

        /// <summary>A blank art asset, one per path and type.</summary>
        internal static Object Blank(Type type, string name, string key = null)
        {
            if (key == null)
            {
                var blank = (Object)FieldSerializer.NewInstance(type);
                blank.name = name;
                return blank;
            }
            key = type.FullName + ":" + key;
            if (_blanks.TryGetValue(key, out var existing) && Object.IsAlive(existing))
            {
                return existing;
            }
            var made = (Object)FieldSerializer.NewInstance(type);
            made.name = name;
            _blanks[key] = made;
            return made;
        }

        /// <summary>The ScriptableObject asset whose file is named after the type (anywhere under Resources), or null.</summary>
        internal static ScriptableObject LoadAssetByTypeName(Type type)
        {
            if (!_assetPathByType.TryGetValue(type, out var rel))
            {
                rel = null;
                var root = EngineSettings.ResourcesPath;
                if (root != null && Directory.Exists(root))
                {
                    var files = Directory.GetFiles(root, type.Name + AssetExt, SearchOption.AllDirectories);
                    Array.Sort(files, StringComparer.Ordinal);
                    if (files.Length > 0)
                    {
                        rel = StripExtension(Path.GetRelativePath(root, files[0]).Replace(Path.DirectorySeparatorChar, '/'));
                    }
                }
                _assetPathByType[type] = rel;
            }
            if (rel != null && LoadAny(rel, type) is ScriptableObject so && type.IsInstanceOfType(so))
            {
                return so;
            }
            return null;
        }

        // ---- ScriptableObject assets ----

        private static Object LoadAsset(string path, string file)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var typeName = (string)json["type"];
            var type = TypeResolver.Find(typeName);
            if (type == typeof(PhysicsMaterial2D))
            {
                var material = new PhysicsMaterial2D(Path.GetFileName(path));
                material.bounciness = (float?)json["data"]?["bounciness"] ?? 0f;
                material.friction = (float?)json["data"]?["friction"] ?? 0.4f;
                return _loaded[path] = material;
            }
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: '" + path + "' names an unknown ScriptableObject type '" + typeName + "'.");
                return null;
            }
            var data = json["data"] as JObject ?? new JObject();
            ScriptableObject result = null;
            result = Lifecycle.CreateScriptableObject(type, so =>
            {
                so.name = (string)json["name"] ?? Path.GetFileName(path);
                _loaded[path] = so;
                FieldSerializer.Overwrite(data, so, (token, t) => ResolvePath(token, t, null));
            });
            return result;
        }

        /// <summary>An engine object named by a Resources path (or, inside a prefab, "." / "./A/B"; inside a
        /// scene also "/Root/A/B", an object of another root of the same scene).</summary>
        private static Object ResolvePath(JToken token, Type type, GameObject prefabRoot, IList<GameObject> sceneRoots = null)
        {
            if (token.Type != JTokenType.String)
            {
                return null;
            }
            var s = ((string)token).Trim();
            Transform t = null;
            bool local = false;
            if (prefabRoot != null && (s == "." || s.StartsWith("./")))
            {
                local = true;
                t = s == "." ? prefabRoot._transform : Hierarchy.FindChildPath(prefabRoot._transform, s.Substring(2));
            }
            else if (sceneRoots != null && s.StartsWith("/"))
            {
                local = true;
                var parts = s.Substring(1).Split(new[] { '/' }, 2);
                foreach (var r in sceneRoots)
                {
                    if (r.name == parts[0])
                    {
                        t = parts.Length == 1 ? r._transform : Hierarchy.FindChildPath(r._transform, parts[1]);
                        if (t != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (local)
            {
                if (t == null)
                {
                    Debug.LogWarning("Resources: no object '" + s + "' in '" + (prefabRoot != null ? prefabRoot.name : "the scene") + "'.");
                    return null;
                }
                if (type == typeof(GameObject))
                {
                    return t._gameObject;
                }
                if (type == typeof(Transform))
                {
                    return t;
                }
                if (type == typeof(Object))
                {
                    return t._gameObject;
                }
                return t._gameObject.GetComponent(type);
            }
            var loaded = Load(s, type);
            if (loaded == null)
            {
                Debug.LogWarning("Resources: nothing of type " + type.Name + " at '" + s + "'.");
            }
            return loaded;
        }

        // ---- prefabs ----

        private sealed class Pending
        {
            internal Component Component;
            internal JObject Fields;
        }

        private static Object LoadPrefab(string path, string file)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var pending = new List<Pending>();
            var root = BuildObject(json, null, Path.GetFileName(path), pending);
            _loaded[path] = root;
            foreach (var p in pending)
            {
                var explicitNulls = new HashSet<string>();
                if (p.Fields != null)
                {
                    FieldSerializer.Overwrite(p.Fields, p.Component, (token, t) => ResolvePath(token, t, root), explicitNulls);
                }
                FieldSerializer.ApplyDefaults(p.Component);
                Placeholders.Fill(p.Component, 0, explicitNulls);
            }
            return root;
        }

        /// <summary>Builds a scene's objects from their prefab-form entries, not yet awake: each is an
        /// inactive template until WakeScene. Field references may also name "/Root/A/B" (another root
        /// of the same scene).</summary>
        internal static List<GameObject> BuildScene(IList<JObject> entries)
        {
            var roots = new List<GameObject>();
            var pendingByRoot = new List<List<Pending>>();
            foreach (var json in entries)
            {
                var pending = new List<Pending>();
                roots.Add(BuildObject(json, null, "GameObject", pending));
                pendingByRoot.Add(pending);
            }
            for (int i = 0; i < roots.Count; i++)
            {
                var root = roots[i];
                foreach (var p in pendingByRoot[i])
                {
                    var explicitNulls = new HashSet<string>();
                    if (p.Fields != null)
                    {
                        FieldSerializer.Overwrite(p.Fields, p.Component, (token, t) => ResolvePath(token, t, root, roots), explicitNulls);
                    }
                    FieldSerializer.ApplyDefaults(p.Component);
                    Placeholders.Fill(p.Component, 0, explicitNulls);
                }
            }
            return roots;
        }

        /// <summary>Puts a built scene object into the scene as a root (not yet awake).</summary>
        internal static void PlaceInScene(GameObject root)
        {
            root._isTemplate = false;
            root._lastActive = false;
            Registry.AddRoot(root);
        }

        private static GameObject BuildObject(JObject json, Transform parent, string defaultName, List<Pending> pending)
        {
            var go = new GameObject((string)json["name"] ?? defaultName, true);
            go._activeSelf = json["active"] == null || (bool)json["active"];
            if (json["tag"] != null)
            {
                go.tag = (string)json["tag"];
            }
            if (json["layer"] != null)
            {
                go.layer = (int)json["layer"];
            }
            if (parent != null)
            {
                go._isTemplate = false;
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            var components = json["components"] as JArray ?? new JArray();
            bool rect = json["rect"] != null && (bool)json["rect"];
            var types = new List<KeyValuePair<Type, JObject>>();
            foreach (var entry in components.OfType<JObject>())
            {
                var typeName = (string)entry["type"];
                var type = TypeResolver.Find(typeName);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogError("Resources: prefab object '" + go.name + "' names an unknown component type '" + typeName + "'.");
                    continue;
                }
                types.Add(new KeyValuePair<Type, JObject>(type, entry));
                if (type == typeof(RectTransform))
                {
                    rect = true;
                }
            }
            if (rect)
            {
                Lifecycle.UseRectTransform(go);
            }
            ApplyTransform(json, go._transform);
            var claimed = new HashSet<Component>();
            foreach (var pair in types)
            {
                Component c;
                if (pair.Key == typeof(Transform) || pair.Key == typeof(RectTransform))
                {
                    c = go._transform;
                }
                else
                {
                    // a component a listed one required may already be there: use it
                    c = go._components.FirstOrDefault(x => x.GetType() == pair.Key && !claimed.Contains(x))
                        ?? Lifecycle.AddComponent(go, pair.Key, -1);
                }
                claimed.Add(c);
                if (c == null)
                {
                    continue;
                }
                if (c is Behaviour b && pair.Value["enabled"] != null)
                {
                    b.m_Enabled = (bool)pair.Value["enabled"];
                }
                pending.Add(new Pending { Component = c, Fields = pair.Value["fields"] as JObject });
            }
            foreach (var child in (json["children"] as JArray ?? new JArray()).OfType<JObject>())
            {
                BuildObject(child, go._transform, "GameObject", pending);
            }
            return go;
        }

        private static void ApplyTransform(JObject json, Transform t)
        {
            if (Vec(json["position"], out var p))
            {
                t.m_LocalPosition = p;
            }
            if (Vec(json["rotation"], out var r))
            {
                t.m_LocalRotation = Quaternion.Euler(r);
            }
            if (Vec(json["scale"], out var s))
            {
                t.m_LocalScale = s;
            }
            if (t is RectTransform rt)
            {
                if (Vec(json["anchoredPosition"], out var ap))
                {
                    rt.anchoredPosition = ap;
                }
                if (Vec(json["sizeDelta"], out var sd))
                {
                    rt.m_SizeDelta = sd;
                }
                if (Vec(json["anchorMin"], out var amin))
                {
                    rt.m_AnchorMin = amin;
                }
                if (Vec(json["anchorMax"], out var amax))
                {
                    rt.m_AnchorMax = amax;
                }
                if (Vec(json["pivot"], out var pv))
                {
                    rt.m_Pivot = pv;
                }
            }
        }

        private static bool Vec(JToken token, out Vector3 v)
        {
            v = Vector3.zero;
            if (token is JArray a && a.Count >= 2)
            {
                v = new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
                return true;
            }
            if (token is JObject o)
            {
                v = new Vector3((float?)o["x"] ?? 0f, (float?)o["y"] ?? 0f, (float?)o["z"] ?? 0f);
                return true;
            }
            return false;
        }
    }
}
