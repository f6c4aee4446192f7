/*
 * Smooths a mesh once at startup by moving each vertex to the average of the vertices it shares a
 * triangle with. Start reads the filter's mesh and builds the neighbor lists. It logs them and
 * swaps in a new mesh that keeps the original triangles, with normals recalculated.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestMeshSphere : MonoBehaviour
{
    public MeshFilter mf;
    private Mesh oldMesh;
    private Mesh mesh;
    /// <summary>
    /// 邻接点字典
    /// </summary>
    public Dictionary<int, List<int>> neighDic;
    private Vector3[] vectors;
    private Transform[] bones;

    void Start()
    {
        // MeshFilter.mesh returns an instance owned by this filter, so the shared asset is not
        // altered.
        oldMesh = mf.mesh;
        vectors = oldMesh.vertices;
        mesh = new Mesh();
        InitNeightPoint();
    }

    private void InitNeightPoint()
    {
        Vector3[] nVectors = new Vector3[vectors.Length];
        neighDic = new Dictionary<int, List<int>>();
        int[] tris = oldMesh.triangles;
        for (int i = 0; i < vectors.Length; i++)
        {
            neighDic[i] = new List<int>();
        }

        int triLength = tris.Length;
        int triCount = 0;
        // Triangles are read three indices at a time; each corner is linked to the other two, and
        // Contains stops repeats.
        for (int i = 0; i < triLength; i += 3)
        {
            int i3 = i;
            int i31 = i + 1;
            int i32 = i + 2;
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
            triCount++;
        }
        
        for (int i = 0; i < vectors.Length; i++)
        {
            Vector3 v = Vector3.zero;
            int count = neighDic[i].Count;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int j = 0; j < count; j++)
            {
                // The vertex's own position is not part of its average.
                v += vectors[neighDic[i][j]];
                sb.Append(neighDic[i][j]);
                if (j < count - 1)
                {
                    sb.Append(",");
                }
            }
            nVectors[i] = v / count;
            // Logs each vertex index with its comma-separated neighbor list, one line per vertex.
            Debug.Log($"i={i}({sb.ToString()})");
        }
        mesh.vertices = nVectors;
        // Triangles are copied unchanged, so only positions and the normals recalculated from them
        // differ.
        mesh.triangles = oldMesh.triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mf.mesh = mesh;
    }
}
