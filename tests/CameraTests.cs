/*
 * Fitting-room camera control is tested here: the A_Camera and A_CameraAdd commands that place or
 * tween the model and camera, posWindow which sets Move5's window size and touch strip, and touch
 * and mouse input that turn, zoom, pan and reset. Start fixes a 1080 by 1920 portrait screen
 * before building the scene, so pixel drags convert to known distances through Height and Aspect.
 * Placed checks a transform to within a millimetre and compares rotations as quaternions, so Euler
 * wrap-around does not matter.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	// Visible height at the start view: 2 · 4.5 · tan(15°); the pans are fractions of it.
	static readonly float Height = 2 * 4.5f * Mathf.Tan(15 * Mathf.Deg2Rad);
	/// <summary>
	/// Horizontal pans are the vertical fraction scaled by width over height.
	/// </summary>
	const float Aspect = 1080f / 1920f;

	static Transform Cam { get { return Camera.main.transform; } }
	static float Fov { get { return Camera.main.fieldOfView; } }

	static void Start()
	{
		// Set before Start so the scene is built with this size.
		UnityPlayer.SetScreenSize(1080, 1920);
		TestScene.Start();
	}

	static void Placed(Transform t, Vector3 position, Vector3 euler)
	{
		Assert.True(Vector3.Distance(position, t.position) < 1e-3f, t.name + " at " + t.position);
		// The absolute dot product treats q and -q as the same rotation, so -15 and 345 degrees
		// both pass.
		Assert.True(Mathf.Abs(Quaternion.Dot(Quaternion.Euler(euler), t.rotation)) > 0.99999f, t.name + " turned " + t.eulerAngles);
	}

	static void Fingers(params Touch[] touches)
	{
		UnityPlayer.SetTouches(touches);
		// One frame per call, so each touch list is seen for exactly one frame.
		TestScene.Frames(1);
	}

	static Touch T(float x, float y, TouchPhase phase, int finger = 0)
	{
		return new Touch { fingerId = finger, position = new Vector2(x, y), phase = phase };
	}

	static void Mouse(float x, float y, params int[] buttons)
	{
		// No buttons means all released, which ends a drag.
		UnityPlayer.SetMouse(new Vector2(x, y), buttons);
		TestScene.Frames(1);
	}

	[Fact]
	public void ACameraTweensTheModelOrTheCameraOverTheTime()
	{
		Start();
		// Type 1 moves the model: x 0.2 and a 90-degree turn, while the camera keeps its start
		// pose and only the field of view becomes 20, all at once.
		TestScene.Send("A_Camera", "1,0.2,0,0,0,90,0,20");
		Placed(TestScene.Human, new Vector3(0.2f, 0, 0), new Vector3(0, 90, 0));
		Placed(Cam, new Vector3(0, 0.85f, 4.5f), new Vector3(0, 180, 0));
		Assert.Equal(20, Fov, 3);

		// Type 0 with time 1 tweens the camera to (0.1, 1.2, 3) turned (5, 170, 0) at field of
		// view 40; by frame 15 the model is back at the origin while the field of view is still
		// between its ends.
		UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, "A_Camera", "0,0.1,1.2,3,5,170,0,40,1");
		TestScene.Frames(15);
		Placed(TestScene.Human, Vector3.zero, Vector3.zero);
		Assert.InRange(Fov, 20.5f, 39.5f);
		TestScene.Frames(20);
		Placed(Cam, new Vector3(0.1f, 1.2f, 3), new Vector3(5, 170, 0));
		Assert.Equal(40, Fov, 3);
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void ACameraAddPansZoomsAndTurnsTheCameraAtOnceOrInTwoPhases()
	{
		Start();
		// Arguments are type, x, y, field-of-view change, turn, time and mode: y 0.1 lowers the
		// camera by a tenth of the visible height, 5 widens 30 to 35, and the 90-degree turn
		// orbits it from (0, y, 4.5) to (4.5, y, 0) facing 270.
		ExternalFunction.instance.A_CameraAdd(0, 0, 0.1f, 5, 90, 0, 1);
		Placed(Cam, new Vector3(4.5f, 0.85f - 0.1f * Height, 0), new Vector3(0, 270, 0));
		Assert.Equal(35, Fov, 3);

		// mode 0 changes at once whatever the time
		Start();
		ExternalFunction.instance.A_CameraAdd(0, 0, 0.1f, 5, 90, 0.5f, 0);
		Placed(Cam, new Vector3(4.5f, 0.85f - 0.1f * Height, 0), new Vector3(0, 270, 0));

		Start();
		// Mode 2 runs two phases of the given time: after 0.5 s only the pan is done, and the turn
		// and zoom finish in the second.
		ExternalFunction.instance.A_CameraAdd(0, 0, 0.1f, 5, 90, 0.5f, 2);
		TestScene.Frames(4, 0.125f);
		Placed(Cam, new Vector3(0, 0.85f - 0.1f * Height, 4.5f), new Vector3(0, 180, 0));
		Assert.Equal(30, Fov, 3);
		TestScene.Frames(5, 0.125f);
		Placed(Cam, new Vector3(4.5f, 0.85f - 0.1f * Height, 0), new Vector3(0, 270, 0));
		Assert.Equal(35, Fov, 3);
	}

	[Fact]
	public void ACameraAddWithType1PansAndTurnsTheModelOverTheTime()
	{
		Start();
		// Type 1 moves the model instead: x 0.1 shifts it left by 0.1 × Height × Aspect and a turn
		// of 30 rotates it to -30; at 0.25 s of 0.5 s both are half done.
		ExternalFunction.instance.A_CameraAdd(1, 0.1f, 0, 5, 30, 0.5f, 1);
		TestScene.Frames(2, 0.125f);
		Placed(TestScene.Human, new Vector3(-0.05f * Height * Aspect, 0, 0), new Vector3(0, -15, 0));
		TestScene.Frames(3, 0.125f);
		Placed(TestScene.Human, new Vector3(-0.1f * Height * Aspect, 0, 0), new Vector3(0, -30, 0));
		Placed(Cam, new Vector3(0, 0.85f, 4.5f), new Vector3(0, 180, 0));
		Assert.Equal(35, Fov, 3);
	}

	[Fact]
	public void PosWindowSetsTheWindowAndTheStripWidthAndLogsABadString()
	{
		Start();
		// The text is window width, height and strip width.
		TestScene.Send("posWindow", "1080,1920,50");
		Assert.Equal(new Vector2(1080, 1920), Move5.Instance.windowSize);
		Assert.Equal(50, Move5.Instance.touchScope);

		// Cleared so only the two errors below are counted.
		UnityPlayer.Logs.Clear();
		// An unreadable height logs a format error and changes nothing; the next line, with no
		// third value, still sets the window size before logging an index error.
		TestScene.Send("posWindow", "720,x,60");
		TestScene.Send("posWindow", "720,1280");
		Assert.Equal(new Vector2(720, 1280), Move5.Instance.windowSize);
		Assert.Equal(50, Move5.Instance.touchScope);
		Assert.Equal(new[] { "Error: The input string 'x' was not in a correct format.", "Error: Index was outside the bounds of the array." }, TestScene.Errors());
	}

	[Fact]
	public void OneFingerTurnsZoomsOrPansByStripAndTwoFingersPinch()
	{
		Start();
		// A one-finger drag in the bottom band turns the model: 100 px to the left gives +40
		// degrees.
		Fingers(T(500, 100, TouchPhase.Began));
		Fingers(T(400, 100, TouchPhase.Moved));
		Fingers(T(400, 100, TouchPhase.Ended));
		Placed(TestScene.Human, Vector3.zero, new Vector3(0, 40, 0));

		// x 1050 is inside the right-hand strip, where dragging down 100 px widens the view by 10
		// degrees.
		Fingers(T(1050, 1000, TouchPhase.Began));
		Fingers(T(1050, 900, TouchPhase.Moved));
		Fingers(T(1050, 900, TouchPhase.Ended));
		Assert.Equal(40, Fov, 3);

		// A drag starting mid-screen pans: 100 px right moves the camera right by 100/1080 of the
		// visible height at 40 degrees, times Aspect.
		Fingers(T(540, 960, TouchPhase.Began));
		Fingers(T(640, 960, TouchPhase.Moved));
		Fingers(T(640, 960, TouchPhase.Ended));
		float height40 = 2 * 4.5f * Mathf.Tan(20 * Mathf.Deg2Rad);
		Placed(Cam, new Vector3(100f / 1080 * height40 * Aspect, 0.85f, 4.5f), new Vector3(0, 180, 0));

		// Spreading the fingers by 80 px narrows the view by 80 / (touchScope / 2) degrees.
		Fingers(T(400, 960, TouchPhase.Began));
		// The pinch gap is taken from the frame the second finger lands, 280 px, and grows to 360.
		Fingers(T(400, 960, TouchPhase.Stationary), T(680, 960, TouchPhase.Began, 1));
		Fingers(T(360, 960, TouchPhase.Moved), T(720, 960, TouchPhase.Moved, 1));
		Fingers(T(360, 960, TouchPhase.Ended), T(720, 960, TouchPhase.Ended, 1));
		Assert.Equal(38, Fov, 3);

		// The touch reset puts the camera higher and tilted, unlike the mouse's.
		Fingers(T(1050, 50, TouchPhase.Began));
		Placed(TestScene.Human, Vector3.zero, Vector3.zero);
		// Touching the bottom-right corner resets the model and puts the camera at (0, 1.2, 4.5)
		// tilted 3 degrees with 30 degrees of view.
		Placed(Cam, new Vector3(0, 1.2f, 4.5f), new Vector3(3, 180, 0));
		Assert.Equal(30, Fov);
	}

	[Fact]
	public void TheMouseTurnsZoomsPansAndResetsInTheCorner()
	{
		Start();
		// With button 1 held, a Mouse X of 2 turns the model by -10 degrees.
		UnityPlayer.SetAxis("Mouse X", 2);
		Mouse(540, 960, 1);
		Mouse(540, 960);
		Placed(TestScene.Human, Vector3.zero, new Vector3(0, -10, 0));

		// The wheel works against its sign: -0.1 widens 30 to 32 and +0.1 brings it back.
		UnityPlayer.SetAxis("Mouse ScrollWheel", -0.1f);
		Mouse(540, 960);
		Assert.Equal(32, Fov);
		UnityPlayer.SetAxis("Mouse ScrollWheel", 0.1f);
		Mouse(540, 960);
		Assert.Equal(30, Fov);

		// Dragging with button 0 pans: (100, 100) px move the camera right by 100/1080 × Height ×
		// Aspect and down by 100/1920 × Height.
		Mouse(540, 960, 0);
		Mouse(640, 1060, 0);
		Mouse(640, 1060);
		Placed(Cam, new Vector3(100f / 1080 * Height * Aspect, 0.85f - 100f / 1920 * Height, 4.5f), new Vector3(0, 180, 0));

		// A click in the bottom-right corner resets to the start view with no tilt, unlike the
		// touch reset.
		Mouse(1050, 50, 0);
		Mouse(1050, 50);
		Placed(TestScene.Human, Vector3.zero, Vector3.zero);
		Placed(Cam, new Vector3(0, 0.85f, 4.5f), new Vector3(0, 180, 0));
		Assert.Equal(30, Fov);
	}
}
