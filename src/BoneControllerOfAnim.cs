/*
 * Swings two bones found by name, H3318 and H3328, back and forth around Y in a repeating cycle.
 * Awake records their starting yaw as the lower bounds and sets the upper bounds 13 degrees
 * higher. EyesAnimation raises both bones by 0.6 per call until either reaches its bound. It then
 * lowers both by 0.2 until either is back at its start, and at that point it sets loop. Update
 * then pauses the motion until more than 5 seconds have passed since firstTime.
 */
using UnityEngine;

public class BoneControllerOfAnim : MonoBehaviour {

	private Transform H3318;
	private Transform H3328;
	private float h3318Angle_y;
	private float h3328Angle_y;
	private float temp1;
	private float temp2;
	private bool plus = true;
	private float h3318max;
	private float h3328max;
	private float dempTime = 0.6f;

	private bool loop = false;


	private float firstTime;
	void Awake ()
	{
		H3318 = GameObject.Find("H3318").transform;
		H3328 = GameObject.Find("H3328").transform;

		h3318Angle_y = H3318.localEulerAngles.y%360;
		temp1 = h3318Angle_y;
		h3328Angle_y = H3328.localEulerAngles.y%360;
		temp2 = h3328Angle_y;
		Debug.Log (temp1 + "  :  " + temp2);
		h3318max = temp1 + 13;
		h3328max = temp2 + 13;
	}
	void EyesAnimation ()
	{
		if (plus) {
			if (h3318Angle_y == temp1 || h3318Angle_y < h3318max) {

				h3318Angle_y += 0.6f;
			} 
			if (h3328Angle_y == temp2 || h3328Angle_y < h3328max) {

				h3328Angle_y += 0.6f;
			} 
			if (h3318Angle_y >= h3318max || h3328Angle_y >= h3328max)//当左眼到达13度或者右眼到达13度时;
			{
				plus = false;

			}
			H3318.transform.localEulerAngles = new Vector3 (H3318.transform.localEulerAngles.x, h3318Angle_y, H3318.transform.localEulerAngles.z); 
			H3328.transform.localEulerAngles = new Vector3 (H3328.transform.localEulerAngles.x, h3328Angle_y, H3328.transform.localEulerAngles.z); 

		}
		if (!plus) {
			if (h3318Angle_y <= temp1 || h3328Angle_y <= temp2) {
				plus = true;
				loop = true;
			} else {
				h3318Angle_y -= 0.2f;
				h3328Angle_y -= 0.2f;
			}
			H3318.transform.localEulerAngles = new Vector3 (H3318.transform.localEulerAngles.x, h3318Angle_y, H3318.transform.localEulerAngles.z); 
			H3328.transform.localEulerAngles = new Vector3 (H3328.transform.localEulerAngles.x, h3328Angle_y, H3328.transform.localEulerAngles.z); 

		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (!loop) {
			EyesAnimation ();
		} else {
			// firstTime starts at 0, so the first pause ends once Time.time passes 5. After that,
			// each 5-second interval includes the time spent sweeping.
			if (Time.time - firstTime > 5) {
				firstTime = Time.time;
				loop = false;
			}
		}
	}
}
