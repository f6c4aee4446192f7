using UnityEngine;

/// <summary>
/// 手镯装饰品: a ring's behaviour with its own resource.
/// </summary>
public class ShouZhuo : JieZhi
{
    public ShouZhuo(Transform loadParent) : base(loadParent) { }

    public override void InitData()
    {
        resourceName = "sz";
    }
}
