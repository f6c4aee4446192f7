// Stand-in for the Unity engine's rendering objects: Mesh, Renderer, SkinnedMeshRenderer,
// MeshRenderer, MeshFilter, Material, Shader, RenderSettings and DynamicGI. Nothing is drawn; the
// objects keep the data that a phone's GPU would be given.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        // Arrays go in and out as copies, as the engine's mesh data does.
        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public int[] triangles
        {
            get { return Copy(m_Triangles); }
            set { m_Triangles = Copy(value); RecalculateBounds(); }
        }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }

        // Each vertex gets the sum of the face normals of its triangles, weighted by their area.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // A hint for the GPU upload of often changed vertices; there is no upload here.
        public void MarkDynamic() { }

        internal override Object CloneObject()
        {
            var m = (Mesh)base.CloneObject();
            m.m_Vertices = Copy(m_Vertices);
            m.m_Normals = Copy(m_Normals);
            m.m_Uv = Copy(m_Uv);
            m.m_Colors = Copy(m_Colors);
            m.m_Triangles = Copy(m_Triangles);
            m.m_BoneWeights = Copy(m_BoneWeights);
            m.m_Bindposes = Copy(m_Bindposes);
            return m;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        HashSet<Material> m_Instances = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first use through this renderer swaps each material for a copy of its own.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || m_Instances.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            m_Instances.Add(copy);
            m_Materials[i] = copy;
            return copy;
        }

        // A copied renderer uses the same materials, but none of them counts as its own instance.
        internal override Object CloneObject()
        {
            var r = (Renderer)base.CloneObject();
            r.m_Materials = (Material[])m_Materials.Clone();
            r.m_Instances = new HashSet<Material>();
            return r;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_OwnsMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_OwnsMesh = false; }
        }

        // The first use swaps the shared mesh for a copy of this filter's own.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!m_OwnsMesh)
                {
                    string meshName = m_Mesh.name;
                    m_Mesh = (Mesh)m_Mesh.CloneObject();
                    m_Mesh.name = meshName + " Instance";
                }
                m_OwnsMesh = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_OwnsMesh = true; }
        }

        internal override Object CloneObject()
        {
            var f = (MeshFilter)base.CloneObject();
            f.m_OwnsMesh = false;
            return f;
        }
    }

    public class Material : Object
    {
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");
        static readonly int ColorId = Shader.PropertyToID("_Color");

        Shader m_Shader;
        int m_RenderQueue = -1;
        Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            // Only _Color gets a start value here, so other colours read as default(Color) until
            // they are set; Unity fills a new material with every default value its shader
            // declares.
            m_Colors[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
        }

        // A new shader brings its own render queue.
        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; m_RenderQueue = -1; }
        }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : m_Shader.renderQueue; }
            set { m_RenderQueue = value; }
        }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Textures[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return m_Textures.TryGetValue(nameID, out Texture t) ? t : null; }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Colors[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return m_Colors.TryGetValue(nameID, out Color c) ? c : default(Color); }

        // Makes this material's pass the one that immediate drawing uses; drawing does nothing here.
        public bool SetPass(int pass) { return true; }

        internal override Object CloneObject()
        {
            var m = (Material)base.CloneObject();
            m.m_Textures = new Dictionary<int, Texture>(m_Textures);
            m.m_Colors = new Dictionary<int, Color>(m_Colors);
            return m;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        Shader() { }

        public int renderQueue { get; private set; }

        // Every shader is available; the transparent ones draw in the transparent queue.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s))
                s_Shaders[name] = s = new Shader { name = name, renderQueue = name.StartsWith("Transparent/") ? 3000 : 2000 };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id)) s_PropertyIds[name] = id = s_PropertyIds.Count + 1;
            return id;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        // Would recompute the ambient light from the sky box; no lighting is computed here.
        public static void UpdateEnvironment() { }
    }
}
