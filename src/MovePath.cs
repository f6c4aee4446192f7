/*
 * Holds the eight move and look path arrays assigned in the scene, and exposes the last instance
 * to wake through Instance, from which CameraAnimationControl copies them in Start.
 */
using UnityEngine;

public class MovePath : MonoBehaviour {

	public static MovePath Instance;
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

	void Awake(){
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
