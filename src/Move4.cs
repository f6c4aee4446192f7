/*
 * Turns single-finger touches into camera and model controls. Update passes frames that have
 * touches to MobileInput, which sorts each touch by screen region. A press in a corner toggles
 * orbit mode, resets the model and the stored camera values, resets the camera, or passes
 * "cvsfullscreen" to ExternalFunction.ExternalCall. A drag in the bottom strip turns the model,
 * the right strip changes field of view, the left or top strip tilts or turns the camera, and
 * anywhere else pans it. Start must run first, since it finds the model, the Cube and the pivot
 * that these steps use.
 */
using UnityEngine;

public class Move4 : MonoBehaviour {
  
    //模型对象
	public Transform target;
    //水平方向上的用户屏幕移动距离
	float axisX;
    //手指按下的屏幕位置
    private float X0;
    private float Y0;
    //手指移动时的屏幕位置
    private float tempX0;
    private float tempY0;
    //相机位置
    private float VD;
    /// <summary>
    /// Camera world position written by center-area pans. Drags never change VD, only the resets
    /// do, so it stays the camera depth used in the pan scale.
    /// </summary>
    private float VX;
    private float VY;
    //上一次相机位置
    private float VD0 = 4.5f;
    /// <summary>
    /// Divisor for VD in the pan scale; at the defaults VD / VD2 is 4.5 / 3 = 1.5.
    /// </summary>
    private float VD2 = 3f;
    private float VX0;
    private float VY0 = 1.2f;
    //可见范围
    private bool isover = true;
    /// <summary>
    /// Copy of the camera field of view in degrees. Right-strip drags keep it between 1 and 100,
    /// the top-left reset sets it back to 30, and it also scales center-area pans.
    /// </summary>
    private float fieldView = 30f;
    public float x;
    public float y;
    /// <summary>
    /// When true, left and top strip drags orbit the camera around vec; when false they turn the
    /// camera in place. A bottom-left press flips it.
    /// </summary>
    public bool bol = false;
    public GameObject Human;
    /// <summary>
    /// p1 and p3 keep the press point for the whole touch; left-strip and top-strip drags measure
    /// their rate from them.
    /// </summary>
    private Vector2 p1;
    private Vector2 p2;
    private Vector2 p3;
    private Vector2 p4;
    private Vector3 vec;
    /// <summary>
    /// Last touch point used by the bottom, right and center handling. Each of those steps updates
    /// it, so the next step sees only the new movement.
    /// </summary>
    private float Xtt;
    private float Ytt;
    private GameObject ImageButton;
    private void Start () {
        if (target == null)
        {
            //项目对象
            target = GameObject.Find("ContainerAll/human/humanObject").transform;
        }
        // GameObject.Find returns null when no object named Cube exists, and the next line then
        // throws.
        Human = GameObject.Find("Cube");
       //屏幕的中心位置
        vec = new Vector3(Human.transform.position.x / 2, Human.transform.position.y, Human.transform.position.z / 2);
        VX = VX0;
        VY = VY0;
        VD = VD0;
    }

    void MobileInput(){
        // Touch 0 is read before the count check; Update only calls this when at least one touch
        // exists, so index 0 is valid.
        x = Input.GetTouch(0).position.x;
        y = Input.GetTouch(0).position.y;
        if (Input.touchCount == 1)
        {
            //判断手指触摸到屏幕开始
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                //获得触摸点的位置信息，赋值到用户屏幕坐标x0,y0
                X0 = Input.GetTouch(0).position.x;
                Y0 = Input.GetTouch(0).position.y;
                Xtt = X0;
                Ytt = Y0;
                //全局基础地址
                p1 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                p3 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                // Corner zones are the outer 10% of height, paired with below 10% or above 87% of
                // width. This toggle is a separate if, so the chain below still runs, though no
                // other zone can match the same point.
                if (Y0 < Screen.height * 0.1f && X0 < Screen.width * 0.1f){
                      //展示界隐藏或展示功能
                   
                    if (bol){
                        bol = false;
                    }
                    else{
                        bol = true; 
                    }
                }
                //固定视角
                if (Y0 < Screen.height * 0.1f && X0 > Screen.width * 0.87f){
                    // Resets only the model's rotation and the stored camera values. The camera
                    // transform itself moves at the next center-area drag, which writes (VX, VY,
                    // VD) to its position.
                    target.transform.localEulerAngles = new Vector3(0, 0, 0);

                    VD0 = 4.5f;
                    VD2 = 3f;
                    VX0 = 0;
                    VY0 = 1.2f;
                    VX = VX0;
                    VY = VY0;
                    VD = VD0;
                }
                else if (Y0 > Screen.height * 0.9f && X0 < Screen.width * 0.1f){
                    // Puts the camera back at local (0, 1.2, 4.5), turned 180° about y with a 3°
                    // tilt, and sets field of view 30.
                    this.gameObject.transform.localPosition = new Vector3(0, 1.2f, 4.5f);
                    this.gameObject.transform.localEulerAngles = new Vector3(3, 180, 0);
                    VD0 = 4.5f;
                    VD2 = 3f;
                    VX0 = 0;
                    VY0 = 1.2f;
                    VX = VX0;
                    VY = VY0;
                    VD = VD0;
                    this.gameObject.GetComponent<Camera>().fieldOfView = fieldView = 30;
                }
                else if (Y0 > Screen.height * 0.9f && X0 > Screen.width * 0.87f){
                    ExternalFunction.ExternalCall("cvsfullscreen");
                }
            }
            //判断手指在屏幕拖动
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (isover)
                {
                    // Regions here use the current finger point, not the press point, so one drag
                    // can pass between behaviours.
                    tempX0 = Input.GetTouch(0).position.x;
                    tempY0 = Input.GetTouch(0).position.y;
                    if (tempY0 < Screen.height * 0.1f)
                    {
                        
                        isover = false;
                        // Moving the finger right turns the model by a negative angle: 50 px right
                        // gives (−50) × 0.4 = −20°.
                        axisX = (Xtt - tempX0) * 0.4f % 360;

                        target.Rotate(new Vector3(0, axisX, 0), Space.World);//世界坐标轴
                        Xtt = tempX0;
                        isover = true;
                    }
                    else if (tempX0 > Screen.width * 0.87f)
                    {
                        isover = false;
                        // Screen y grows upward, so dragging down 100 px adds 10° (wider view) and
                        // dragging up narrows it.
                        fieldView = fieldView + (Ytt - tempY0) * 0.1f;
                        if(fieldView > 100){
                            fieldView = 100;
                        }
                        if(fieldView < 1){
                            fieldView = 1;
                        }
                        this.gameObject.GetComponent<Camera>().fieldOfView = fieldView;
                        Ytt = tempY0;
                        isover = true;
                    }
                    else if (tempX0 < Screen.width * 0.1f)
                    {
                        isover = false;
                        p2 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);

                        // a comes from the total offset since the press, not from the last frame,
                        // and is multiplied by deltaTime. Holding the finger still away from p1
                        // therefore keeps turning: 100 px up gives 50°/s when orbiting and 5°/s in
                        // place.
                        float a = (p2.y - p1.y) * 0.5f;
                        Vector3 right = Human.transform.right;//世界坐标
                        if (bol)
                        {
                            transform.RotateAround(vec, right, a * Time.deltaTime);
                        }
                        else
                        {
                            transform.Rotate(Vector3.right * (a) * Time.deltaTime * 0.1f);
                        }
                        isover = true;
                    }
                    else if (tempY0 > Screen.height * 0.9f)
                    {
                        isover = false;
                        //p4是右图手指结束点
                        p4 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);

                        // Same rate scheme along x, measured from p3: 100 px right gives 10°/s
                        // around world up in either mode.
                        float b = p4.x - p3.x;
                        if (bol)
                        {
                            transform.RotateAround(vec, Vector3.up, b * Time.deltaTime * 0.1f);
                        }
                        else
                        {
                            transform.Rotate(Vector3.up * b * Time.deltaTime * 0.1f);
                        }
                        isover = true;
                    }
                    else
                    {
                        isover = false;
                        //改变可视区域
                        VX = VX + (tempX0 - Xtt) / Screen.width * (VD / VD2) * Mathf.Tan(fieldView * 3.14f / 720f) * 10;
                        VY = VY + (Ytt - tempY0) / Screen.width * (VD / VD2) * Mathf.Tan(fieldView * 3.14f / 720f) * 10;
                        // Position is set in world space from the stored values, so x and y from
                        // any other camera movement are replaced by the panned values.
                        transform.position = new Vector3(VX, VY, VD);
                        Xtt = tempX0;
                        Ytt = tempY0;
                        isover = true;
                    }
                }
            }
        }
        //touch是二次参照
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            // This check sits outside the single-touch block, so it runs whenever touch 0 ends,
            // whatever the touch count.
            VD0 = VD;
            VX0 = VX;
            VY0 = VY;
        }

    }
    void Update () {
        if (Input.touchCount > 0)
        {
            MobileInput();
        }
	}
}
