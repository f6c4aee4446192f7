/*
 * Runs a runway walk for one animated model and moves the main camera along its local Z to follow
 * it. Start caches the Animator and camera, then AnimInfoInit puts the model at one of two entry
 * sides chosen by _startTowards and sets the Animator's Towards flag. Each frame Update reads the
 * base-layer state. After a ration90 or mration90 turn ends, it writes the turn into the transform
 * and cross-fades into that side's walk clip. During walk or pause states it moves the camera
 * toward negative Z, and during fwalk states it moves it back. The OnGUI button flips
 * _startTowards and runs AnimInfoInit again.
 */
using UnityEngine;
public class AnimatorByOnlyObject : MonoBehaviour{
	
	private Animator myAnim;
	private AnimatorStateInfo stateInfo;
	private Transform _mainCamera;
	private float _cameraZ;
	/// <summary>
	/// Each camera step is 0.0374 * deltaTime * this value, which is about 1.12 units per second,
	/// or about 0.0187 per frame at 60 fps.
	/// </summary>
	private int _cameraMoveSpeed=30;
	private float _startCameraZ;
	
	/// <summary>
	/// 当前旋转的角度
	/// </summary>
	private float _curRation=180f;
	/// <summary>
	/// AnimInfoInit sets this to walk1 or mwalk1, and Update cross-fades to it once the turn clip
	/// has finished.
	/// </summary>
	private string _CrossFadeClip=string.Empty;
	
	public bool _startTowards;

	Vector3 focus = Vector3.up;

	void Start () {
		myAnim = GetComponent<Animator>();
		_mainCamera = GameObject.Find ("Main Camera").transform;
		_cameraZ= _mainCamera.transform.localPosition.z;
		_startCameraZ = _cameraZ;
		AnimInfoInit ();

	}

	/// <summary>
	/// Resets the camera to its starting Z and places the model at the entry point for the current
	/// _startTowards side; called again on every toggle, so _curRation starts again from 180 plus
	/// or minus 90.
	/// </summary>
	void AnimInfoInit(){
		_curRation = 180f;
		_cameraZ = _startCameraZ;
		Debug.Log (_cameraZ);
		_mainCamera.transform.localPosition = new Vector3 (0,1.2f,_cameraZ);
		Debug.Log ("init:::"+_startTowards);
		transform.GetComponent<Animator> ().enabled = true;

		if (_startTowards == false) {
			_curRation += 90;
			_CrossFadeClip="walk1";
			myAnim.SetBool("Towards", false);
			this.transform.localPosition = new Vector3 (2.7f, 0, 6.5f);
			this.transform.localEulerAngles = new Vector3 (0, 270, 0);
			Debug.Log("1111");
		} else {
			_curRation -= 90;
			_CrossFadeClip="mwalk1";
			myAnim.SetBool("Towards", true);
			this.transform.localPosition = new Vector3 (-2.7f, 0, 6.5f);
			this.transform.localEulerAngles = new Vector3 (0, 90, 0);
			
			Debug.Log("2222");
		}
	}

	// Update is called once per frame
	void Update () {
		if (myAnim)
		{
			stateInfo = myAnim.GetCurrentAnimatorStateInfo(0);

			if(stateInfo.IsName("Base Layer.ration90") && stateInfo.normalizedTime>1.0f
				|| stateInfo.IsName("Base Layer.mration90") && stateInfo.normalizedTime>1.0f
			){
				this.gameObject.SetActive(false);
				// After AnimInfoInit, _curRation is 270 or 90, and the current yaw is added to it
				// before wrapping by 360. For example, the false side gives 270 + 270 = 540, so
				// the yaw becomes 180. The sum stays in _curRation, so a later turn adds onto 540.
				_curRation = _curRation+this.transform.localEulerAngles.y;
				Debug.Log(_curRation);
				this.gameObject.transform.localEulerAngles = new Vector3(0, _curRation%360, 0);
				this.gameObject.SetActive(true);
				Debug.Log( "::: "+_CrossFadeClip);
				// Cross-fades on layer 0 with a 0.04 transition and a normalized time offset of
				// 1.0.
				myAnim.CrossFade(_CrossFadeClip, 0.04f,0,1.0f);
				_cameraZ -= 0.0374f*Time.deltaTime* _cameraMoveSpeed;
				_mainCamera.transform.localPosition = new Vector3 (0,1.2f,_cameraZ);
			}

			if(stateInfo.IsName("Base Layer.mwalk1") && myAnim.speed<=1){
				
				// Speed rises by 0.001 per frame while it is 1 or less, so a speed of exactly 1
				// stops after one step at 1.001.
				myAnim.speed +=0.001f;
			}

			if(stateInfo.IsName("Base Layer.walk1") || stateInfo.IsName("Base Layer.zouting")
				|| stateInfo.IsName("Base Layer.mwalk1") || stateInfo.IsName("Base Layer.mzouting")
			){
				_cameraZ -= 0.0374f*Time.deltaTime* _cameraMoveSpeed;
				_mainCamera.transform.localPosition = new Vector3 (0,1.2f,_cameraZ);
			}

			if(stateInfo.IsName("Base Layer.fwalk1") || stateInfo.IsName("Base Layer.mfwalk1")){
				_cameraZ += 0.0374f*Time.deltaTime * _cameraMoveSpeed;
				_mainCamera.transform.localPosition = new Vector3 (0,1.2f,_cameraZ);
			}

			if(stateInfo.IsName("Base Layer.mfzhuan90") && stateInfo.normalizedTime>1.0f && _startTowards){
				this.transform.gameObject.SetActive(false);
				this.gameObject.transform.localEulerAngles = new Vector3(0, 90+this.transform.localEulerAngles.y, 0);
				this.transform.gameObject.SetActive(true);
				myAnim.CrossFade("walk3", 0.2f,0,1.0f);
			}


		}
	}
	void OnGUI(){
		if (GUI.Button (new Rect (20, 20, 200, 40), "人物T台出场切换")) {
			if(_startTowards==true){
				_startTowards = false;
				// AnimInfoInit re-enables the Animator before it sets Towards, and the flag is set
				// once more after that call returns.
				this.transform.GetComponent<Animator> ().enabled = false;
				Debug.Log ("::"+myAnim.GetBool ("Towards"));
				AnimInfoInit ();
				myAnim.SetBool ("Towards", false);
			} else {
				_startTowards = true;
				this.transform.GetComponent<Animator> ().enabled = false;
				Debug.Log ("-------"+myAnim.GetBool ("Towards"));
				AnimInfoInit ();
				myAnim.SetBool ("Towards", true);
			}
		}
	}
}
