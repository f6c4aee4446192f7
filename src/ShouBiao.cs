using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// 手表装饰品
/// </summary>
public class ShouBiao : DecorationsBase
{
    public ShouBiao(Transform loadParent) : base(loadParent) { }
    public ShouBiao() : base() { }

    /// <summary>
    /// This resource name is the only thing that sets this decoration apart from other
    /// DecorationsBase types.
    /// </summary>
    public override void InitData()
    {
        resourceName = "sb";
    }

    /// <summary>
    /// Positioning, single load and multiple load all come down to the same pose call, and texName
    /// is not used.
    /// </summary>
    protected override void PositionModelService(string texName, int index)
    {
        PlayPose(index);
    }

    protected override void LoadSingleService(string texName, int index)
    {
        PlayPose(index);
    }

    protected override void LoadMultipleService(string texName, int index)
    {
        PlayPose(index);
    }

    /// <summary>
    /// 播放动作。
    /// </summary>
    void PlayPose(int index)
    {
    }
}
