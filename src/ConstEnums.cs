/*
 * Declares four enums of named constants; their meanings come only from the code that uses them.
 */
using UnityEngine;


internal enum EventType
{
    None,
    Left_top,
    Right_top,
    Left_bottom,
    Right_bottom,
    Left1,
    Left2,
    Right,
    Top,
    Bottom,
    Center,
}

public enum DecorationType
{
    Single,
    Multiple,
}

public enum JuanXiuType
{
    leftUp,
    rightUp,
    leftDown,
    rightDown,
    allUp,
    allDown,
}

public enum AnimationScense
{
    stage1 = 1,
    stage2 = 2,
    stage3 = 3,
    /// <summary>
    /// None takes the value after stage3, so it equals 4, not 0.
    /// </summary>
    None
}
