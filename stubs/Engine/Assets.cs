// Stand-in for the Unity engine's asset loading: Resources (prefabs, ScriptableObject assets and
// textures from the Resources folder) and AssetBundle (bundles of prefabs and textures).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Loads path.prefab, path.asset or path.png; repeated loads give the same object while it lives.
        static Object Load(string path, Type type)
        {
            string file = Path.Combine(UnityPlayer.ResourcesPath, path);
            string key = file + "|" + (type == typeof(Sprite) ? "Sprite" : "");
            if (Scene.assetCache.TryGetValue(key, out Object cached) && cached && type.IsInstanceOfType(cached)) return cached;
            Object asset = null;
            if (File.Exists(file + ".prefab") && type.IsAssignableFrom(typeof(GameObject)))
                asset = AssetLoader.BuildPrefab(JObject.Parse(File.ReadAllText(file + ".prefab")), null, new Dictionary<string, Material>());
            else if (File.Exists(file + ".asset") && typeof(ScriptableObject).IsAssignableFrom(type))
                asset = AssetLoader.ReadAsset(File.ReadAllText(file + ".asset"), type, Path.GetFileName(path));
            else if (File.Exists(file + ".png") && type == typeof(Sprite))
            {
                Texture2D tex = Load<Texture2D>(path);
                if (tex != null) asset = new Sprite { texture = tex, name = tex.name };
            }
            else if (File.Exists(file + ".png") && type.IsAssignableFrom(typeof(Texture2D)))
            {
                var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                if (tex.LoadImage(File.ReadAllBytes(file + ".png"))) asset = tex;
            }
            if (asset != null) Scene.assetCache[key] = asset;
            return asset;
        }

        // Drops the loaded assets that have been destroyed; nothing else holds memory here.
        public static AsyncOperation UnloadUnusedAssets()
        {
            foreach (string key in Scene.assetCache.Where(e => !e.Value).Select(e => e.Key).ToList())
                Scene.assetCache.Remove(key);
            return new AsyncOperation();
        }

        // The next load of the asset's path reads it from disk again.
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in Scene.assetCache.Where(e => ReferenceEquals(e.Value, assetToUnload)).Select(e => e.Key).ToList())
                Scene.assetCache.Remove(key);
        }
    }

    public sealed class AssetBundle : Object
    {
        List<Object> m_Assets;

        AssetBundle() { }

        // Builds every asset of the bundle afresh; null when the data is not a bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            JObject root;
            try { root = JObject.Parse(Encoding.UTF8.GetString(binary)); }
            catch (JsonException) { return null; }
            if (!(root["assets"] is JArray entries)) return null;
            var textures = new Dictionary<string, Texture2D>();
            var materials = new Dictionary<string, Material>();
            var bundle = new AssetBundle { m_Assets = new List<Object>() };
            foreach (JObject e in entries.OfType<JObject>().Where(e => (string)e["type"] == "Texture2D"))
            {
                Texture2D tex = AssetLoader.ReadTexture(e);
                textures[tex.name] = tex;
            }
            foreach (JObject e in entries.OfType<JObject>())
                bundle.m_Assets.Add((string)e["type"] == "Texture2D" ? textures[(string)e["name"]] : AssetLoader.BuildPrefab(e, textures, materials));
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = LoadFromMemory(File.ReadAllBytes(path));
            if (bundle != null) bundle.name = Path.GetFileName(path);
            return bundle;
        }

        /// <summary>
        /// The bundle is built during this call, so the request already holds it; Unity loads the
        /// bundle in the background over later frames.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        Object LoadAsset(string name, Type type)
        {
            return m_Assets.FirstOrDefault(a => type.IsInstanceOfType(a) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The asset is looked up during this call, unlike Unity, which finishes an async asset
        /// load on a later frame.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync(string name) { return Request(LoadAsset(name)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return Request(LoadAsset<T>(name)); }

        static AssetBundleRequest Request(Object asset)
        {
            return new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
        }

        public T[] LoadAllAssets<T>() where T : Object { return m_Assets.OfType<T>().ToArray(); }

        // The bundle is gone afterwards; with true the objects loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object a in m_Assets) DestroyImmediate(a);
            m_Assets = new List<Object>();
            DestroyImmediate(this);
        }
    }

    // Reads the JSON forms of prefabs, meshes, materials, textures and ScriptableObject assets.
    internal static class AssetLoader
    {
        // A node tree as asset GameObjects; bundle textures are found by name, other textures in Resources.
        // Materials of one name are one Material across the bundle, as one material asset is in Unity.
        internal static GameObject BuildPrefab(JObject node, Dictionary<string, Texture2D> bundleTextures, Dictionary<string, Material> bundleMaterials)
        {
            var skins = new List<KeyValuePair<SkinnedMeshRenderer, JObject>>();
            GameObject root = BuildNode(node, null, skins, bundleTextures, bundleMaterials);
            var byName = new Dictionary<string, Transform>();
            foreach (GameObject go in Scene.Subtree(root)) byName.TryAdd(go.name, go.transform);
            foreach (var skin in skins)
            {
                SkinnedMeshRenderer smr = skin.Key;
                Transform[] bones = (skin.Value["bones"] ?? new JArray()).Select(b => byName.GetValueOrDefault((string)b)).ToArray();
                smr.bones = bones;
                if (skin.Value["rootBone"] != null) smr.rootBone = byName.GetValueOrDefault((string)skin.Value["rootBone"]);
                if (smr.sharedMesh != null)
                    smr.sharedMesh.bindposes = bones.Select(b => b == null ? Matrix4x4.identity
                        : b.worldToLocalMatrix * smr.transform.localToWorldMatrix).ToArray();
            }
            return root;
        }

        static GameObject BuildNode(JObject n, Transform parent, List<KeyValuePair<SkinnedMeshRenderer, JObject>> skins,
            Dictionary<string, Texture2D> textures, Dictionary<string, Material> materials)
        {
            GameObject go = GameObject.CreateAsset((string)n["name"]);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = Vec3(n["position"], Vector3.zero);
            go.transform.localEulerAngles = Vec3(n["rotation"], Vector3.zero);
            go.transform.localScale = Vec3(n["scale"], Vector3.one);
            foreach (JObject c in (n["components"] ?? new JArray()).OfType<JObject>())
            {
                switch ((string)c["type"])
                {
                    case "SkinnedMeshRenderer":
                        var smr = go.AddComponent<SkinnedMeshRenderer>();
                        if (c["mesh"] != null) smr.sharedMesh = ReadMesh((JObject)c["mesh"]);
                        smr.sharedMaterials = ReadMaterials(c["materials"], textures, materials);
                        skins.Add(new KeyValuePair<SkinnedMeshRenderer, JObject>(smr, c));
                        break;
                    case "MeshFilter":
                        go.AddComponent<MeshFilter>().sharedMesh = ReadMesh((JObject)c["mesh"]);
                        break;
                    case "MeshRenderer":
                        go.AddComponent<MeshRenderer>().sharedMaterials = ReadMaterials(c["materials"], textures, materials);
                        break;
                    case "Animator":
                        go.AddComponent<Animator>();
                        break;
                    case "BoxCollider":
                        var box = go.AddComponent<BoxCollider>();
                        box.size = Vec3(c["size"], Vector3.one);
                        box.center = Vec3(c["center"], Vector3.zero);
                        break;
                }
            }
            foreach (JObject child in (n["children"] ?? new JArray()).OfType<JObject>())
                BuildNode(child, go.transform, skins, textures, materials);
            if (n["active"] != null && !(bool)n["active"]) go.SetActive(false);
            return go;
        }

        static Vector3 Vec3(JToken t, Vector3 fallback)
        {
            return t == null ? fallback : new Vector3((float)t[0], (float)t[1], (float)t[2]);
        }

        static Color ReadColor(JToken t)
        {
            return new Color((float)t[0], (float)t[1], (float)t[2], t.Count() > 3 ? (float)t[3] : 1f);
        }

        static Mesh ReadMesh(JObject m)
        {
            var mesh = new Mesh { name = (string)m["name"] };
            if (m["vertices"] != null) mesh.vertices = m["vertices"].Select(v => Vec3(v, Vector3.zero)).ToArray();
            if (m["normals"] != null) mesh.normals = m["normals"].Select(v => Vec3(v, Vector3.zero)).ToArray();
            if (m["uv"] != null) mesh.uv = m["uv"].Select(v => new Vector2((float)v[0], (float)v[1])).ToArray();
            if (m["colors"] != null) mesh.colors = m["colors"].Select(ReadColor).ToArray();
            if (m["triangles"] != null) mesh.triangles = m["triangles"].ToObject<int[]>();
            if (m["boneWeights"] != null) mesh.boneWeights = m["boneWeights"].ToObject<BoneWeight[]>();
            return mesh;
        }

        static Material[] ReadMaterials(JToken list, Dictionary<string, Texture2D> textures, Dictionary<string, Material> materials)
        {
            return (list ?? new JArray()).Select(j =>
            {
                string name = (string)j["name"];
                if (name != null && materials.TryGetValue(name, out Material shared)) return shared;
                var mat = new Material(Shader.Find((string)j["shader"] ?? "Standard")) { name = name };
                string tex = (string)j["texture"];
                if (tex != null)
                    mat.mainTexture = textures != null && textures.TryGetValue(tex, out Texture2D t) ? t : Resources.Load<Texture2D>(tex);
                if (j["color"] != null) mat.color = ReadColor(j["color"]);
                if (j["renderQueue"] != null) mat.renderQueue = (int)j["renderQueue"];
                if (name != null) materials[name] = mat;
                return mat;
            }).ToArray();
        }

        internal static Texture2D ReadTexture(JObject t)
        {
            var tex = new Texture2D((int)t["width"], (int)t["height"]) { name = (string)t["name"] };
            Color c = t["color"] != null ? ReadColor(t["color"]) : Color.white;
            tex.SetPixels(Enumerable.Repeat(c, tex.width * tex.height).ToArray());
            tex.Apply();
            return tex;
        }

        // A ScriptableObject of the given type filled from its serialized fields.
        internal static Object ReadAsset(string json, Type type, string name)
        {
            var asset = (Object)Read(JToken.Parse(json), type);
            asset.name = name;
            return asset;
        }

        static object Read(JToken tok, Type t)
        {
            if (tok.Type == JTokenType.Null) return null;
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = Array.CreateInstance(e, tok.Count());
                int i = 0;
                foreach (JToken item in tok) a.SetValue(Read(item, e), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JToken item in tok) list.Add(Read(item, t.GetGenericArguments()[0]));
                return list;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return tok.ToObject(t);
            object o = Activator.CreateInstance(t, true);
            for (Type bt = t; bt != null && bt != typeof(ScriptableObject) && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    // Fields that refer to other engine objects, such as textures or prefabs, are
                    // skipped and keep their defaults; Unity fills them from the asset's
                    // serialized references.
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(ScriptableObject).IsAssignableFrom(f.FieldType)) continue;
                    JToken v = tok[f.Name];
                    if (v != null) f.SetValue(o, Read(v, f.FieldType));
                }
            if (o is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
            return o;
        }
    }
}
