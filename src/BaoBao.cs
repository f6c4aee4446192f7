/*
 * Customizes the decoration base for items whose slot config is named "bb". Every load or
 * reposition ends in a single-pose animation, chosen from the texture name and the slot. Slot 2
 * uses a separate model whose name carries the postfix. PositionModel and LoadMultiple are
 * rewritten so that a move into or out of slot 2 can swap the model. ChangeMesh also copies the
 * source renderer's local rotation onto the spawned object and stores it under the object's name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class BaoBao : DecorationsBase
{
    /// <summary>
    /// Filled by ChangeMesh: maps the target object's name to the local rotation copied from the
    /// source renderer.
    /// </summary>
    public Dictionary<string, Quaternion> baobaoRotation = new Dictionary<string, Quaternion>();

    /// <summary>
    /// Appended to the model name only when the slot is 2, in PositionModel and LoadMultiple.
    /// </summary>
    public string postfix = "_j";

    public BaoBao()
    {

    }

    public BaoBao(Transform loadParent) : base(loadParent)
    {

    }

    public override void InitData()
    {
        // Init calls InitData first and then loads the slot config from "Scriptobj/" plus this
        // name.
        resourceName = "bb";
    }

    protected override void PositionModelService(string texName, int index)
    {
        PlayPose(texName, index);
    }

    protected override void LoadSingleService(string texName, int index)
    {
        PlayPose(texName, index);
    }

    protected override void LoadMultipleService(string texName, int index)
    {
        PlayPose(texName, index);
    }

    /// <summary>
    /// 播放身上佩戴物品的姿态
    /// </summary>
    public override void ShowPose()
    {
        // Each worn record triggers its pose in list order.
        foreach (RecordData item in record)
        {
            PlayPose(item.mTexName, item.positionIndex);
        }
    }

    /// <summary>
    /// 播放姿态动画
    /// </summary>
    private void PlayPose(string texName, int index)
    {
        Debug.Log("PlayPose====");
        // A name containing "bbl" is matched before "bbn", and a name with neither plays nothing.
        // An index of 0 or below picks the first pose of each pair: for example, "bbl" at slot 0
        // plays "f6", and at slot 1 or 2 it plays "f5".
        if (texName.Contains("bbl"))
        {
            if (index < 1)
            {
                AnimationController.ac.PlaySinglePose("f6");
                return;
            }
            AnimationController.ac.PlaySinglePose("f5");
        }
        else if (texName.Contains("bbn"))
        {
            if (index < 1)
            {
                AnimationController.ac.PlaySinglePose("f2");
                return;
            }
            AnimationController.ac.PlaySinglePose("f1");
        }
    }


    /// <summary>
    /// 装饰物品的定位
    /// </summary>
    /// <param name="texName"></param>
    /// <param name="index"></param>
    public async override void PositionModel(string texName, int index)
    {
        //判断范围
        if ((index < 0) || (index > 2))
        {
            // Only slots 0 to 2 are accepted here, which is narrower than the base class's 0 to 9.
            throw new ArgumentOutOfRangeException((index).ToString());
        }

        //根据材质名称，查找已经存在的记录
        RecordData exist = record.FindLast(r => r.mTexName == texName);
        //如果没找到，报错。
        if (exist == null)
        {
            Debug.LogError(string.Format("没有携带名字为{0}的包包", texName));
            return;
        }

        // Picking the slot the item already holds moves nothing and only replays the pose.
        if (index != exist.positionIndex)
        {
            //有记录，目标坑位不为空，交换目标坑位现有物品
            RecordData exchangeData = record.Find(r => r.positionIndex == index);
            // The occupant is not moved to the vacated slot: its record is dropped and its object
            // is returned to the pool.
            if (exchangeData != null)
            {
                record.Remove(exchangeData);
                ObjectPool.my.MeshDspawn(exchangeData.mModel.gameObject);
            }

            //判断是否需要换模
            string modelName = texName.Substring(0, texName.LastIndexOf("_"));
            // The model name is the texture name up to its last underscore, so texName must
            // contain one or Substring throws. For example, "a_b_c" gives "a_b", and a move to
            // slot 2 makes it "a_b_j".
            if (index == 2)
            {
                modelName = modelName + postfix;
            }

            // Because the comparison is against the current object's name, a move between slot 2
            // and another slot swaps the model, while a move between slots 0 and 1 only
            // repositions it.
            if (exist.mModel.name != modelName)
            {
                //如果需要换模，那么加载新模型
                Transform dst = await ShowModelAtPosition(texName, modelName, index);
                // On a failed load, the worn object and its record keep the old slot, though any
                // occupant of the target slot has already been removed.
                if (dst == null)
                {
                    return;
                }

                //现有物品销毁，重赋值
                ObjectPool.my.MeshDspawn(exist.mModel.gameObject);
                exist.mModel = dst;

                //布置模型位置
                SetPosition(exist.mModel, index);
            }
            else
            {
                //不需要换模，修改位置
                SetPosition(exist.mModel, index);
            }

            // The record takes the new slot only after the object has been placed.
            exist.positionIndex = index;
        }

        PositionModelService(texName, index);
    }

    /// <summary>
    /// 携带装饰物品
    /// </summary>
    /// <param name="texName"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public async override Task LoadMultiple(string texName, DecorationType type = DecorationType.Single)
    {
        // Same naming rule as PositionModel: the text before the last underscore, plus the postfix
        // in slot 2.
        string modelName = texName.Substring(0, texName.LastIndexOf("_"));

        // 按照逆序特征找到可以放的位置
        int index = GetNextPositionIndex(DecorationType.Single);
        // The type argument is not passed on. The slot is the first free one in the config's
        // sequence order, or -1 when all are held.
        if (index == -1)
        {
            Debug.LogError("所有位置均已佩戴饰品，无法继续佩戴。");
            return;
        }

        if (index == 2)
        {
            modelName += postfix;
        }

        Transform dst = await ShowModelAtPosition(texName, modelName, index);
        if (dst != null)
        {
            //添加新物体信息到列表
            AddRecord(dst, texName, index);
        }

        // This runs even when no object was loaded, so the pose for the chosen slot still plays.
        LoadMultipleService(texName, index);
    }

    protected override void SetPosition(Transform target, int index)
    {
        // index must fall within the config item list; the object is reparented to that slot's
        // bone and given its local placement.
        ItemBase item = resourceData.items[index];
        target.parent = item.parent;
        target.localPosition = item.mPos;
        target.localRotation = Quaternion.Euler(item.mRot);
        target.localScale = item.mScale;
    }

    protected override void ChangeMesh(GameObject source, GameObject target)
    {
        MeshFilter sourceMeshFilter = source.GetComponentInChildren<MeshFilter>();
        MeshRenderer sourceMeshRenderer = source.GetComponentInChildren<MeshRenderer>();

        if (sourceMeshFilter == null || sourceMeshRenderer == null)
        {
            return;
        }

        MeshFilter targetMeshFilter = target.GetComponentInChildren<MeshFilter>();
        MeshRenderer targetMeshRenderer = target.GetComponentInChildren<MeshRenderer>();

        // The rotation is copied and stored before the target's components are checked, so it
        // applies even when the target has no mesh to receive.
        target.transform.localRotation = sourceMeshRenderer.transform.localRotation;
        baobaoRotation[target.name] = sourceMeshRenderer.transform.localRotation;

        if (targetMeshFilter == null || targetMeshRenderer == null)
        {
            return;
        }

        targetMeshFilter.sharedMesh = sourceMeshFilter.sharedMesh;

        // The target's current material instances are destroyed and replaced with new copies of
        // the source's shared materials, so later texture swaps on the target leave the source's
        // materials untouched.
        if (targetMeshRenderer.materials != null)
        {
            for (int i = 0; i < targetMeshRenderer.materials.Length; i++)
            {
                UnityEngine.Object.Destroy(targetMeshRenderer.materials[i]);
            }
        }

        Material[] materials = new Material[sourceMeshRenderer.sharedMaterials.Length];

        for (int i = 0; i < sourceMeshRenderer.sharedMaterials.Length; i++)
        {
            materials[i] = UnityEngine.Object.Instantiate<Material>(sourceMeshRenderer.sharedMaterials[i]);
        }

        targetMeshRenderer.materials = materials;
    }

}
