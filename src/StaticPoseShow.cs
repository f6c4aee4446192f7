/*
 * Poses a model through its Animator and sets shoe-related parameters, and is reached through the
 * static poseShow set in Awake. playpose fires a trigger. One frame later a coroutine moves the
 * human root back to the origin, and after half a second another applies extra bone changes
 * through AnimationController.ac. PlayAngle reads a heel angle from the third underscore field of
 * the shoe mesh name that AvatarSys points to, and sends it as shoeAngle, with angles under 10
 * sent as 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaticPoseShow : MonoBehaviour {
	public static StaticPoseShow poseShow;
	private Animator animator;
	private AnimatorStateInfo stateInfo;
	string poseName = string.Empty;
	int poseID =0;
	float animTime = 0.5f;
	bool additionBone = false;
	Transform rootHuman;
	void Awake(){
		poseShow = this;
		rootHuman = GameObject.Find ("ContainerAll/human/humanObject").transform;
		animator = GetComponent <Animator>();
	}	
	
	void Start()
	{
	}

	public void PlayPose(string pname, float time = 0.5f)
	{
		animTime = time;
		playpose(pname);
	}

	public void PlayAngle1(){
		string modelName = AvatarSys.instance.GetSameLayerModelName ("d5");
		if (animator) {
			Transform trans_Shoe = string.IsNullOrEmpty (modelName) ? null : transform.Find (modelName);
			if (trans_Shoe != null && trans_Shoe.gameObject.activeSelf && !string.IsNullOrEmpty (modelName)) {
				AssetBundleController.assetController.AdjustShoes(modelName,false);
			} 
		}
	}

	public void PlayAngle()
	{
		if (animator) {
			string modelName = AvatarSys.instance.GetSameLayerModelName ("d5");
			if (!string.IsNullOrEmpty(modelName)) {
				Transform trans_Shoe = transform.Find (modelName);
				if (trans_Shoe != null ) {
					string n = trans_Shoe.GetComponent<SkinnedMeshRenderer> ().sharedMesh.name;
					int angle = int.Parse (n.Split ('_') [2]);
					if (angle < 10) {
						animator.SetInteger ("shoeAngle", 0);
					} else {
						animator.SetInteger ("shoeAngle", angle);
					}

					return;
				} 
			}
			animator.SetInteger ("shoeAngle", 0);
		}
	}

	public void SetAngle(string angle){
		int an = 0;
		int.TryParse (angle, out an);
		if (animator) {
			animator.enabled = true;
			// Text that does not parse leaves an at 0, and values under 5 are sent as 0: "3" gives
			// 0 and "12" gives 12.
			if (an < 5) {
				animator.SetInteger ("d", 0);
			} else {
				animator.SetInteger ("d", an);
			}
		}
	}

	public IEnumerator SetAngleIEnu(int angle){
		animator.enabled = true;
		if (angle < 10) {
			animator.SetInteger ("shoeAngle", 0);
		} else {
			animator.SetInteger ("shoeAngle", angle);
		}
		yield return new WaitForSeconds (0.5f);
		animator.enabled=false;
	}

	IEnumerator PlayPose1(string poseName)
	{
		if (animator) {
			animator.enabled = true;
			stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			// A zero-length cross-fade at offset 0 jumps to the pose's start. After 0.1 s the
			// Animator is disabled, and then the shoes and bones are adjusted.
			animator.CrossFade(poseName, 0, 0, 0);
		}
		yield return new WaitForSeconds(0.1f);
		animator.enabled = false;
		PlayAngle1();
		yield return StartCoroutine(AdditionBoneChange());

	}
	public void playpose(string poseName){		
		if (animator) {
			animator.enabled = true;
			stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			animator.SetTrigger(poseName);
			// Stopping by name before restarting keeps a single copy of each coroutine, so a
			// second pose in quick succession restarts the half-second wait. StopCoroutine with a
			// string stops only coroutines that were started with a string, as they are here.
			StopCoroutine("AdditionBoneChange");
			StopCoroutine("EnableAnimator");
			StartCoroutine("AdditionBoneChange");
			StartCoroutine("EnableAnimator");
		}


		
	}

	IEnumerator EnableAnimator(){
		yield return null;
		rootHuman.transform.position = Vector3.zero;
	}

	IEnumerator AdditionBoneChange(){
		yield return new WaitForSeconds (0.5f);
		AnimationController.ac.AdditionalBone(true);
		string c5Name = AvatarSys.instance.GetSameLayerModelName ("c5");
		AnimationController.ac.ChangD6Bone(true,c5Name);
	}
}
