/*
 * Touch camera controller in which one finger spins the target about its vertical axis. Two
 * fingers pinch to set this object's depth and drag their midpoint to pan it. Offsets and depth
 * are kept relative to values saved when a finger lifts, so each gesture continues from where the
 * last one ended. A debug string describing the latest touch state is drawn through OnGUI.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    public Transform target;
    float axisX = 0.0f;
    /// <summary>
    /// Depth at the start of a pinch, which the pinch ratio multiplies.
    /// </summary>
    float startDis = -5.0f;
    float moveY0 = 1.5f;

    Vector2 Pos0;
    Vector2 Pos1;

    Vector2 tempPos0;
    Vector2 tempPos1;
    float leng1;
    float leng2;
    float dRatio;
    float distance;
    float moveX0 = 0f;
    float moveX;
    float moveY;

    float fx;
    float fy;

    float tempfx;
    float tempfy;

    Vector2 m_scroll;
    bool isEnter = false;
    string str = string.Empty;
    // Use this for initialization
    void Start()
    {
        if (target == null)
            target = GameObject.Find("humanObject").transform;

        moveX = moveX0;
        // Flips the stored vertical offset to -1.5 and uses it as both the current and the base
        // value.
        moveY = moveY0 = -moveY0;
        distance = startDis;
    }
    // Update is called once per frame
    void Update()
    {
        #region 旋转
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // The Mouse X axis drives the spin; the touch phase only gates it.
                axisX = Input.GetAxis("Mouse X");
                target.transform.Rotate(-new Vector3(0, axisX * 5, 0));
            }
            // 1个手指：按下==Began，移动==Moved，离开==Ended，静止==Stationary
            str = 1 + "::" + Input.GetTouch(0).position;
        }
        #endregion

        #region 前后左右放大缩小

        if (Input.touchCount == 2)
        {
            //开始
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                Pos0 = Input.GetTouch(0).position;
                Pos1 = Input.GetTouch(1).position;

                // Records the finger spacing when a gesture starts. fx and fy are the midpoint
                // mapped to roughly -1..1 across the screen, so fingers centered on the screen
                // give 0.
                leng1 = Mathf.Sqrt(Mathf.Pow(Pos0.x - Pos1.x, 2) + Mathf.Pow(Pos0.y - Pos1.y, 2));
                fx = (Pos0.x + Pos1.x - Screen.width) / Screen.width;
                fy = (Pos0.y + Pos1.y - Screen.height) / Screen.height;
                str = "2:::  fx=" + fx + "    fy=" + fy;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                tempPos0 = Input.GetTouch(0).position;
                tempPos1 = Input.GetTouch(1).position;
                leng2 = Mathf.Sqrt(Mathf.Pow(tempPos0.x - tempPos1.x, 2) + Mathf.Pow(tempPos0.y - tempPos1.y, 2));
                // This is the ratio of starting spacing to current spacing. Spreading the fingers
                // from 100 to 200 pixels gives 0.5, so a depth of -5 becomes -2.5, clamped to the
                // range -5..-0.5.
                dRatio = leng1 / leng2;
                distance = startDis * dRatio;
                distance = distance > -0.5f ? -0.5f : distance < -5 ? -5 : distance;

                tempfx = (tempPos0.x + tempPos1.x - Screen.width) / Screen.width;
                tempfy = (tempPos0.y + tempPos1.y - Screen.height) / Screen.height;

                // The midpoint shift is scaled by the same ratio and added to the stored offset. X
                // is then clamped to -0.5..0.5 and Y to -1.5..0.
                moveX = (tempfx - fx) * dRatio + moveX0;
                moveY = (tempfy - fy) * dRatio + moveY0;

                moveX = moveX > 0.5f ? 0.5f : moveX < -0.5f ? -0.5f : moveX;
                moveY = moveY > 0f ? 0f : moveY < -1.5f ? -1.5f : moveY;

                str = "3:::  moveX=" + moveX + "    moveY=" + moveY + "   tempfx=" + tempfx + "   tempfy=" + tempfy;

                // The offsets are negated here, so with moveY in -1.5..0 the height ends up
                // between 0 and 1.5.
                transform.position = new Vector3(-moveX, -moveY, distance);

            }
        }

        //结束
        if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || (Input.touchCount > 1 && Input.GetTouch(1).phase == TouchPhase.Ended)))
        {
            // When either finger lifts, the current values become the base for the next gesture.
            // Without this step, the next pinch would restart from the old base.
            startDis = distance;
            moveX0 = moveX;
            moveY0 = moveY;
            str = "  moveX=" + moveX + "  moveY=" + moveY;

        }
        #endregion


    }
    void LateUpdate()
    {
        if (target)
        {

        }
    }


    private void OnGUI()
    {
        // Draws the debug text inside a scroll view whose offset persists in m_scroll.
        m_scroll = GUILayout.BeginScrollView(m_scroll);
        if (isEnter)
        {
            GUILayout.Label(str);
        }
        else
        {
            GUILayout.Label(str);
        }

        GUILayout.EndScrollView();

    }
}
