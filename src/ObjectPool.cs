/*
 * Keeps two pools of hidden GameObjects under this object, one with a SkinnedMeshRenderer and one
 * with a MeshRenderer plus MeshFilter, each filled with initSize entries in Awake. The spawn
 * methods hand out a pooled object, or build one with the same components when the list is empty.
 * The despawn methods reparent the object back here, deactivate it and return it to its list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public int initSize = 10;
    public List<GameObject> poolList = new List<GameObject>();
    /// <summary>
    /// Set in Awake, so reading it before Awake runs gives null.
    /// </summary>
    public static ObjectPool my = null;

    public List<GameObject> meshPoolList = new List<GameObject>();

    void Awake()
    {
        my = this;
        for (int i = 0; i < initSize; i++)
        {
            GameObject go = new GameObject();
            go.name = i.ToString();
            go.transform.parent = this.transform;
            SkinnedMeshRenderer smr = go.AddComponent<SkinnedMeshRenderer>();
            smr.updateWhenOffscreen = true;
            smr.receiveShadows = false;
            go.SetActive(false);
            poolList.Add(go);
        }

        for (int i = 0; i < initSize; i++)
        {
            GameObject go = new GameObject();
            go.name = i.ToString();
            go.transform.parent = this.transform;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshFilter>();
            go.SetActive(false);
            meshPoolList.Add(go);
        }

    }

    public GameObject Spawn(string name,Transform parent)
    {
        GameObject go = null;
        if (poolList.Count > 0)
        {
            int lastIdx = poolList.Count - 1;
            // Takes from the end of the list, so the most recently returned object comes back
            // first.
            go = poolList[lastIdx];
            go.name = name;
            go.transform.parent = parent;
            poolList.RemoveAt(lastIdx);
        }
        else//没有了，就重新创建
        {
            go = new GameObject();
            go.name = name;
            go.transform.parent = parent;
            SkinnedMeshRenderer smr = go.AddComponent<SkinnedMeshRenderer>();
            smr.updateWhenOffscreen = true;
            smr.receiveShadows = false;
        }
        // Both branches hand the object out inactive, so the caller has to activate it.
        go.SetActive(false);
        return go;
    }

    public void Dspawn(GameObject go)
    {
        if (go == null)
            return;

        go.transform.parent = this.transform;
        // Renames the object to the current count. For example, the third object returned to an
        // empty list is named 2, which matches the index names given in Awake.
        go.name = poolList.Count.ToString();
        go.SetActive(false);
        poolList.Add(go);
    }

    /// <summary>
    /// 返回检索是否有合适的网格资源
    /// </summary>
    public GameObject MeshSpawn(string name,out bool has)
    {
        GameObject go = null;
        has = false;
        if (meshPoolList.Count > 0)
        {
            int lastIdx = meshPoolList.Count - 1;
            // Looks for an entry whose name equals the requested one. has becomes true only on a
            // match; otherwise the last entry is reused and has stays false.
            for (int i = 0; i < meshPoolList.Count; i++)
            {
                if (name == meshPoolList[i].name)
                {
                    has = true;
                    lastIdx = i;
                    break;
                }
            }
            // This overload does not reparent. A reused object stays under this pool, and a newly
            // built one has no parent.
            go = meshPoolList[lastIdx];
            go.name = name;
            meshPoolList.RemoveAt(lastIdx);

        }
        else//没有了，就重新创建
        {
            go = new GameObject();
            go.name = name;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshFilter>();
        }
        go.SetActive(false);
        return go;
    }
    public GameObject MeshSpawn(string name, Transform parent)
    {
        GameObject go = null;
        if (meshPoolList.Count > 0)
        {
            int lastIdx = meshPoolList.Count - 1;
            go = meshPoolList[lastIdx];
            go.name = name;
            go.transform.parent = parent;
            meshPoolList.RemoveAt(lastIdx);
        }
        else//没有了，就重新创建
        {
            go = new GameObject();
            go.name = name;
            go.transform.parent = parent;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshFilter>();
            
        }
        go.SetActive(false);
        return go;
    }
    public void MeshDspawn(GameObject go)
    {
        if (go == null)
            return;

        go.transform.parent = this.transform;
        go.SetActive(false);
        // Inserts at the front and keeps the name, so MeshSpawn by name can find it again, while
        // the parent overload, which takes from the end, reaches it last.
        meshPoolList.Insert(0, go);
    }

}
