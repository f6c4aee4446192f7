/*
 * Slot configuration asset read by DecorationsBase.Init. Each item names a parent bone and a local
 * placement, and mSequence lists slot indices, comma-separated, in fill order.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "GameDataAsset", menuName = "Creat GameData Asset")]
public class Decorations : ScriptableObject
{
    /// <summary>
    /// 名字
    /// </summary>
    public string mName;
    /// <summary>
    /// 提示语
    /// </summary>
    public string mSequence;
    /// <summary>
    /// 选项
    /// </summary>
    public DecorationsItem[] items;
}


[Serializable]
public class DecorationsItem
{
    public string parentBoneName;

    public Vector3 mPos;
    public Vector3 mRot;
    public Vector3 mScale;
}
