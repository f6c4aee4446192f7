/*
 * Rebuilds a skinned head's normals on the CPU every frame from the current bone poses. Start
 * caches the source mesh's rest-pose arrays and groups vertices that share a position. It then
 * hides the original renderer and creates two things: a "head" skinned renderer drawing a clone of
 * the mesh, and a helper mesh held by a bare MeshFilter. Each Update skins every vertex by hand
 * into the helper mesh and lets Unity recalculate its normals. Those normals are averaged across
 * co-located vertices and written onto the clone. SimplePlan and PlanIndex back the face-based
 * normal and neighbor-averaging routines, which rely on InitHeighTriangles and InitNeightPoint
 * having built their tables.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class TestMeshRender : MonoBehaviour
{
    public SkinnedMeshRenderer skinnedMesh;
    public Transform rootBone;
    /// <summary>
    /// Source mesh read from the original renderer; its arrays are cached once in Start and it is
    /// only read here.
    /// </summary>
    private Mesh oldMesh;
    /// <summary>
    /// Clone of oldMesh shown by the new head renderer; only its normals are rewritten each frame.
    /// </summary>
    private Mesh headMesh;
    /// <summary>
    /// Helper mesh that receives the hand-skinned positions so Unity can recalculate normals from
    /// them; its MeshFilter has no renderer attached here.
    /// </summary>
    private Mesh mesh;
    private Transform[] bones;
    /// <summary>
    /// Rest-pose vertex positions; InitNeightPoint replaces this array with a smoothed one.
    /// </summary>
    private Vector3[] vectors;
    private Matrix4x4[] bindposes;
    private BoneWeight[] boneWeights;
    /// <summary>
    /// Per-frame buffer of skinned positions, same length as vectors and reused every frame rather
    /// than reallocated.
    /// </summary>
    private Vector3[] nVectors;
    private Vector3[] normals;
    /// <summary>
    /// Output of RecalculateNormals: one normalized normal per vertex.
    /// </summary>
    private Vector3[] nNormals;
    private SkinnedMeshRenderer newHeadSkmesh;
    private MeshFilter mf;
    /// <summary>
    /// Vertex index to the indices it shares a triangle with, built by InitNeightPoint.
    /// </summary>
    private Dictionary<int, List<int>> neighDic;
    private Dictionary<PlanIndex, SimplePlan> trianglesDic;   // 三角形字典
    /// <summary>
    /// Vertex index to every triangle that uses it, so a vertex normal can average its faces.
    /// </summary>
    private Dictionary<int, HashSet<PlanIndex>> indexDic;
    /// <summary>
    /// Groups of two or more vertex indices at the same position; SmoothNormals gives each group
    /// one shared normal.
    /// </summary>
    private List<List<int>> sameVertList;
    void Start()
    {
        // The vertices, bindposes, boneWeights and normals getters return copies, so the cached
        // arrays belong to this component.
        oldMesh = skinnedMesh.sharedMesh;
        vectors = oldMesh.vertices;
        bindposes = oldMesh.bindposes;
        boneWeights = oldMesh.boneWeights;
        normals = oldMesh.normals;
        nVectors = new Vector3[vectors.Length];
        nNormals = new Vector3[vectors.Length];
        bones = skinnedMesh.bones;

        // InitSameVert must run before the first Update, since SmoothNormals reads sameVertList;
        // both calls need the arrays cached above.
        InitSameVert();
        InitRefresh();
    }

    void Update()
    {
        RefreshNormals1();
    }

    private void InitRefresh()
    {
        // The original object is renamed and hidden only if it is still active, so the source
        // renderer stops drawing next to the new head.
        if (skinnedMesh.gameObject.activeSelf)
        {
            skinnedMesh.gameObject.name = "oldHead";
            skinnedMesh.gameObject.SetActive(false);
        }
        GameObject newHead = new GameObject();
        newHead.name = "head";
        // Parenting under rootBone with an identity local pose puts the new head at the bone's
        // origin.
        newHead.transform.parent = rootBone;
        newHead.transform.localRotation = Quaternion.identity;
        newHead.transform.localPosition = Vector3.zero;
        newHeadSkmesh = newHead.AddComponent<SkinnedMeshRenderer>();
        newHeadSkmesh.updateWhenOffscreen = true;
        newHeadSkmesh.receiveShadows = false;
        // The clone is what the head renderer draws, so writing its normals later leaves oldMesh
        // untouched.
        headMesh = Instantiate<Mesh>(oldMesh);
        newHeadSkmesh.material = skinnedMesh.material;
        newHeadSkmesh.rootBone = skinnedMesh.rootBone;
        // Sharing the same bones array keeps the clone's bone weights and bindposes pointing at
        // the same transforms as the original.
        newHeadSkmesh.bones = skinnedMesh.bones;
        newHeadSkmesh.sharedMesh = headMesh;
        newHeadSkmesh.sharedMesh.RecalculateBounds();


        // Only positions, triangles, UVs and colors are copied; normals come from
        // RecalculateNormals each frame.
        mesh = new Mesh();
        mesh.vertices = oldMesh.vertices;
        mesh.triangles = oldMesh.triangles;
        mesh.uv = oldMesh.uv;
        mesh.colors = oldMesh.colors;
        // MarkDynamic hints to Unity that the vertices will be rewritten often.
        mesh.MarkDynamic();
        // This object has no parent, so its identity local pose is also its world pose.
        GameObject node = new GameObject();
        node.name = "mesh";
        node.transform.localRotation = Quaternion.identity;
        node.transform.localPosition = Vector3.zero;
        mf = node.AddComponent<MeshFilter>();
        mf.mesh = mesh;
    }

    /// <summary>
    /// 一次性计算相同位置的index
    /// </summary>
    private void InitSameVert()
    {
        sameVertList = new List<List<int>>();
        List<int> indexList = new List<int>();
        for (int i = 0; i < vectors.Length; i++)
        {
            indexList.Add(i);
        }
        // Each pass takes the first remaining index, collects every remaining index whose position
        // compares equal to it, and removes them all; the loop stops once at most one index is
        // left, which cannot form a group.
        while (indexList.Count > 1)
        {
            List<int> list = indexList.FindAll(index =>
            {
                // Unity's Vector3 == is approximate, so near-identical positions group too.
                // Example: vertices 0, 3 and 7 at one position give the group [0, 3, 7], and all
                // three leave the list.
                return vectors[index] == vectors[indexList[0]];
            });
            // The result always contains indexList[0] itself, so a single-element result means
            // that vertex is unique and is not stored.
            if (list is not null && list.Count > 1)
            {
                sameVertList.Add(list);
            }
            for (int i = 0; i < list.Count; i++)
            {
                indexList.Remove(list[i]);
            }
        }
    }

    /// <summary>
    /// 计算骨骼变换后的坐标，并计算顶点法线
    /// </summary>
    private void RefreshNormals()
    {
        // Same blend skinning as RefreshNormals1 but with no extra rotation, and the smoothed
        // normals stay on the helper mesh instead of the head clone.
        for (int i = 0; i < vectors.Length; i++)
        {
            var bone = boneWeights[i];
            var v4 = new Vector4(vectors[i].x, vectors[i].y, vectors[i].z, 1);
            // Each term moves the rest vertex into bone space with the bindpose, then to world
            // space with the bone's current matrix, scaled by that bone's weight.
            Vector4 v0 = bones[bone.boneIndex0].localToWorldMatrix * bindposes[bone.boneIndex0] * v4 * bone.weight0 +
                         bones[bone.boneIndex1].localToWorldMatrix * bindposes[bone.boneIndex1] * v4 * bone.weight1 +
                         bones[bone.boneIndex2].localToWorldMatrix * bindposes[bone.boneIndex2] * v4 * bone.weight2 +
                         bones[bone.boneIndex3].localToWorldMatrix * bindposes[bone.boneIndex3] * v4 * bone.weight3;
            // For affine matrices w equals the sum of the four weights, so dividing by it rescales
            // weights that do not add up to 1. Example: weights 0.5 and 0.3 give w = 0.8, and the
            // position is scaled by 1.25.
            nVectors[i] = new Vector3(v0.x, v0.y, v0.z) / v0.w;
        }
        mesh.vertices = nVectors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // mesh.normals returns a new array, which SmoothNormals edits and hands back for
        // assignment.
        mesh.normals = SmoothNormals(mesh.normals);
    }

    /// <summary>
    /// 复制的mesh不更新
    /// </summary>
    private void RefreshNormals1()
    {
        // Skinned world positions are rotated by the inverse of this object's local rotation and
        // then by 90 degrees about X, so the normals written to the head clone are in that rotated
        // frame.
        Quaternion q = Quaternion.Euler(90, 0, 0) * Quaternion.Inverse(this.transform.localRotation);
        for (int i = 0; i < vectors.Length; i++)
        {
            var bone = boneWeights[i];
            var v4 = new Vector4(vectors[i].x, vectors[i].y, vectors[i].z, 1);
            Vector4 v0 = bones[bone.boneIndex0].localToWorldMatrix * bindposes[bone.boneIndex0] * v4 * bone.weight0 +
                         bones[bone.boneIndex1].localToWorldMatrix * bindposes[bone.boneIndex1] * v4 * bone.weight1 +
                         bones[bone.boneIndex2].localToWorldMatrix * bindposes[bone.boneIndex2] * v4 * bone.weight2 +
                         bones[bone.boneIndex3].localToWorldMatrix * bindposes[bone.boneIndex3] * v4 * bone.weight3;
            nVectors[i] = new Vector3(v0.x, v0.y, v0.z) / v0.w;
            nVectors[i] = q * nVectors[i];
        }
        mesh.vertices = nVectors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Normals come from the helper mesh's triangles but go onto the clone, which has the same
        // vertex order because both were copied from oldMesh.
        headMesh.normals = SmoothNormals(mesh.normals);
    }

    /// <summary>
    /// 平滑normal
    /// </summary>
    private Vector3[] SmoothNormals(Vector3[] normals)
    {
        // Edits the passed array in place and returns that same array.
        for (int i = 0; i < sameVertList.Count; i++)
        {
            Vector3 v = Vector3.zero;
            for (int j = 0; j < sameVertList[i].Count; j++)
            {
                v += normals[sameVertList[i][j]];
            }
            // Each group gets the plain mean of its members' normals, not renormalized: two unit
            // normals 90 degrees apart give a shared normal of length about 0.707.
            v /= sameVertList[i].Count;
            for (int j = 0; j < sameVertList[i].Count; j++)
            {
                normals[sameVertList[i][j]] = v;
            }
        }
        return normals;
    }

    /// <summary>
    /// 初始化三角面片数据
    /// </summary>
    private void InitHeighTriangles()
    {
        int[] tris = oldMesh.triangles;
        int triCount = tris.Length / 3;
        trianglesDic = new Dictionary<PlanIndex, SimplePlan>(triCount);
        indexDic = new Dictionary<int, HashSet<PlanIndex>>(vectors.Length);
        for (int i = 0; i < vectors.Length; i++)
        {
            indexDic[i] = new HashSet<PlanIndex>();
        }

        for (int i = 0; i < triCount; i++)
        {
            int i3 = i * 3;
            int i31 = i * 3 + 1;
            int i32 = i * 3 + 2;
            // PlanIndex sorts its indices, so the key names a triangle by its vertex set whatever
            // the winding; Dictionary.Add throws if two triangles use the same three vertices.
            PlanIndex planID = new PlanIndex(tris[i3], tris[i31], tris[i32]);
            indexDic[tris[i3]].Add(planID);
            indexDic[tris[i31]].Add(planID);
            indexDic[tris[i32]].Add(planID);
            SimplePlan planData = new SimplePlan(tris[i3], tris[i31], tris[i32]);
            // Face normals here use rest-pose positions; RecalculateNormals later recomputes them
            // from skinned positions.
            planData.RecalculateNormal(vectors);
            trianglesDic.Add(planID, planData);
        }
    }

    /// <summary>
    /// 初始化邻域点数据
    /// </summary>
    private void InitNeightPoint()
    {
        // This local array shadows the nVectors field, so the per-frame skinning buffer is not
        // touched.
        Vector3[] nVectors = new Vector3[vectors.Length];
        neighDic = new Dictionary<int, List<int>>();
        int[] tris = oldMesh.triangles;
        for (int i = 0; i < vectors.Length; i++)
        {
            neighDic[i] = new List<int>();
        }

        int triCount = tris.Length / 3;
        for (int i = 0; i < triCount; i++)
        {
            int i3 = i * 3;
            int i31 = i * 3 + 1;
            int i32 = i * 3 + 2;
            // Each triangle links every corner to the other two; Contains keeps each list free of
            // repeats, at a linear cost per check.
            if (!neighDic[tris[i3]].Contains(tris[i31]))
            {
                neighDic[tris[i3]].Add(tris[i31]);
            }
            if (!neighDic[tris[i3]].Contains(tris[i32]))
            {
                neighDic[tris[i3]].Add(tris[i32]);
            }

            if (!neighDic[tris[i31]].Contains(tris[i3]))
            {
                neighDic[tris[i31]].Add(tris[i3]);
            }
            if (!neighDic[tris[i31]].Contains(tris[i32]))
            {
                neighDic[tris[i31]].Add(tris[i32]);
            }

            if (!neighDic[tris[i32]].Contains(tris[i3]))
            {
                neighDic[tris[i32]].Add(tris[i3]);
            }
            if (!neighDic[tris[i32]].Contains(tris[i31]))
            {
                neighDic[tris[i32]].Add(tris[i31]);
            }
        }

        for (int i = 0; i < vectors.Length; i++)
        {
            Vector3 v = Vector3.zero;
            int count = neighDic[i].Count;
            // A vertex in no triangle keeps its position instead of dividing by zero.
            if (count != 0)
            {
                for (int j = 0; j < count; j++)
                {
                    v += vectors[neighDic[i][j]];
                }
                // Example: neighbors at (0,0,0), (2,0,0) and (1,3,0) move the vertex to (1,1,0);
                // its own position is not part of the average.
                nVectors[i] = v / count;
            }
            else
            {
                nVectors[i] = vectors[i];
            }
        }
        // Replacing vectors means later skinning starts from the smoothed rest pose.
        vectors = nVectors;
    }

    /// <summary>
    /// 重新计算法线
    /// </summary>
    private void RecalculateNormals()
    {
        // Needs InitHeighTriangles to have built both dictionaries, and the current frame's
        // skinned positions in nVectors.
        foreach (var item in trianglesDic.Values)
        {
            item.RecalculateNormal(nVectors);
        }

        for (int i = 0; i < vectors.Length; i++)
        {
            var plan = indexDic[i];
            Vector3 v = Vector3.zero;
            foreach (var p in plan)
            {
                v += trianglesDic[p].Normal;
            }
            // Face normals are averaged equally, not weighted by area or angle, then normalized.
            nNormals[i] = (v / plan.Count).normalized;
        }
    }

    /// <summary>
    /// 转化为世界坐标系
    /// </summary>
    Vector3[] GetNormals(Vector3[] tmp)
    {
        // finalNormals refers to the same array as the normals field, so each result overwrites
        // the cached rest normal in place.
        var finalNormals = normals;
        for (int i = 0; i < normals.Length; i++)
        {
            var bone = boneWeights[i];
            // The three-argument Vector4 constructor sets w to 0 and the casts keep it 0, so bone
            // translations drop out and only rotation and scale act on the normal.
            var v4 = (Vector3)new Vector4(normals[i].x, normals[i].y, normals[i].z);
            Vector3 v0 = (Vector3)(bones[bone.boneIndex0].localToWorldMatrix * bindposes[bone.boneIndex0] * (Vector4)v4 * bone.weight0 +
                         bones[bone.boneIndex1].localToWorldMatrix * bindposes[bone.boneIndex1] * (Vector4)v4 * bone.weight1 +
                         bones[bone.boneIndex2].localToWorldMatrix * bindposes[bone.boneIndex2] * (Vector4)v4 * bone.weight2 +
                         bones[bone.boneIndex3].localToWorldMatrix * bindposes[bone.boneIndex3] * (Vector4)v4 * bone.weight3);
            finalNormals[i] = new Vector3(v0.x, v0.y, v0.z);
            // The result is brought into this object's frame by the inverse of its local rotation
            // and is not renormalized.
            finalNormals[i] = Quaternion.Inverse(this.transform.localRotation) * finalNormals[i];
        }

        return finalNormals;
    }
}

/// <summary>
/// One triangle's three vertex indices plus its cached face normal, refreshed from whatever
/// position array is passed in.
/// </summary>
public class SimplePlan
{
    public int index0;
    public int index1;
    public int index2;

    private Vector3 vert0;
    private Vector3 vert1;
    private Vector3 vert2;
    private Vector3 normal;

    public SimplePlan()
    {
    }

    public SimplePlan(int i0, int i1, int i2)
    {
        index0 = i0;
        index1 = i1;
        index2 = i2;
    }

    public Vector3 Normal => normal;

    public void RecalculateNormal(Vector3[] vectors)
    {
        vert0 = vectors[index0];
        vert1 = vectors[index1];
        vert2 = vectors[index2];
        // The cross product follows the corner order, so reversing the winding flips the normal; a
        // degenerate triangle gives a zero vector.
        normal = Vector3.Cross(vert1 - vert0, vert2 - vert0).normalized;
    }
}

/// <summary>
/// Order-independent key for a triangle: equality and hashing use only the sorted copy of the three
/// indices.
/// </summary>
public class PlanIndex
{
    public int index0;
    public int index1;
    public int index2;
    public List<int> mList = new(3);

    public PlanIndex() 
    {

    }

    public PlanIndex(int i0, int i1, int i2)
    {
        index0 = i0;
        index1 = i1;
        index2 = i2;
        mList.Add(index0);
        mList.Add(index1);
        mList.Add(index2);
        // Example: (9, 2, 5) and (5, 9, 2) both become [2, 5, 9] and so compare equal.
        mList.Sort();
    }

    public override bool Equals(object obj)
    {
        PlanIndex pi = obj as PlanIndex;
        for(int i = 0; i < mList.Count; i++)
        {
            if (mList[i] != pi.mList[i])
            {
                return false;
            }
        }
        return true;
    }

    public override int GetHashCode()
    {
        // Equal keys give equal strings, so hashes agree with Equals; different triangles can
        // share a string, as [1, 23, 45] and [1, 2, 345] both give "12345", and Equals still
        // separates them.
        return this.ToString().GetHashCode();
    }

    public override string ToString()
    {
        return $"{mList[0]}{mList[1]}{mList[2]}";
    }
}
