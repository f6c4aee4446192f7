/*
 * Moves the main camera through eight stages, each with a move path for its position and a look
 * path for its aim; Start copies these from MovePath.Instance. The stage only moves forward,
 * driven either by AnimationEvent strings of the form stage,seconds or by WalkEvent step counts.
 * Each advance starts an iTween value tween that takes percentage from 0 to 1 over that stage's
 * seconds, through SetPercentage. Update places the camera on the current move path at percentage.
 * LateUpdate places lookTarget on the look path and points the camera at the same point. While the
 * stage is 0, as after Reset, neither method moves the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CameraAnimationControl :MonoBehaviour
{	
	
	public Transform[] movePath1;
	public Transform[] lookPath1;
	public Transform[] movePath2;
	public Transform[] lookPath2;
	public Transform[] movePath3;
	public Transform[] lookPath3;
	public Transform[] movePath4;
	public Transform[] lookPath4;
	public Transform[] movePath5;
	public Transform[] lookPath5;
	public Transform[] movePath6;
	public Transform[] lookPath6;
	public Transform[] movePath7;
	public Transform[] lookPath7;
	public Transform[] movePath8;
	public Transform[] lookPath8;

	public Transform[] allMovePath;
	public Transform[] allLookPath;
	public GameObject lookTarget;
	public GameObject mainCamera;
	public float percentage;

	private int currStage;
	private int walkCount;
	public  bool isDrawGizmos = true; 
	private Vector3 pos;
	private Quaternion qua;
	private float time;

	public int CurrStage {
		set {
			// The stage only ever increases here; Reset sets currStage back to 0 itself.
			if(value>currStage){
				currStage = value;
				Debug.Log("currStage======================"+currStage +" Time==="+(Time.realtimeSinceStartup - time));
				time = Time.realtimeSinceStartup;
			}
		}

		get {
			return currStage;
		}
	}
	// Use this for initialization
	void Start ()
	{
		// MovePath sets Instance in its Awake, and Unity runs that Awake before the Start methods
		// of objects loaded with it.
		mainCamera = Camera.main.gameObject;
		movePath1 = MovePath.Instance.movePath1;
		lookPath1 = MovePath.Instance.lookPath1;
		movePath2 = MovePath.Instance.movePath2;
		lookPath2 = MovePath.Instance.lookPath2;
		movePath3 = MovePath.Instance.movePath3;
		lookPath3 = MovePath.Instance.lookPath3;
		movePath4 = MovePath.Instance.movePath4;
		lookPath4 = MovePath.Instance.lookPath4;
		movePath5 = MovePath.Instance.movePath5;
		lookPath5 = MovePath.Instance.lookPath5;
		movePath6 = MovePath.Instance.movePath6;
		lookPath6 = MovePath.Instance.lookPath6;
		movePath7 = MovePath.Instance.movePath7;
		lookPath7 = MovePath.Instance.lookPath7;
		movePath8 = MovePath.Instance.movePath8;
		lookPath8= MovePath.Instance.lookPath8;
		// In this class, the joined arrays are used only by OnDrawGizmos.
		List<Transform> moves = new List<Transform>();
		moves.AddRange(movePath1);
		moves.AddRange(movePath2);
		moves.AddRange(movePath3);
		moves.AddRange(movePath4);
		moves.AddRange(movePath5);
		moves.AddRange(movePath6);
		moves.AddRange(movePath7);
		moves.AddRange(movePath8);
		allMovePath = moves.ToArray();
		moves.Clear();
		
		moves.AddRange(lookPath1);
		moves.AddRange(lookPath2);
		moves.AddRange(lookPath3);
		moves.AddRange(lookPath4);
		moves.AddRange(lookPath5);
		moves.AddRange(lookPath6);
		moves.AddRange(lookPath7);
		moves.AddRange(lookPath8);		
		allLookPath = moves.ToArray();
		moves.Clear();
		moves=null;
		lookTarget = GameObject.Find("LookTarget");

	}

	public void Reset(){
		currStage = 0;
		walkCount = 0;
		percentage = 0;
	}

	// Update is called once per frame
	void Update ()
	{	
		if(mainCamera!=null && CurrStage > 0){
			iTween.PutOnPath(mainCamera ,GetMovePath(),percentage);
		}
	}

	void LateUpdate(){
		if(mainCamera!=null && currStage > 0){
			iTween.PutOnPath(lookTarget,GetLookPath(),percentage);
			mainCamera.transform.LookAt(iTween.PointOnPath(GetLookPath(),percentage));
		}
	}

	void AnimationEvent(string value){
		Debug.Log("AnimationEvent======="+value);
		string[] str = value.Split(',');
		// For example, "3,4.4" gives stage 3 and a 4.4-second slide. A stage at or below the
		// current one is ignored, and a missing or non-numeric second field throws.
		int stage = int.Parse(str[0]);
		if(stage<=CurrStage){
			return;
		}
		CurrStage = stage;
		float t = float.Parse(str[1]);
		ProcessEvent(t);
	}

	void WalkEvent(string value){
		walkCount ++;
		Debug.Log("WalkEvent======="+walkCount);
		// Thresholds are checked from highest to lowest: 3 steps give stage 2, 6 give 3, 12 give 7
		// and 16 give 8. Each one fires once, because the stage check fails afterwards. WalkEvent
		// never selects stages 4 to 6.
		if(walkCount>=16){
			 if(CurrStage < 8){
				CurrStage = 8;
				SetPositionAndRotation(currStage);
				ProcessEvent(5.5f);
			}
		}else if(walkCount>=12){
			 if(CurrStage < 7){
				CurrStage = 7;
				SetPositionAndRotation(currStage);
				ProcessEvent(4.5f);
			}
		}else if(walkCount>=6){
			if(CurrStage < 3){
				CurrStage = 3;
				SetPositionAndRotation(currStage);
				ProcessEvent(4.4f);
			}
		}else if(walkCount>=3){
			 if(CurrStage < 2){
				CurrStage = 2;
				SetPositionAndRotation(currStage);
				ProcessEvent(2.8f);
			}
		}
	}

	void ProcessEvent(float stageTime){
		SlidePercentage(stageTime);
	}

	/// <summary>
	/// Resetting percentage makes the new path start at its first point. Because Skip returns
	/// false, the camera jumps to that point and faces the first look point.
	/// </summary>
	void SetPositionAndRotation(int stage){
		percentage = 0;
		if(!Skip(stage)){
			mainCamera.transform.position = GetMovePath(stage)[0].position;
			mainCamera.transform.LookAt(GetLookPath(stage)[0]);
		}else{
			pos = GetMovePath(stage)[0].position;
			Vector3 lookPos = GetLookPath(stage)[0].position;
			qua = Quaternion.LookRotation(lookPos - mainCamera.transform.position);
		}
	}

	bool Skip(int stage){
		return false;
	}

	void SlidePercentage(float stageTime){
		if(mainCamera!=null){
			// Stopping this object's tweens first means an earlier stage's tween no longer calls
			// SetPercentage.
			iTween.Stop(this.gameObject);
			iTween.ValueTo(this.gameObject,iTween.Hash("from",0f,"to",1f,"time",stageTime,"easetype",GetEaseType(),"onupdate","SetPercentage"));
		}
	}

	/// <summary>
	/// The empty switch leaves the result at easeOutSine for every stage.
	/// </summary>
	iTween.EaseType GetEaseType(){
		iTween.EaseType type = iTween.EaseType.easeOutSine;//Sine
		switch(CurrStage){
		}
		type = iTween.EaseType.easeOutSine;
		return  type;
	}

	/// <summary>
	/// A stage of -1 means the current stage. A stage of 0, or any value outside 1..8, falls back
	/// to path 1.
	/// </summary>
	Transform[] GetMovePath(int stage = -1){
		if(stage == -1){
			stage = CurrStage;
		}
		Transform[] path = null;
		switch(stage){
		case 1:
			path = movePath1;
			break;
		case 2:
			path = movePath2;
			break;
		case 3:
			path = movePath3;
			break;
		case 4:
			path = movePath4;
			break;
		case 5:
			path = movePath5;
			break;
		case 6:
			path = movePath6;
			break;
		case 7:
			path = movePath7;
			break;
		case 8:
			path = movePath8;
			break;
		default:
			path = movePath1;
			break;
		}
		return path;
	}

	Transform[] GetLookPath(int stage = -1){
		if(stage == -1){
			stage = CurrStage;
		}
		Transform[] path = null;
		switch(stage){
		case 1:
			path = lookPath1;
			break;
		case 2:
			path = lookPath2;
			break;
		case 3:
			path = lookPath3;
			break;
		case 4:
			path = lookPath4;
			break;
		case 5:
			path = lookPath5;
			break;
		case 6:
			path = lookPath6;
			break;
		case 7:
			path = lookPath7;
			break;
		case 8:
			path = lookPath8;
			break;
		default:
			path = lookPath1;
			break;
		}
		return path;
	}

	void SetPercentage(float p){
		percentage = p;
	}
	
	void OnDrawGizmos(){
		if(isDrawGizmos)
		{
		  iTween.DrawPath(allMovePath,Color.magenta);
		  iTween.DrawPath(allLookPath,Color.cyan);
		}
	    Gizmos.color = Color.red;
	    Gizmos.DrawLine(Camera.main.transform.position,lookTarget.transform.position);
	}

}
