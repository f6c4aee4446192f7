/*
 * Drives the camera and model from mouse input, single touches and two-finger pinches, and plays
 * scripted camera or model moves. Update ignores input while isPlaying is set; otherwise it calls
 * MobileInput when touches exist and MouseInput when none do. Both input paths sort a press into
 * _eventType by screen region, and later drag frames act on that stored region until release. The
 * absolute TransformFunc overload runs three iTween tweens and keeps isPlaying set until
 * OnComplete has counted all three. The relative overload either moves at once or stores a move
 * that LateUpdate plays through Mode1 or Mode2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Move5 : MonoBehaviour 
{
    //单例模式
    public static Move5 Instance;
    public Transform target;           //模型对象
    public Camera mainCamera;
    public float axisX;                    //水平方向上的用户屏幕移动距离
    public float X0;                       //手指按下的屏幕位置
    public float Y0;
    public float tempX0;                   //手指移动时的屏幕位置
    public float tempY0;
    /// <summary>
    /// VD, VX and VY set the scale of pans and timed moves. Drags translate the transform directly
    /// and leave these values unchanged, so VD stays the depth used in those scales.
    /// </summary>
    public float VD;                    //相机位置
    public float VX;
    public float VY;
    public float VD0 = VD0_DEFAULT;     //上一次相机位置
    public float VD2 = 2.41f;
    public float VY0 = VY0_DEFAULT;
    /// <summary>
    /// Defaults read by the field initialisers above and by the mouse reset.
    /// </summary>
    public const float VY0_DEFAULT = 0.85f;
    public const float VX0_DEFAULT = 0;
    public const float VD0_DEFAULT = 4.5f;
    public const float FIELDOFVIEW_DEFAULT = 30;
    public float VX0;
    public bool bol = true; 
    public bool isover = true;             //可见范围
    public float fieldView = FIELDOFVIEW_DEFAULT;
    public GameObject Human;
    public Vector2 p1;
    public Vector2 p2;
    public Vector2 p3;
    public Vector2 p4;
    public Vector3 vec;
    public Vector3 Pos;
    public float Xtt;
    public float Ytt;
    public GameObject ImageButton;
    public int oldHight;
    public int oldWight;
    public Vector2 windowSize = new Vector2(800, 800);
    //添加屏幕高宽比系数非触摸操作响应
    public float assept = 1;
    /// <summary>
    /// Width in pixels of the left and right edge zones. It also sets pinch sensitivity as
    /// touchScope / scaleFactor = 40 px per degree.
    /// </summary>
    public int touchScope = 80;

    private void Awake() {
        Instance = this;
    }
    private void Start()
    {
        // Material for the GL lines drawn by DrawLine.
        scopeMat = new Material(Shader.Find("Diffuse"));
        mainCamera = Camera.main;

        
        //项目对象
        target = GameObject.Find("ContainerAll/human/humanObject").transform;
       
        Human = GameObject.Find("Cube");
        //模型位置
        Pos = Human.transform.position;
        //屏幕的中心位置
        vec = new Vector3(Human.transform.position.x / 2, Human.transform.position.y, Human.transform.position.z / 2);
        VX = VX0;
        VY = VY0;
        VD = VD0;
        // Pixel endpoints of a vertical line from top to bottom at the inner edge of the right
        // zone, in the form DrawLine takes.
        scopePos1 = new Vector3(Screen.width - touchScope, Screen.height, 0);
        scopePos2 = new Vector3(Screen.width - touchScope, 0, 0);
    }
    private float scaleFactor = 2;
    private Vector2 fovClamp = new Vector2(1, 100);
    public float speed = 5f;

    public Material scopeMat;

    // Update is called once per frame
    void Update()
    {
        Vector3 viewportPos = Camera.main.WorldToScreenPoint(Vector3.right);
        Vector3 originPos = Camera.main.WorldToScreenPoint(Vector3.zero);

        // Input handling stops here when Start found no main camera.
        if (mainCamera == null)
        {
            return;
        }

        // While a tween from the absolute TransformFunc runs, user input is skipped so it does not
        // fight the tween.
        if (isPlaying) {
            return;
        }
        
        assept = Screen.width * 1.0f / Screen.height;

        if (Input.touchCount > 0) {
            MobileInput();
        }
        else {
            MouseInput();
        }
    }

    void LateUpdate() {
        // Timed moves step after input each frame, and they keep stepping while isPlaying blocks
        // input.
        OnCameraTransform();
    }

    

    /// <summary>
    /// Takes pixel coordinates and divides them by screen size, because GL.LoadOrtho sets a 0–1
    /// projection.
    /// </summary>
    void DrawLine(Vector3 pos1, Vector3 pos2) {
        GL.PushMatrix();
        scopeMat.SetPass(0);
        GL.LoadOrtho();
        GL.Begin(GL.LINES);
        GL.Color(Color.red);
        GL.Vertex3(pos1.x / Screen.width, pos1.y / Screen.height, pos1.z);
        GL.Vertex3(pos2.x / Screen.width, pos2.y / Screen.height, pos2.z);
        GL.End();
        GL.PopMatrix();
    }
    

    

    public void SetCameraDefault() {
        if (mainCamera) {
            mainCamera.clearFlags = CameraClearFlags.Skybox;
        }
    }
    
    public void SetCameraSolid() {
        if (mainCamera) {
            mainCamera.clearFlags = CameraClearFlags.SolidColor;
        }
    }
    /// <summary>
    /// The overload is chosen by argument count: eight or nine arguments select this absolute one,
    /// five to seven the relative one. Positions and rotations are targets, not offsets, and
    /// isPlaying blocks input until three OnComplete calls arrive.
    /// </summary>
    public void TransformFunc(int type, float posX, float posY, float posZ, float rotationX, float rotationY, float rotationz, float fieldView, float time = 0.5f){
        isPlaying = true;
        // Type 0 first clears the model's local offset and rotation, then tweens the camera in
        // local space.
        if (type == 0) {
            target.transform.localPosition = new Vector3(0, 0, 0);
            target.transform.localEulerAngles = new Vector3(0, 0, 0);
            iTween.Stop(this.gameObject);

            iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(posX, posY, posZ), "time", time,
            "islocal", true, "oncomplete", "OnComplete"));

            iTween.RotateTo(this.gameObject, iTween.Hash("rotation", new Vector3(rotationX, rotationY, rotationz), "time", time,
                "islocal", true, "oncomplete", "OnComplete"));

            // Field of view is tweened separately through SetPercentage, which keeps the fieldView
            // field in step with the camera.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", mainCamera.fieldOfView,
                    "to", Mathf.Clamp(fieldView, 1, 100),
                    "time", time,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "SetPercentage",
                    "oncomplete", "OnComplete"));
        }else{
            iTween.Stop(target.gameObject);
            // The tweens run on the model, so oncompletetarget sends their callbacks back to this
            // object, where OnComplete lives.
            iTween.MoveTo(target.gameObject, iTween.Hash("position", new Vector3(posX, posY, posZ), "time", time, "oncomplete", "OnComplete", "oncompletetarget", this.gameObject));

            iTween.RotateTo(target.gameObject, iTween.Hash("rotation", new Vector3(rotationX, rotationY, rotationz), "time", time, "oncomplete", "OnComplete", "oncompletetarget", this.gameObject));

            iTween.ValueTo(target.gameObject, iTween.Hash(
                    "from", mainCamera.fieldOfView,
                    "to", Mathf.Clamp(fieldView, 1, 100),
                    "time", time,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "SetPercentage",
                    "onupdatetarget", this.gameObject,
                    "oncomplete", "OnComplete",
                    "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// Clears isPlaying after the given number of seconds when run as a coroutine.
    /// </summary>
    private IEnumerator WaitTimeToInit(float time)
    {
        yield return new WaitForSeconds(time);
        isPlaying = false;
    }

    private void SetPercentage(float p)
    {
        mainCamera.fieldOfView = fieldView = p;
    }

    /// <summary>
    /// Each of the three tweens calls this once; the third call resets the count and re-enables
    /// input.
    /// </summary>
    private void OnComplete(){
        completeCount++;
        if(completeCount >= 3){
            completeCount = 0;
            isPlaying = false;
        }
    }

    #region New Functions
    private bool flag;
    bool isSingleFinger;
    /// <summary>
    /// Finger positions from the last pinch step; zoom follows the change in distance between them.
    /// </summary>
    private Vector2 oldPos1;
    private Vector2 oldPos2;
    private Vector3 scopePos1;
    private Vector3 scopePos2;
    private bool isPlaying;
    private int completeCount;
    /// <summary>
    /// True while a stored timed move is being played by OnCameraTransform.
    /// </summary>
    private bool isRotation;
    private int mode;
    private float moveX;
    private float moveY;
    private float movePos;
    private float tmpFieldView;
    private float angle;
    private float time;
    private float timer;
    /// <summary>
    /// Mode2 phase: 2 is the pan, 1 is zoom and turn, and it counts down to 0 when done.
    /// </summary>
    private int state;
    /// <summary>
    /// When true, moves apply to target instead of the camera.
    /// </summary>
    private bool isModel;
    /// <summary>
    /// Region where the current press began; drags keep acting on it until release sets None.
    /// </summary>
    private EventType _eventType;

    /// <summary>
    /// 摄像机复位移动相关方法
    /// </summary>
    /// <param name="type">数值传0为摄像机移动，传1为物体移动</param>
    /// <param name="moveX">屏幕坐标横向距离</param>
    /// <param name="moveY">屏幕坐标纵向距离</param>
    /// <param name="fieldView">视口范围</param>
    /// <param name="rotationAngle">围绕旋转角度</param>
    /// <param name="time">移动到终点的时间</param>
    /// <param name="mode">移动模式( 0：直接改变、1：渐变同时移动旋转缩放、2：隔次渐变移动与旋转缩放)</param>
    public void TransformFunc(int type, float moveX, float moveY, float fieldView, float rotationAngle, float time = 0.5f, int mode = 0){
        // isModel is set before dispatch because CameraTransform, reached from both branches,
        // reads it to choose what to move.
        isModel = type != 0;
        if (type == 0) {
            CameraTransform(moveX, moveY, fieldView, rotationAngle, time, mode);
        }
        else {
            ModelTransform(moveX, moveY, fieldView, rotationAngle, time, mode);
        }
    }

    /// <summary>
    /// Relative move. moveX and moveY are fractions of the visible area. A time below 0.01, or mode
    /// 0, applies the move at once. Otherwise the values are stored and played back by
    /// OnCameraTransform.
    /// </summary>
    void CameraTransform(float moveX, float moveY, float fieldView, float rotationAngle, float time = 0.5f, int mode = 0){
        // movePos is the visible height at distance VD, 2 × VD × tan(fov / 2); at VD 4.5 and 30°
        // that is about 2.41 units. It uses the current fieldView field, not the parameter.
        movePos = 2 * VD * Mathf.Tan(this.fieldView / 2 * Mathf.Deg2Rad);
        if (time < 0.01f || mode == 0) {
            // The Screen factors cancel, so dX = moveX × movePos × assept: moveX 0.5 at 16:9 gives
            // 0.5 × 2.41 × 1.78 ≈ 2.14 units. Moves follow the camera's right and up axes even
            // when the model is the thing moved.
            float dX = moveX * Screen.width / Screen.width * movePos * assept;
            float dY = moveY * Screen.height / Screen.height * movePos;
            (isModel ? target : transform).position -= transform.right * dX + transform.up * dY;
            // The fieldView argument is a change added to the current field of view, and the
            // result is clamped to 1–100.
            mainCamera.fieldOfView = this.fieldView = Mathf.Clamp(mainCamera.fieldOfView + fieldView, 1, 100);
            // The model turns about its own y axis; the camera orbits vec about world up.
            if (isModel) target.Rotate(0, rotationAngle, 0); else transform.RotateAround(vec, Vector3.up, rotationAngle);
        }
        else {
            this.mode = mode;
            // Mode 2 starts with the pan phase only when there is a pan; otherwise it goes
            // straight to zoom and turn.
            if (this.mode == 2) {
                if (moveX != 0 || moveY != 0) {
                    state = 2;
                }
                else {
                    state = 1;
                }
            }
            this.moveX = moveX * Screen.width / Screen.width * movePos * assept;
            this.moveY = moveY * Screen.height / Screen.height * movePos;
            // Stores the clamped change, not the requested one, so playback ends inside 1–100: a
            // request of +80 at 30° stores +70.
            tmpFieldView = Mathf.Clamp(mainCamera.fieldOfView + fieldView, 1, 100) - mainCamera.fieldOfView;
            angle = rotationAngle;
            this.time = time;
            timer = 0;
            // From here LateUpdate plays the move over the following frames.
            isRotation = true;
        }
    }

    void OnCameraTransform(){
        if (!isRotation)
            return;
        // Steps exist for modes 1 and 2; case 3 is empty.
        switch (mode) {
            case 1:
                Mode1();
                break;
            case 2:
                Mode2();
                break;
            case 3:

                break;
        }
    }
    void Mode1(){
        // Each frame applies the share deltaTime / time of every total; at time 0.5 and 20 ms
        // frames that is 4% per frame, done in about 25 frames.
        if (timer < time) {
            timer += Time.deltaTime;
            float dX = moveX * (Time.deltaTime / time);
            float dY = moveY * (Time.deltaTime / time);
            (isModel ? target : transform).position -= transform.right * dX + transform.up * dY;
            mainCamera.fieldOfView += Time.deltaTime / time * tmpFieldView;
            fieldView = mainCamera.fieldOfView;
            if (isModel) target.Rotate(0, Time.deltaTime * angle / time, 0); else transform.RotateAround(vec, Vector3.up, Time.deltaTime * angle / time);
        }
        else {
            // Clears every stored value so a later move starts from zero.
            isRotation = false;
            mode = 0;
            moveX = 0;
            moveY = 0;
            movePos = 0;
            tmpFieldView = 0;
            angle = 0;
            time = 0;
            timer = 0;
        }
    }

    void Mode2(){
        if (timer < time) {
            timer += Time.deltaTime;
            // Only one phase runs at a time and each lasts time seconds, so mode 2 with a pan
            // takes twice as long as mode 1.
            if (state == 2) {
                float dX = moveX * (Time.deltaTime / time);
                float dY = moveY * (Time.deltaTime / time);
                (isModel ? target : transform).position -= transform.right * dX + transform.up * dY;
            }
            if(state == 1) {
                mainCamera.fieldOfView += Time.deltaTime / time * tmpFieldView;
                fieldView = mainCamera.fieldOfView;
                if (isModel) target.Rotate(0, Time.deltaTime * angle / time, 0); else transform.RotateAround(vec, Vector3.up, Time.deltaTime * angle / time);
            }
        }
        else {
            // Moving from phase 2 to 1 restarts the timer; reaching 0 ends playback.
            state--;
            if (state <= 0) {
                isRotation = false;
                mode = 0;
                moveX = 0;
                moveY = 0;
                tmpFieldView = 0;
                angle = 0;
                time = 0;
                timer = 0;
                state = 0;
            }
            else {
                timer = 0;
            }
        }
    }

    void ModelTransform(float moveX, float moveY, float fieldView, float rotationAngle, float time = 0.5f, int mode = 0){
        // Negated so the model's pan and turn (about its own up axis) look like the camera move.
        CameraTransform(-moveX, -moveY, fieldView, -rotationAngle, time, mode);
    }
#endregion

    void MouseInput(){
        // A right-button drag turns the model about its local y; Mouse X is a per-frame axis
        // change, scaled by speed.
        if (Input.GetMouseButton(1)) {
            target.transform.Rotate(new Vector3(0, -Input.GetAxis("Mouse X") * speed, 0));
        }
        // Scrolling down widens the view by 2° and scrolling up narrows it, within fovClamp
        // (1–100).
        if (Input.GetAxis("Mouse ScrollWheel") < 0 && Camera.main.fieldOfView <= fovClamp.y) {
            fieldView += 2;
            fieldView = Mathf.Clamp(fieldView,fovClamp.x,fovClamp.y);
			Camera.main.fieldOfView = fieldView;
		}
			
		if (Input.GetAxis("Mouse ScrollWheel") > 0 && Camera.main.fieldOfView > fovClamp.x)
        {
            fieldView -=2;
            fieldView = Mathf.Clamp(fieldView,fovClamp.x,fovClamp.y);
            Camera.main.fieldOfView = fieldView;
        }

        if(Input.GetMouseButtonDown(0)){
            X0 = Input.mousePosition.x;
            Y0 = Input.mousePosition.y;
            Xtt = X0;
            Ytt = Y0;
            //全局基础地址
            p1 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            p3 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // Corner zones are 10% of height by touchScope pixels. Three corners do nothing and
            // leave _eventType as it was, None after a normal release, so the following drag does
            // nothing.
            if (Y0 < Screen.height * 0.1f && X0 < touchScope)
            {

            }
            else if (Y0 < Screen.height * 0.1f && X0 > Screen.width - touchScope)//固定视角
            {
                target.transform.localEulerAngles = new Vector3(0, 0, 0);
                // The mouse reset places the camera at local (0, 0.85, 4.5), turned 180° about y
                // with no tilt, and sets field of view 30.
                transform.localPosition = new Vector3(0, VY0_DEFAULT, VD0_DEFAULT);
                transform.localEulerAngles = new Vector3(0, 180, 0);
                GetComponent<Camera>().fieldOfView = fieldView = FIELDOFVIEW_DEFAULT;

                VD0 = VD0_DEFAULT;
                VX0 = VX0_DEFAULT;
                VY0 = VY0_DEFAULT;
                VX = VX0;
                VY = VY0;
                VD = VD0;
            }
            else if (Y0 > Screen.height * 0.9f && X0 < touchScope)
            {

            }
            else if (Y0 > Screen.height * 0.9f && X0 > Screen.width - touchScope)
            {

            }
            else {
                // Outside the corners a press becomes Bottom, Right or Center; no press here
                // selects Left1, Left2 or Top.
                if (Y0 < Screen.height * 0.1f)
                    _eventType = EventType.Bottom;
                else if (X0 > Screen.width - touchScope)
                    _eventType = EventType.Right;
                else {
                    _eventType = EventType.Center;
                }
            }
        }

        if (Input.GetMouseButton(0)) {
            tempX0 = Input.mousePosition.x;
            tempY0 = Input.mousePosition.y;
            //上下拖动视图模型水平旋转
            if (_eventType == EventType.Bottom) {
                // Xtt is updated after each step, so the turn follows only the new movement: 25 px
                // left gives +10°. The axis is the model's own up, applied in world space.
                axisX = (Xtt - tempX0) * 0.4f % 360;
                target.transform.Rotate(target.transform.up * axisX, Space.World);//世界坐标轴
                Xtt = tempX0;
            }

            //左右拖动视图视口范围放大
            else if (_eventType == EventType.Right) {
                // Dragging down 50 px adds 5°, giving a wider view.
                fieldView = fieldView + (Ytt - tempY0) * 0.1f;
                fieldView = Mathf.Clamp(fieldView, fovClamp.x, fovClamp.y);
                GetComponent<Camera>().fieldOfView = fieldView;
                Ytt = tempY0;
            }

            //左侧屏幕面板拖动视图上下旋转
            else if (_eventType == EventType.Left1) {
                p2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                Vector3 right = -mainCamera.transform.right;
                if (bol){
                    // Left1 and Top use the offset from the press point, times deltaTime, as a
                    // rate, so a held offset keeps turning.
                    transform.RotateAround(vec, right, (p2.y - p1.y) * 0.5f * Time.deltaTime);
                }
                else{
                    transform.Rotate(Vector3.right * (p2.y - p1.y) * 0.5f * Time.deltaTime * 0.2f);
                }
            }
            //左侧屏幕面板拖动模型上下旋转
            else if (_eventType == EventType.Left2) {
                p2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // Left2 tilts the model about its local x at 2° per second for each pixel of
                // vertical offset from the press.
                target.Rotate(Vector3.right * (p2.y - p1.y) * 2f * Time.deltaTime);
            }

            //顶部屏幕拖动视图或模型水平旋转
            else if (_eventType == EventType.Top) {
                p4 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                float c = p4.x - p3.x;
                if (bol){
                    transform.RotateAround(vec, Vector3.up, c * Time.deltaTime * 0.3f);
                }
                else{
                    transform.Rotate(Vector3.up * c * Time.deltaTime * 0.1f);
                }
            }
            else if (_eventType == EventType.Center) {
                // Center pan: dis is the visible height at depth VD, so the scene under the
                // pointer follows it. At 1920×1080, 30° and VD 4.5, a 192 px drag right gives dy ≈
                // 0.1 × 2.41 × 1.78 ≈ 0.43, and the camera moves 0.43 units left along its own x.
                float dis = 2 * VD * Mathf.Tan(fieldView / 2 * Mathf.Deg2Rad);
                float dy = (tempX0 - Xtt) / Screen.width * dis * assept;
                float dz = (Ytt - tempY0) / Screen.height * dis;
                transform.Translate(-dy, dz, 0, Space.Self);
                Xtt = tempX0;
                Ytt = tempY0;
            }
        }
        //touch是二次参照
        if (Input.GetMouseButtonUp(0))
        {
            // Release clears _eventType, so drag frames do nothing until the next press is sorted.
            VD0 = VD;
            VX0 = VX;
            VY0 = VY;
            _eventType = EventType.None;
        }
    }
    
    /// <summary>
    /// Uses the same region scheme as MouseInput for one finger, and pinch zoom for two or more;
    /// the pinch reads only touches 0 and 1.
    /// </summary>
    void MobileInput(){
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
                if (Y0 < Screen.height * 0.1f && X0 < touchScope)
                {

                }
                else if (Y0 < Screen.height * 0.1f && X0 > Screen.width - touchScope)//固定视角
                {
                    target.transform.localEulerAngles = new Vector3(0, 0, 0);
                    // The touch reset uses height 1.2 and a 3° tilt, unlike the mouse reset; the
                    // stored values still take the defaults below.
                    transform.localPosition = new Vector3(0, 1.2f, VD0_DEFAULT);
                    transform.localEulerAngles = new Vector3(3, 180, 0);
                    GetComponent<Camera>().fieldOfView = fieldView = FIELDOFVIEW_DEFAULT;

                    VD0 = VD0_DEFAULT;
                    VX0 = VX0_DEFAULT;
                    VY0 = VY0_DEFAULT;
                    VX = VX0;
                    VY = VY0;
                    VD = VD0;
                }
                else if (Y0 > Screen.height * 0.9f && X0 < touchScope)
                {
                    
                }
                else if (Y0 > Screen.height * 0.9f && X0 > Screen.width - touchScope)
                {
                    // The top-right corner sets Right_top, which no drag branch handles, so that
                    // drag has no effect.
                    _eventType = EventType.Right_top;
                }
                else{
                    if (Y0 < Screen.height * 0.1f)
                        _eventType = EventType.Bottom;
                    else if (X0 > Screen.width - touchScope)
                        _eventType = EventType.Right;
                    else{
                        _eventType = EventType.Center;
                    }
                }
            }
            //判断手指在屏幕拖动
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                tempX0 = Input.GetTouch(0).position.x;
                tempY0 = Input.GetTouch(0).position.y;

                //上下拖动视图模型水平旋转
                if (_eventType == EventType.Bottom){
                    axisX = (Xtt - tempX0) * 0.4f % 360;
                    target.transform.Rotate(target.transform.up * axisX, Space.World);//世界坐标轴                      
                    Xtt = tempX0;
                }

                //左右拖动视图视口范围放大
                else if (_eventType == EventType.Right){
                    fieldView = fieldView + (Ytt - tempY0) * 0.1f;
                    fieldView = Mathf.Clamp(fieldView, fovClamp.x, fovClamp.y);
                    GetComponent<Camera>().fieldOfView = fieldView;
                    Ytt = tempY0;
                }

                //左侧屏幕面板拖动视图上下旋转
                else if (_eventType == EventType.Left1){
                    p2 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                    Vector3 right = -mainCamera.transform.right;
                        if (bol){
                            transform.RotateAround(vec, right, (p2.y - p1.y) * 0.5f * Time.deltaTime);
                        }
                        else{
                            transform.Rotate(Vector3.right * (p2.y - p1.y) * 0.5f * Time.deltaTime * 0.2f);
                        }
                }
                //左侧屏幕面板拖动模型上下旋转
                else if (_eventType == EventType.Left2){
                    p2 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                    target.Rotate(Vector3.right * (p2.y - p1.y) * 2f * Time.deltaTime);
                }

                //顶部屏幕拖动视图或模型水平旋转
                else if (_eventType == EventType.Top){
                    p4 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                    float b = p4.x - p3.x;
                    if (bol){
                        transform.RotateAround(vec, Vector3.up, b * Time.deltaTime * 0.3f);
                    }
                    else{
                        transform.Rotate(Vector3.up * b * Time.deltaTime * 0.1f);
                    }
                }
                else if(_eventType == EventType.Center) {
                    float dis = 2 * VD * Mathf.Tan(fieldView / 2 * Mathf.Deg2Rad);
                    float dy = (tempX0 - Xtt) / Screen.width * dis * assept;
                    float dz = (Ytt - tempY0) / Screen.height * dis;
                    transform.Translate(-dy, dz, 0,Space.Self);
                    Xtt = tempX0;
                    Ytt = tempY0;
                }
            }
            // Marks this frame as single-finger so the next two-finger frame resets the pinch
            // baseline.
            isSingleFinger = true;
        }

        if (Input.touchCount > 1) {
            // On the first two-finger frame, or when the second finger lands, the baseline is reset
            // so the old positions don't cause a zoom jump.
            if (isSingleFinger || Input.GetTouch(1).phase == TouchPhase.Began) {
                oldPos1 = Input.GetTouch(0).position;
                oldPos2 = Input.GetTouch(1).position;
            }
			if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Vector2 newPos1 = Input.GetTouch(0).position;
                Vector2 newPos2 = Input.GetTouch(1).position;
                float newDis = Vector2.Distance(newPos1,newPos2);
                float oldDis = Vector2.Distance(oldPos1,oldPos2);
                // Spreading the fingers narrows the view. The distance change is divided by
                // touchScope / scaleFactor = 40 px per degree, so spreading them 80 px further
                // apart gives −2°.
                fieldView = fieldView - (newDis - oldDis) / (touchScope / scaleFactor);
                fieldView = Mathf.Clamp(fieldView, fovClamp.x, fovClamp.y);
                mainCamera.fieldOfView = fieldView;

                oldPos1 = newPos1;
                oldPos2 = newPos2;
            }
            isSingleFinger = false;
        }
        //touch是二次参照
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            // Checked for any touch count, so lifting the first finger of a pinch also clears
            // _eventType.
            VD0 = VD;
            VX0 = VX;
            VY0 = VY;
            _eventType = EventType.None;
        }
    }
}
