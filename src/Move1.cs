/*
 * Single-finger camera control where the place a touch began picks the action. Starting in the
 * bottom tenth rotates the target, the right fifth moves this object in depth, and anywhere else
 * pans it. The values reached become the new base when the touch ends.
 */
using UnityEngine;

public class Move1 : MonoBehaviour
{
    public Transform target;
    float axisX = 0.0f;
    float VD0 = -5.0f;
    float VD2 = -3.2f;
    float VY0 = 1.5f;
    float X0;
    float Y0;
    float tempX0;
    float tempY0;
    float VD;
    float VX;
    float VY;
    float VX0 = 0f;
    // Use this for initialization
    void Start()
    {
        if (target == null)
            target = GameObject.Find("humanObject").transform;
        VX = VX0;
        VY = VY0;
        VD = VD0;
    }
    void MobileInput()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                X0 = Input.GetTouch(0).position.x;
                Y0 = Input.GetTouch(0).position.y;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                tempX0 = Input.GetTouch(0).position.x;
                tempY0 = Input.GetTouch(0).position.y;
                //底部10%区域左右旋转
                if (Y0 < Screen.height * 0.1f)
                {
                    axisX = Input.GetAxis("Mouse X");
                    target.transform.Rotate(-new Vector3(0, -axisX * 5, 0));
                }
                else
                //右边20%区域上下调整位置
                if (X0 > Screen.width * 0.8f)
                {
                    // Depth scales with vertical drag: with VD0 at -5, a half-screen upward drag
                    // gives -2.5. Upward drags are clamped at -0.5, while downward drags deepen
                    // with no limit.
                    VD = VD0 * (1 - (tempY0 - Y0) / Screen.height);
                    VD = VD > -0.5f ? -0.5f : VD;
                    transform.position = new Vector3(VX, VY, VD);
                }
                else
                {
                    // Pan is scaled by depth relative to VD2 = -3.2, so at depth -6.4 the same
                    // drag moves twice as far. Both axes divide by the screen width.
                    VX = (X0 - tempX0) / Screen.width * (VD / VD2) + VX0;
                    VY = (Y0 - tempY0) / Screen.width * (VD / VD2) + VY0;
                    transform.position = new Vector3(VX, VY, VD);
                }
            }
        }
        // Reads the first touch whatever the touch count, saving the current values as bases when
        // it ends.
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            VD0 = VD;
            VX0 = VX;
            VY0 = VY;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            MobileInput();
        }
    }
}
