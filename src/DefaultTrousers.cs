using UnityEngine;

/// <summary>
/// Plain trousers: each leg's two trouser bones bend with the leg. The H12 bones are the left leg,
/// the H13 bones the right; ...01 is the first bone of a leg, ...02 the second. Bending is a turn
/// about the bone's local z axis from its start angle.
/// </summary>
public class DefaultTrousers : TrousersStrategy
{
    private Vector3 startLeftAngle2;
    private Vector3 startRightAngle2;

    public DefaultTrousers()
    {
        H1211101 = ScalingOfModel.GetTransformByName("H1211101");
        H1211102 = ScalingOfModel.GetTransformByName("H1211102");
        H1311101 = ScalingOfModel.GetTransformByName("H1311101");
        H1311102 = ScalingOfModel.GetTransformByName("H1311102");
        startLeftAngle = H1211101.localEulerAngles;
        startLeftAngle2 = H1211102.localEulerAngles;
        startRightAngle = H1311101.localEulerAngles;
        startRightAngle2 = H1311102.localEulerAngles;
    }

    public override void ResetTrousers()
    {
        LeftAngleLess0(0f);
        RightAngleLess0(0f);
    }

    public override void LeftAngleGreater25(float offsetAngle)
    {
        H1211101.localEulerAngles = Bend(startLeftAngle, offsetAngle);
        H1211102.localEulerAngles = Bend(startLeftAngle2, offsetAngle);
    }

    public override void RightAngleGreater25(float offsetAngle)
    {
        H1311101.localEulerAngles = Bend(startRightAngle, offsetAngle);
        H1311102.localEulerAngles = Bend(startRightAngle2, offsetAngle);
    }

    public override void LeftAngleBetween0To25(float offsetAngle)
    {
        H1211101.localEulerAngles = Bend(startLeftAngle, offsetAngle);
        H1211102.localEulerAngles = startLeftAngle2;
    }

    public override void RightAngleBetween0To25(float offsetAngle)
    {
        H1311101.localEulerAngles = Bend(startRightAngle, offsetAngle);
        H1311102.localEulerAngles = startRightAngle2;
    }

    public override void LeftAngleLess0(float offsetAngle)
    {
        H1211101.localEulerAngles = startLeftAngle;
        H1211102.localEulerAngles = startLeftAngle2;
    }

    public override void RightAngleLess0(float offsetAngle)
    {
        H1311101.localEulerAngles = startRightAngle;
        H1311102.localEulerAngles = startRightAngle2;
    }

    private Vector3 Bend(Vector3 start, float offsetAngle)
    {
        return new Vector3(start.x, start.y, start.z + offsetAngle);
    }
}
