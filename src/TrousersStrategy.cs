/*
 * Base for per-trousers-kind behaviour: subclasses reset the trousers and respond to left and
 * right angle offsets in three ranges.
 */
using UnityEngine;

/// <summary>
/// 2023-8-31 裤子有不同的种类，可能会生成不同的动画
/// </summary>
public abstract class TrousersStrategy
{
    protected Transform H1311101;
    protected Transform H1211101;
    protected Transform H1311102;
    protected Transform H1211102;
    protected Vector3 startLeftAngle;
    protected Vector3 startRightAngle;
    public abstract void ResetTrousers();
    /// <summary>
    /// Each side is split by angle: above 25, from 0 to 25, and below 0; the choice of handler is
    /// made outside this class.
    /// </summary>
    public abstract void LeftAngleGreater25(float offsetAngle);
    public abstract void RightAngleGreater25(float offsetAngle);
    public abstract void LeftAngleBetween0To25(float offsetAngle);
    public abstract void RightAngleBetween0To25(float offsetAngle);
    public abstract void LeftAngleLess0(float offsetAngle);
    public abstract void RightAngleLess0(float offsetAngle);
}
