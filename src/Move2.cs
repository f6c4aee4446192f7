/*
 * Touch camera controller that spins the target with one finger. With two fingers it pinch-zooms
 * and pans this object, which LateUpdate places at (VX, VY, VD) each frame while a target exists.
 * Zoom is kept as a factor R relative to the stored R0 and the base depth VD0. Pan is kept
 * relative to VX0 and VY0, and these bases are updated when a finger lifts. OnGUI shows debug
 * values for the pinch and the touch positions.
 */
using UnityEngine;

public class Move2 : MonoBehaviour
{
    public Transform target;
    float axisX = 0.0f;
    float VY0 = 1.5f;
    float VD0 = -5.0f;
    float VX0 = 0f;
    float R0 = 1f;

    float X0;
    float X1;
    float Y0;
    float Y1;
    float XY;

    float tempX0;
    float tempX1;
    float tempY0;
    float tempY1;
    float tempXY;

    float R;
    float VX;
    float VY;
    float VD;
    float VD1;
    float R1;
    float VX1;
    float VY1;

    Vector2 m_scroll;
    bool isEnter = false;
    string str = string.Empty;
    string s1 = string.Empty;
    // Use this for initialization
    void Start()
    {
        if (target == null)
            target = GameObject.Find("humanObject").transform;

        VX = VX0;
        VY = VY0;
        VD = VD0;
        R = R0;
    }
    // Update is called once per frame
    void Update()
    {
        isEnter = true;
        #region 旋转

        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // The spin amount is five times the Mouse X axis, reduced modulo 360 degrees.
                axisX = Input.GetAxis("Mouse X") * 5 % 360;
                target.transform.Rotate(-new Vector3(0, axisX, 0));
            }
            // 1个手指：按下==Began，移动==Moved，离开==Ended，静止==Stationary
        }
        #endregion

        #region 前后左右放大缩小

        if (Input.touchCount == 2)
        {
            //开始
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                X0 = Input.GetTouch(0).position.x;
                Y0 = Input.GetTouch(0).position.y;
                X1 = Input.GetTouch(1).position.x;
                Y1 = Input.GetTouch(1).position.y;
                // Records the initial finger distance. This Began block and the Moved block below
                // can both run in the same frame.
                XY = Mathf.Sqrt(Mathf.Pow(X0 - X1, 2) + Mathf.Pow(Y0 - Y1, 2));
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                tempX0 = Input.GetTouch(0).position.x;
                tempY0 = Input.GetTouch(0).position.y;
                tempX1 = Input.GetTouch(1).position.x;
                tempY1 = Input.GetTouch(1).position.y;

                tempXY = Mathf.Sqrt(Mathf.Pow(tempX0 - tempX1, 2) + Mathf.Pow(tempY0 - tempY1, 2));
                // For example, with R0 at 1 and fingers moving from 200 to 400 pixels apart, R
                // becomes 0.5 (clamped to 0.2..5). A depth of -5 then becomes -2.5, kept within
                // -5..-0.5.
                R1 = R0 * XY / tempXY;
                R = R1 > 5 ? 5 : R1 < 0.2f ? 0.2f : R1;
                VD1 = VD0 * R;
                s1 = "VD:::" + VD;
                VD = VD1 > -0.5f ? -0.5f : VD1 < -5 ? -5 : VD1;
                // Pan adds the midpoint drag to (1 - R) times the start midpoint's offset from the
                // screen center, so a pinch away from the center also moves the object. The sum is
                // scaled by R and divided by the screen size.
                VX1 = R * (X0 + X1 - tempX0 - tempX1 + (1 - R) * (X0 + X1 - Screen.width) / 2) / Screen.width + VX0;
                VY1 = R * (Y0 + Y1 - tempY0 - tempY1 + (1 - R) * (Y0 + Y1 - Screen.height) / 2) / Screen.height + VY0;
                // The string is built before VX and VY are updated, so it shows their previous
                // values.
                str = s1 + "  VX=" + VX + "  VY=" + VY + "  R=" + R + "   VD=" + VD + "  R0=" + R0;
                VX = VX1 > 0.5f ? 0.5f : VX1 < -0.5f ? -0.5f : VX1;
                VY = VY1 < 0f ? 0f : VY1 > 1.5f ? 1.5f : VY1;

            }

            //结束
        }
        // Saves pan and zoom factor as the new bases. Depth is not stored, because it is always
        // derived as VD0 times R.
        if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || (Input.touchCount > 1 && Input.GetTouch(1).phase == TouchPhase.Ended)))
        {
            VX0 = VX;
            VY0 = VY;
            R0 = R;
        }
        #endregion


    }
    void LateUpdate()
    {
        if (target)
        {
            // Applies the position after the Update input handling, and only while target is set.
            transform.position = new Vector3(VX, VY, VD);
        }
    }


    private void OnGUI()
    {
        m_scroll = GUILayout.BeginScrollView(m_scroll);
        if (isEnter)
        {
            GUILayout.Label("XY=" + XY + "  tempXY=" + tempXY + str + "   inputposition=" + (Input.touchCount > 0 ? Input.GetTouch(0).position : Vector2.zero) + "   mousePosition=" + Input.mousePosition);
        }
        else
        {
            GUILayout.Label(str);
        }

        GUILayout.EndScrollView();

    }
}
