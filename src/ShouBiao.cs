using UnityEngine;

/// <summary>
/// 手表装饰品: a ring's behaviour with its own resource.
/// </summary>
public class ShouBiao : JieZhi
{
    public ShouBiao(Transform loadParent) : base(loadParent) { }

    public override void InitData()
    {
        resourceName = "sb";
    }
}
