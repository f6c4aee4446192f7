/*
 * Moves the main camera along a path through the patchs transforms after CameraStart is called,
 * and records new path points every half second while isRunning is set. Start sorts patchs by the
 * number after the first five characters of each name and caches their positions. Update turns
 * elapsed time into a 0..1 fraction of time seconds for iTween.PutOnPath, and into the index of
 * the nearest point. LateUpdate aims the camera at lookPatchs[1] once that index reaches 8, and at
 * lookPatchs[0] before that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraAnim : MonoBehaviour {
	public float time = 31f; 
	public Transform cameraTrans;
	public bool isRunning;
	public float Speed = 0.5f; //转动速度
	private Quaternion targetQuan = Quaternion.identity;    //目标角度
	public float smoothTime = 0.3f;
	private float yVelocity = 0.0f;
	public List<Transform> patchs;
	public List<Transform> lookPatchs;

	List<Vector3> vectors;

	int number;
	float timer;
	private bool isStart = false;
	private int index;
	private int currIndex;

	void Start () {
		patchs.Sort((Transform a, Transform b) => {
			// Substring(5) matches names like Point12, which InitPath creates. A shorter name
			// throws, and so does a tail that is not a number.
			string aName = a.name.Substring(5);
			string bName = b.name.Substring(5);
			return int.Parse(aName).CompareTo(int.Parse(bName));
		});
		vectors = new List<Vector3>();
		foreach(var item in patchs){
			vectors.Add(item.position);
		}
		StartCoroutine(InitPath());

	}

	public void CameraStart(){
		Animator AnimTaiZ = GameObject.Find("ContainerAll").transform.Find("GameObject/Tjingtou_721_407").GetComponent<Animator>();

		AnimTaiZ.enabled=true;
		isStart = true;


	}
	
	// Update is called once per frame
	void Update () {
		if (isStart) {
			timer += Time.deltaTime;
			if (timer >= time) {
				isStart = false;
				timer = 0;
				return;
			}
			float percent = timer / time;

			iTween.PutOnPath (Camera.main.gameObject, vectors.ToArray (), percent);
			// For example, 10 points at 15.5 of 31 seconds give percent 0.5 and index 5.
			index = Mathf.RoundToInt (percent * patchs.Count);
			index = Mathf.Clamp (index, 0, patchs.Count - 1);

		}

	}

	void LateUpdate(){
		if (index >= 8) {
			Camera.main.transform.LookAt (lookPatchs[1].position);
		}
		else if (index >= 0) {
			Camera.main.transform.LookAt (lookPatchs[0].position);
		}

	}

	void OnDrawGizmos(){

		Gizmos.color = new Color (152 / 255.0f, 245 / 255.0f,255 / 255.0f);
		for (int i = 0; i < patchs.Count - 1; i++) {
			Gizmos.DrawWireSphere (patchs[i].position, 0.2f);
			Gizmos.DrawLine (patchs [i].position, patchs [i + 1].position);

		}
		Gizmos.DrawWireSphere (patchs[patchs.Count - 1].position, 0.2f);
	}

	IEnumerator InitPath(){
		while (true) {
			yield return new WaitForSeconds (0.5f);
			if (isRunning) {
				var go = new GameObject ();
				go.name = "Point" + number++;
				go.transform.parent = transform;
				go.transform.position = cameraTrans.position;
				go.transform.rotation = cameraTrans.rotation;
				go.transform.localScale = Vector3.one;
			}
		}
	}
}
