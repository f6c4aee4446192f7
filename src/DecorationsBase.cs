/*
 * Attaches decoration objects to skeleton bones at numbered slots and keeps a record of what is
 * worn where. Init must run first: it reads the slot config asset named by resourceName, resolves
 * each slot's bone and the fill order, and creates the record and model-cache lists. Loading,
 * repositioning and removal all work through the record list. New objects come from
 * ShowModelAtPosition, which takes an object from the pool, gives it the model's mesh and the
 * texture, and places it with SetPosition. Models and textures come from a local asset bundle file
 * or through the asset controller, and subclasses hook in through the virtual service methods and
 * overrides.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Threading.Tasks;

/// <summary>
/// One worn decoration: the slot it holds, its spawned object and the texture name it was loaded
/// with.
/// </summary>
public class RecordData
{
    public int positionIndex;
    public Transform mModel;
    public string mTexName;
    public string mModelName;

    public RecordData next;
}

/// <summary>
/// Runtime copy of the slot config: the items in slot-index order, plus the order in which free
/// slots are filled.
/// </summary>
public class ResourceData
{
    public List<ItemBase> items;
    public List<int> sequence;
}

/// <summary>
/// One slot: the config values plus the bone Transform that Init resolves, which is null when the
/// bone was not found.
/// </summary>
public class ItemBase
{
    public string parentBoneName;
    public Transform parent;
    public Vector3 mPos;
    public Vector3 mScale;
    public Vector3 mRot;
}

public class DecorationsBase
{
    /// <summary>
    /// Cache of loaded model prefabs, looked up by object name in GetModel.
    /// </summary>
    public List<Transform> loaded;
    public List<RecordData> record;

    public string resourceName;
    public ResourceData resourceData;

    private Transform loadParent;
    /// <summary>
    /// Cached shader property id of the main texture, used to read and set it on renderers.
    /// </summary>
    public readonly int MAIN_TEX = Shader.PropertyToID("_MainTex");
    public DecorationsBase() { }

    public DecorationsBase(Transform loadParent)
    {
        this.loadParent = loadParent;
    }

    public virtual void InitData() { }

    public virtual void Init(List<Transform> bones)
    {
        // InitData runs first so a subclass can set resourceName. If resourceName stays empty,
        // nothing below runs and record, loaded and resourceData stay null.
        InitData();

        if (!string.IsNullOrEmpty(resourceName))
        {
            Decorations config = Resources.Load<Decorations>("Scriptobj/" + resourceName);
            resourceData = new ResourceData();
            List<ItemBase> items = new List<ItemBase>();
            for (int i = 0; i < config.items.Length; i++)
            {
                var item = new ItemBase()
                {
                    parentBoneName = config.items[i].parentBoneName,
                    mPos = config.items[i].mPos,
                    mScale = config.items[i].mScale,
                    mRot = config.items[i].mRot
                };
                // A missing bone is logged, but the slot is still added so that list indices match
                // config indices; its parent stays null.
                var bone = bones.Find(b => b.name == item.parentBoneName);
                if (bone != null)
                    item.parent = bone;
                else
                    Debug.LogError("bone not find, bone name=" + item.parentBoneName);

                items.Add(item);
            }
            resourceData.items = items;

            // If there is no sequence text, sequence stays null.
            if (!string.IsNullOrEmpty(config.mSequence))
            {
                List<int> seqList = new List<int>();
                var seqArr = config.mSequence.Split(',');
                for (int i = 0; i < seqArr.Length; i++)
                {
                    // An entry that does not parse becomes 0, and every entry is clamped to a
                    // valid slot. For example, with 3 items, "2,x,7" gives 2, 0, 2.
                    int.TryParse(seqArr[i], out int num);
                    num = Mathf.Clamp(num, 0, items.Count - 1);
                    seqList.Add(num);
                }
                resourceData.sequence = seqList;
            }

            loaded = new List<Transform>();
            record = new List<RecordData>();
        }
    }

    public virtual void Update()
    {

    }

    public virtual void ShowPose()
    {
    }

    public virtual void PositionModel(string texName, int index)
    {
        // The range check is fixed at 0 to 9; SetPosition then indexes the config item list with
        // the slot.
        if (index < 0 || index > 9) throw new ArgumentOutOfRangeException(index.ToString());
        // FindLast means that if several records share the texture name, the latest one is moved.
        RecordData sameData = record.FindLast(r => r.mTexName == texName);
        if (sameData == null)
        {
            Debug.LogError(string.Format("没有佩戴名字为{0}的饰品", texName));
            return;
        }
        if (index != sameData.positionIndex)
        {
            // An item already in the target slot is removed and pooled, not swapped into the
            // vacated slot.
            var sameIndexModel = record.Find(r => r.positionIndex == index);
            if (sameIndexModel != null)
            {
                record.Remove(sameIndexModel);
                ObjectPool.my.MeshDspawn(sameIndexModel.mModel.gameObject);
            }
            SetPosition(sameData.mModel, index);
            sameData.positionIndex = index;
        }
        // This runs whether or not the slot changed.
        PositionModelService(texName, index);
    }

    protected virtual void PositionModelService(string texName, int index)
    {

    }

    //移除同部位的原有饰品
    public virtual bool RemoveSameLayerModel(string prefix)
    {
        // At most one record is removed per call: the latest whose texture name starts with the
        // prefix.
        var samePrefix = record.FindLast(r => r.mTexName.StartsWith(prefix));
        if (samePrefix != null)
        {
            record.Remove(samePrefix);
            ObjectPool.my.MeshDspawn(samePrefix.mModel.gameObject);
            return true;
        }
        return false;
    }

    //移除全部饰品及其记录
    public virtual void RemoveAll()
    {
        // The loop walks backward so that removing the current record does not shift the ones
        // still to visit.
        for (int i = record.Count - 1; i >= 0; i--)
        {
            ObjectPool.my.MeshDspawn(record[i].mModel.gameObject);
            record.Remove((record[i]));
        }
    }

    //载入指定饰品，如果已加载相同位置饰品则替换贴图，如果未载入相同位置饰品则载入并添加
    public virtual async Task LoadSingle(string texName, DecorationType type = DecorationType.Single)
    {
        // For "a_b_c", modelName is "a_b" (up to the last underscore) and prefix is "a" (up to the
        // first). A name without an underscore makes Substring throw.
        var modelName = texName.Substring(0, texName.LastIndexOf("_"));
        var prefix = texName.Substring(0, texName.IndexOf("_"));
        // Three cases follow. If the exact texture is already worn, it is taken off. If another
        // texture of the same model is worn, the new texture is swapped in place, keeping the slot
        // and object. Otherwise a new object is loaded into a slot. Only the last case runs
        // LoadSingleService.
        RecordData sameData = record.FindLast(r => r.mTexName == texName);
        if (sameData != null)
        {
            //如果已佩戴同名饰品，将其移除
            record.Remove(sameData);
            ObjectPool.my.MeshDspawn(sameData.mModel.gameObject);
        }
        else if ((sameData = record.FindLast(r => r.mTexName.StartsWith(modelName))) != null)
        {
            //如果已加载相同饰品，进行贴图替换
            var tex = await GetTexture(texName);
            // On a failed texture load, the record keeps its old texture name and texture.
            if (tex == null) return;
            ReplaceTexture(sameData.mModel.gameObject, tex);
            sameData.mTexName = texName;
            AvatarSys.instance.UpdateLocalVersion(texName);
        }
        else
        {
            //如果未加载相同饰品
            int index = GetNextPositionIndex(type);

            // A worn item of the same category keeps its slot for the newcomer, overriding the
            // sequence choice. The free slot found above is -1 when every slot is taken; without
            // such an item the decoration is not worn.
            var samePrefix = record.FindLast(r => r.mTexName.StartsWith(prefix));
            if (samePrefix != null)
            {
                index = samePrefix.positionIndex;
                record.Remove(samePrefix);
                ObjectPool.my.MeshDspawn(samePrefix.mModel.gameObject);
            }
            else if (index == -1)
            {
                Debug.LogError("所有位置均已佩戴饰品，无法继续佩戴。");
                return;
            }
            else
                DecorationsManager.instance.RemoveSameLayerModel(prefix, resourceName);

            var model = await ShowModelAtPosition(texName, modelName, index);
            if (model != null)
            {
                AddRecord(model, texName, index);
            }
            // A null model leaves the chosen slot empty, but LoadSingleService still runs with
            // that slot.
            LoadSingleService(texName, index);
        }
    }

    protected virtual void LoadSingleService(string texName, int index)
    {

    }

    //载入不同位置同饰品，记录多个位置的饰品
    public virtual async Task LoadMultiple(string texName, DecorationType type = DecorationType.Single)
    {
        var modelName = texName.Substring(0, texName.LastIndexOf("_"));
        // Unlike LoadSingle, no worn item is replaced; when every slot is held, nothing is loaded.
        var index = GetNextPositionIndex();
        if (index == -1)
        {
            Debug.LogError("所有位置均已佩戴饰品，无法继续佩戴。");
            return;
        }
        var model = await ShowModelAtPosition(texName, modelName, index);
        if (model != null)
        {
            AddRecord(model, texName, index);
        }
        LoadMultipleService(texName, index);
    }

    protected virtual void LoadMultipleService(string texName, int index)
    {

    }

    //告知饰品的模型名称和贴图名称来展示饰品，会相应替换mesh和textrue
    protected virtual async Task<Transform> ShowModelAtPosition(string texName, string modelName, int index)
    {
        // The pool's isSame flag decides the path. When it is set, the object's mesh is kept and
        // only its main texture is compared by name and reloaded if it differs. Otherwise the
        // model is loaded, its mesh and materials are copied onto the object, and the texture is
        // applied.
        var go = ObjectPool.my.MeshSpawn(modelName, out bool isSame);
        if (isSame)
        {
            var meshRender = go.GetComponentInChildren<MeshRenderer>();
            var matTex = meshRender.material.GetTexture(MAIN_TEX);
            if (matTex.name != texName)
            {
                var tex = await GetTexture(texName);
                // A failed load returns the spawned object to the pool.
                if (tex == null)
                {
                    ObjectPool.my.MeshDspawn(go);
                    return null;
                }
                ReplaceTexture(go, tex);
                AvatarSys.instance.UpdateLocalVersion(texName);
            }
        }
        else
        {
            Transform model = await GetModel(modelName);
            if (model == null)
            {
                // Its mesh is not this model's, so it goes back under no model's name.
                go.name = string.Empty;
                ObjectPool.my.MeshDspawn(go);
                return null;
            }
            ChangeMesh(model.gameObject, go);
            var tex = await GetTexture(texName);
            if (tex == null)
            {
                ObjectPool.my.MeshDspawn(go);
                return null;
            }
            ReplaceTexture(go, tex);
            // After a new model load, both names are reported to AvatarSys; the reuse path reports
            // only the texture, and only when it changed.
            AvatarSys.instance.UpdateLocalVersion(modelName);
            AvatarSys.instance.UpdateLocalVersion(texName);
        }

        // Every success path ends here: the object is placed at the slot's bone, activated, and
        // its Transform returned. Each failure path above returns null after pooling the object.
        SetPosition(go.transform, index);
        go.SetActive(true);

        return go.transform;
    }

    //从loaded中查找或从文件或本地中读取模型
    protected async Task<Transform> GetModel(string modelName)
    {
        // Models are cached by name in loaded, so a repeat request returns the cached prefab
        // without loading again.
        Transform target = loaded.Find(a => modelName == a.name);

        if (target == null)
        {
            GameObject prefab = await LoadModel(modelName) as GameObject;

            if (prefab == null)
            {
                Debug.LogError("Load model is null=" + modelName);
                return null;
            }

            var renderer = prefab.GetComponentInChildren<Renderer>();
            //临时 shader问题
            if (renderer.sharedMaterials != null)
            {
                for (int i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    // Each shared material is rebound to the shader of the same name found at
                    // runtime.
                    renderer.sharedMaterials[i].shader = Shader.Find(renderer.sharedMaterials[i].shader.name);
                }
            }
            target = prefab.transform;
            // The prefab is parented under loadParent and added to the cache.
            target.parent = loadParent;
            loaded.Add(target);
        }
        return target;
    }

    //从文件或本地中读取贴图
    protected async Task<Texture2D> GetTexture(string texName)
    {
        // The as-cast yields null when the loaded object is missing or is not a Texture2D, and
        // callers treat null as failure.
        Texture2D tex = await LoadModel(texName) as Texture2D;
        return tex;
    }

    //替换模型的mesh（新配饰生成使用目标对象mesh）
    protected virtual void ChangeMesh(GameObject source, GameObject target)
    {
        MeshFilter sourceMF = source.GetComponentInChildren<MeshFilter>();
        MeshRenderer sourceMR = source.GetComponentInChildren<MeshRenderer>();
        if (sourceMF == null || sourceMR == null)
            return;
        MeshFilter targetMF = target.GetComponentInChildren<MeshFilter>();
        MeshRenderer targetMR = target.GetComponentInChildren<MeshRenderer>();
        if (targetMF == null || targetMR == null)
            return;

        targetMF.sharedMesh = sourceMF.sharedMesh;
        // The target's material instances are destroyed and replaced with copies of the source's
        // shared materials, so later texture changes affect only this object.
        if (targetMR.materials != null)
            for (int i = 0; i < targetMR.materials.Length; i++)
                UnityEngine.Object.Destroy(targetMR.materials[i]);

        Material[] mats = new Material[sourceMR.sharedMaterials.Length];
        for (int i = 0; i < sourceMR.sharedMaterials.Length; i++)
        {
            mats[i] = UnityEngine.Object.Instantiate(sourceMR.sharedMaterials[i]);
        }
        targetMR.materials = mats;
    }

    //设置位置
    protected virtual void SetPosition(Transform target, int index)
    {
        var item = resourceData.items[index];
        target.parent = item.parent;
        target.localPosition = item.mPos;
        target.localRotation = Quaternion.Euler(item.mRot);
        target.localScale = item.mScale;
    }

    //替换贴图（替换之前需要先新配饰生成）
    protected virtual void ReplaceTexture(GameObject target, Texture2D tex)
    {
        var targetMR = target.GetComponentInChildren<MeshRenderer>();
        if (targetMR != null)
        {
            // Renderer.material gives this renderer its own material instance, so the texture
            // change does not spread to other objects that share the material.
            targetMR.material.SetTexture(MAIN_TEX, tex);
        }
    }

    //获得下一个配饰位置
    protected virtual int GetNextPositionIndex(DecorationType type = DecorationType.Single)
    {
        // Returns the first slot in sequence order that no record holds, or -1. For example, with
        // sequence 2,0,1 and slot 2 held, it returns 0. The type argument does not affect the
        // result.
        for (int i = 0; i < resourceData.sequence.Count; i++)
        {
            int index = resourceData.sequence[i];
            RecordData occupant = record.Find(r => r.positionIndex == index);
            if (occupant == null) return index;
        }
        return -1;
    }

    //添加饰品数据记录
    protected void AddRecord(Transform model, string texName, int index)
    {
        RecordData nextData = new RecordData
        {
            mModel = model,
            mTexName = texName,
            positionIndex = index
        };

        // There is no check for an existing record at the same slot or texture; callers clear or
        // pick the slot first.
        record.Add(nextData);
    }

    protected async Task<UnityEngine.Object> LoadModel(string modelName)
    {
        // Models and textures both load through here. A local file named after the asset is used
        // only when it exists and AvatarSys reports that no download is needed; otherwise the load
        // goes through LoadModelForAndroid.
        string path = Application.persistentDataPath + Path.DirectorySeparatorChar + modelName;
        UnityEngine.Object result = null;
        if (File.Exists(path) && !AvatarSys.instance.IsNeedDownload(modelName))
        {
            result = await AssetBundleController.LoadAssetBundleFromFileAsync<UnityEngine.Object>(path, modelName);
        }
        else
            result = await AssetBundleController.assetController.LoadModelForAndroid(modelName);
        return result;
    }
}
