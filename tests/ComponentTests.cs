/*
 * Scene components other than the fitting room are each tested in a minimal scene: Make builds the
 * named objects a component needs, and the test then drives it with simulated touches, clicks,
 * SendMessage calls and whole frames. The components cover animator-driven walks and turns,
 * idle-pose cycling, shoe heel angles, recorded and scripted camera paths, eye blinking and the
 * Move touch controllers. Touch helpers send each phase in its own frame, so begin, move and end
 * are seen separately, and most waits advance 0.1 s per frame so expected positions can be worked
 * out in tenths of a second.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Scene components outside the fitting-room scene, each in the small scene it needs.
public class ComponentTests
{
	/// <summary>
	/// A fixed 0.1 s per frame makes timed values below whole multiples of a tenth of a second.
	/// </summary>
	static void Frames(int count) { TestScene.Frames(count, 0.1f); }

	static Touch T(float x, float y, TouchPhase phase, int id = 0)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}

	static void Touches(params Touch[] touches)
	{
		UnityPlayer.SetTouches(touches);
		Frames(1);
	}

	/// <summary>
	/// Mouse X is set just before the move frame; the Move, Move1 and Move2 turn tests pass 2 here
	/// and expect a 10-degree turn.
	/// </summary>
	static void Drag(float x0, float y0, float x1, float y1, float mouseX = 0)
	{
		Touches(T(x0, y0, TouchPhase.Began));
		UnityPlayer.SetAxis("Mouse X", mouseX);
		Touches(T(x1, y1, TouchPhase.Moved));
		Touches(T(x1, y1, TouchPhase.Ended));
	}

	// Two fingers start at x 300 and 500 (y 500) and move to a1 and b1 at height y1.
	static void Pinch(float a1, float b1, float y1 = 500)
	{
		Touches(T(300, 500, TouchPhase.Began), T(500, 500, TouchPhase.Began, 1));
		Touches(T(a1, y1, TouchPhase.Moved), T(b1, y1, TouchPhase.Moved, 1));
		Touches(T(a1, y1, TouchPhase.Ended), T(b1, y1, TouchPhase.Ended, 1));
	}

	// As Pinch, but the second finger lands a frame after the first.
	static void LatePinch(float a0, float b0, float a1, float b1)
	{
		Touches(T(a0, 500, TouchPhase.Began));
		Touches(T(a0, 500, TouchPhase.Stationary), T(b0, 500, TouchPhase.Began, 1));
		Touches(T(a1, 500, TouchPhase.Moved), T(b1, 500, TouchPhase.Moved, 1));
		Touches(T(a1, 500, TouchPhase.Ended), T(b1, 500, TouchPhase.Ended, 1));
	}

	// The object at that path, made where missing.
	static GameObject Make(string path, Vector3 position = default(Vector3))
	{
		// Walks the path one name at a time: the first is searched in the whole scene with
		// GameObject.Find, later ones only among the children of the object found so far; any
		// missing one is created under its parent.
		Transform t = null;
		foreach (string name in path.Split('/'))
		{
			Transform next = t == null ? GameObject.Find(name)?.transform : t.Find(name);
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.parent = t;
			}
			t = next;
		}
		// The position is set even when the object already existed, so calling Make on it without
		// a position moves it to the origin.
		t.position = position;
		return t.gameObject;
	}

	static Camera MainCamera()
	{
		GameObject go = Make("Main Camera");
		// Tagged so Camera.main returns it.
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	static Transform[] Path(params Vector3[] points)
	{
		// Each point is a new object at that position carrying a MovePoint.
		return Array.ConvertAll(points, p => { GameObject go = new GameObject("point"); go.transform.position = p; go.AddComponent<MovePoint>(); return go.transform; });
	}

	static void Send(GameObject go, string method, int times)
	{
		// SendMessage with no argument, repeated so counted events can be sent in one call.
		for (int i = 0; i < times; i++) go.SendMessage(method);
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
	}

	static void LooksAt(Transform t, Vector3 point)
	{
		Assert.True(Vector3.Angle(t.forward, point - t.position) < 0.1f, t.name + " does not look at " + point);
	}

	static bool InState(Animator anim, string state) { return anim.GetCurrentAnimatorStateInfo(0).IsName(state); }

	[Fact]
	public void AnimatorByOnlyObjectEntersWalksTheCameraTurnsAndSwitchesSides()
	{
		UnityPlayer.Reset();
		Transform cam = Make("Main Camera", new Vector3(0, 1, 4.5f)).transform;
		GameObject model = Make("model");
		Animator anim = model.AddComponent<Animator>();
		model.AddComponent<AnimatorByOnlyObject>();
		Frames(1);
		// After the first frame the model stands at (2.7, 0, 6.5) turned to 270 with Towards
		// false.
		Near(new Vector3(2.7f, 0, 6.5f), model.transform.localPosition);
		Assert.Equal(270, model.transform.localEulerAngles.y, 2);
		Assert.False(anim.GetBool("Towards"));
		anim.Play("walk1");
		// While walk1 plays, ten frames move the camera 0.1122 each towards the model and hold its
		// height at 1.2.
		Frames(10);
		Near(new Vector3(0, 1.2f, 4.5f - 10 * 0.1122f), cam.localPosition);

		// a toggle before any turn: the other side's turn still ends at 180
		UnityPlayer.Click(new Vector2(100, 40));
		// The click at (100, 40) switches sides: x is mirrored to -2.7, the turn becomes 90,
		// Towards is set and the camera goes back to z 4.5.
		Frames(1);
		Near(new Vector3(-2.7f, 0, 6.5f), model.transform.localPosition);
		Assert.Equal(90, model.transform.localEulerAngles.y, 2);
		Assert.True(anim.GetBool("Towards"));
		Near(new Vector3(0, 1.2f, 4.5f), cam.localPosition);
		// Playing mration90 from 1.5 puts it past its end, so the turn completes at 180 and mwalk1
		// follows.
		anim.Play("mration90", 0, 1.5f);
		Frames(1);
		Assert.Equal(180, model.transform.localEulerAngles.y, 2);
		Assert.True(InState(anim, "Base Layer.mwalk1"));

		// A second click returns to the first side at 270; finishing ration90 leads into walk1 and
		// the camera takes one step.
		UnityPlayer.Click(new Vector2(100, 40));
		Frames(1);
		Assert.Equal(270, model.transform.localEulerAngles.y, 2);
		anim.Play("ration90", 0, 1.5f);
		Frames(1);
		Assert.Equal(180, model.transform.localEulerAngles.y, 2);
		Assert.True(InState(anim, "Base Layer.walk1"));
		Near(new Vector3(0, 1.2f, 4.5f - 0.1122f), cam.localPosition);
	}

	[Fact]
	public void AnimatorTtaiOneZLiftsForTheShoeAndTurnsAfterTheCountedSteps()
	{
		UnityPlayer.Reset();
		GameObject model = Make("model");
		Animator anim = model.AddComponent<Animator>();
		// The shoe's material name holds the values the model reads; the asserts below expect a
		// heel angle of 30.
		Make("model/Shoe").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "d5_01_30_5" };
		model.AddComponent<AnimatorTtaiOneZ>();
		Frames(1);
		// (sin(30°) * 10 + 5) * 0.01
		Near(new Vector3(-2.7f, 0.1f, 0), model.transform.localPosition, 1e-4f);
		Assert.Equal(90, model.transform.localEulerAngles.y, 2);
		Assert.Equal(30, anim.GetInteger("shoeAngle"));

		// Finished from time 1, Lzhuan_90 ends the turn at 0 and leads into Lwalk1.
		anim.Play("Lzhuan_90", 0, 1);
		Frames(1);
		Assert.Equal(0, model.transform.localEulerAngles.y, 2);
		Assert.True(InState(anim, "Lwalk1"));
		// Eight CountTimes are not enough; the ninth sets walk_zouting.
		Send(model, "CountTimes", 8);
		Frames(1);
		Assert.False(anim.GetBool("walk_zouting"));
		Send(model, "CountTimes", 1);
		Frames(1);
		Assert.True(anim.GetBool("walk_zouting"));
		anim.Play("Lfwalk1");
		// In Lfwalk1 seven more calls leave walk_zhuan90 false and the eighth sets it; the
		// finished Lfzhuan90 then turns the model to 90 and reaches end.
		Send(model, "CountTimes", 7);
		Frames(1);
		Assert.False(anim.GetBool("walk_zhuan90"));
		Send(model, "CountTimes", 1);
		Frames(1);
		Assert.True(anim.GetBool("walk_zhuan90"));
		anim.Play("Lfzhuan90", 0, 1);
		Frames(1);
		Assert.Equal(90, model.transform.localEulerAngles.y, 2);
		Assert.True(InState(anim, "end"));
	}

	[Theory]
	[InlineData(typeof(TestAnim))]
	[InlineData(typeof(TestAnim1))]
	public void TestAnimLiftsWalksTurnsAndEndsInTheDefaultPose(Type script)
	{
		TestScene.Start();
		TestScene.Send("S_Model", "d5_01_30_5_1");
		// ContainerAll, the camera object under it and Canvas/Button are made by name; the camera
		// Animator is disabled and the button hidden so the asserts can show the script switching
		// them on.
		Animator lift = Make("ContainerAll").AddComponent<Animator>();
		Animator cameraAnim = Make("ContainerAll/GameObject/Tjingtou_721_407").AddComponent<Animator>();
		cameraAnim.enabled = false;
		GameObject button = Make("Canvas/Button");
		button.SetActive(false);
		GameObject human = TestScene.Human.gameObject;
		Animator anim = human.GetComponent<Animator>();
		human.AddComponent(script);
		// Entering Container.Lift sets Lift, and shoeAngle 30 comes from the shoe loaded above.
		lift.Play("Container.Lift");
		TestScene.Frames(1);
		Assert.True(lift.GetBool("Lift"));
		Assert.Equal(30, anim.GetInteger("shoeAngle"));
		// Thirty-five frames later the camera Animator is enabled, the button shown and LifePose
		// set.
		TestScene.Frames(35);
		Assert.True(cameraAnim.enabled);
		Assert.True(button.activeSelf);
		Assert.True(anim.GetBool("LifePose"));

		anim.Play("Lwalk1");
		// Here the eighth CountTimes sets walk_zouting.
		Send(human, "CountTimes", 7);
		TestScene.Frames(1);
		Assert.False(anim.GetBool("walk_zouting"));
		Send(human, "CountTimes", 1);
		TestScene.Frames(1);
		Assert.True(anim.GetBool("walk_zouting"));
		// Starting Lzhuan180 at 0.98 lets it finish in one frame, turning the model to 180 and
		// moving on to Lfwalk1.
		anim.Play("Lzhuan180", 0, 0.98f);
		TestScene.Frames(1);
		Assert.Equal(180, human.transform.localEulerAngles.y, 2);
		Assert.True(InState(anim, "Lfwalk1"));
		Send(human, "CountTimes", 8);
		TestScene.Frames(1);
		Assert.True(anim.GetBool("walk_zhuan90"));

		// Cleared so the assert shows that reaching end sets a1; end also clears Lift on the
		// container.
		anim.ResetTrigger("a1");
		anim.Play("end", 0, 1);
		TestScene.Frames(1);
		Assert.False(lift.GetBool("Lift"));
		Assert.True(anim.GetBool("a1"));
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void StandbyPoseCyclesTheIdlePoseOnEachTap()
	{
		UnityPlayer.Reset();
		GameObject model = Make("model");
		Animator anim = model.AddComponent<Animator>();
		model.AddComponent<StandbyPose>();
		// Each tap steps daijiPlay: 2, 3, 4, then back to 1 and on to 2.
		foreach (int pose in new[] { 2, 3, 4, 1, 2 })
		{
			Touches(T(500, 500, TouchPhase.Began));
			Assert.Equal(pose, anim.GetInteger("daijiPlay"));
		}
	}

	[Fact]
	public void StaticPoseShowPlayAngleReadsTheHeelAngleOfTheWornShoes()
	{
		TestScene.Start();
		Animator anim = TestScene.Human.GetComponent<Animator>();
		anim.SetInteger("shoeAngle", 7);
		// With no shoe worn, PlayAngle writes 0 over the 7 set above.
		StaticPoseShow.poseShow.PlayAngle();
		Assert.Equal(0, anim.GetInteger("shoeAngle"));
		TestScene.Send("S_Model", "d5_01_30_5_1");
		StaticPoseShow.poseShow.PlayAngle();
		Assert.Equal(30, anim.GetInteger("shoeAngle"));
	}

	[Fact]
	public void CameraAnimRecordsPointsAndMovesTheCameraAlongTheSortedPath()
	{
		UnityPlayer.Reset();
		Camera cam = MainCamera();
		Animator stage = Make("ContainerAll/GameObject/Tjingtou_721_407").AddComponent<Animator>();
		stage.enabled = false;
		Transform recorder = Make("recorder", new Vector3(1, 2, 3)).transform;
		recorder.eulerAngles = new Vector3(0, 90, 0);
		GameObject go = Make("CameraAnim");
		CameraAnim path = go.AddComponent<CameraAnim>();
		// With isRunning set, the component records camera points instead of playing them.
		path.time = 2;
		path.cameraTrans = recorder;
		path.isRunning = true;
		path.patchs = new List<Transform>();
		// The points are added out of order; the path below follows them sorted by the number in
		// their names, 0 to 9 along x.
		foreach (int n in new[] { 3, 0, 7, 1, 9, 4, 2, 8, 5, 6 }) path.patchs.Add(Make("Point" + n, new Vector3(n, 0, 0)).transform);
		path.lookPatchs = new List<Transform> { Make("look0", new Vector3(0, 0, 10)).transform, Make("look1", new Vector3(0, 0, -10)).transform };
		// After 12 frames of recording, two children exist under the CameraAnim object, the second
		// named Point1 and placed at the recorder.
		Frames(12);
		Assert.Equal(2, go.transform.childCount);
		Assert.Equal("Point1", go.transform.GetChild(1).name);
		Near(recorder.position, go.transform.GetChild(1).position);

		path.isRunning = false;
		// CameraStart also enables the stage Animator.
		path.CameraStart();
		Assert.True(stage.enabled);
		Frames(4);
		// The play runs over time 2 s along x 0 to 9: at 0.4 s the camera is at 0.4 / 2 × 9 = 1.8,
		// looking at look0.
		Near(new Vector3(1.8f, 0, 0), cam.transform.position);
		LooksAt(cam.transform, new Vector3(0, 0, 10));
		Frames(12);
		// At 1.6 s it is at 1.6 / 2 × 9 = 7.2 and now looks at look1.
		Near(new Vector3(7.2f, 0, 0), cam.transform.position);
		LooksAt(cam.transform, new Vector3(0, 0, -10));
	}

	// MovePath holds the paths (MovePoint only marks a point in the editor).
	[Fact]
	public void CameraAnimationControlRunsTheStagesOnMovePathsPaths()
	{
		UnityPlayer.Reset();
		Camera cam = MainCamera();
		Transform lookTarget = Make("LookTarget").transform;
		MovePath paths = Make("Paths").AddComponent<MovePath>();
		// Every Transform[] field starts empty so the paths left unset here are not null.
		foreach (FieldInfo f in typeof(MovePath).GetFields())
			if (f.FieldType == typeof(Transform[])) f.SetValue(paths, new Transform[0]);
		paths.movePath1 = Path(new Vector3(0, 1, 5), new Vector3(2, 1, 5));
		paths.lookPath1 = Path(new Vector3(0, 1, 0), new Vector3(2, 1, 0));
		paths.movePath2 = Path(new Vector3(5, 1, 5), new Vector3(7, 1, 5));
		paths.lookPath2 = Path(new Vector3(5, 1, 0), new Vector3(7, 1, 0));
		GameObject go = Make("Director");
		CameraAnimationControl control = go.AddComponent<CameraAnimationControl>();
		Frames(1);

		// "1,1" starts stage 1; after 0.5 s percentage is sin(π/4), about 0.707, a sine ease
		// rather than a straight line.
		go.SendMessage("AnimationEvent", "1,1");
		Frames(5);
		Assert.Equal(Mathf.Sin(Mathf.PI / 4), control.percentage, 3);
		Frames(7);
		Near(new Vector3(2, 1, 5), cam.transform.position);
		Near(new Vector3(2, 1, 0), lookTarget.position);
		LooksAt(cam.transform, new Vector3(2, 1, 0));
		// Once stage 1 has ended, a repeated "1,1" and two WalkEvents leave the stage and its full
		// progress as they are.
		go.SendMessage("AnimationEvent", "1,1");
		Send(go, "WalkEvent", 2);
		Frames(1);
		Assert.Equal(1, control.CurrStage);
		Assert.Equal(1, control.percentage);

		// The third WalkEvent starts stage 2 and puts the camera at once at the start of
		// movePath2.
		Send(go, "WalkEvent", 1);
		Assert.Equal(2, control.CurrStage);
		Near(new Vector3(5, 1, 5), cam.transform.position);
		Frames(30);
		Near(new Vector3(7, 1, 5), cam.transform.position);
		LooksAt(cam.transform, new Vector3(7, 1, 0));

		// After Reset the same "1,1" starts stage 1 again.
		control.Reset();
		go.SendMessage("AnimationEvent", "1,1");
		Assert.Equal(1, control.CurrStage);
	}

	[Fact]
	public void BoneControllerOfAnimBlinksBothBonesThenPausesUntilFiveSeconds()
	{
		UnityPlayer.Reset();
		Transform left = Make("H3318").transform, right = Make("H3328").transform;
		// These start angles of 10 and 20 are the rest pose the blink swings away from and back
		// to.
		left.localEulerAngles = new Vector3(0, 10, 0);
		right.localEulerAngles = new Vector3(0, 20, 0);
		Make("eyes").AddComponent<BoneControllerOfAnim>();
		float maxLeft = 0, maxRight = 0;
		for (int i = 0; i < 100; i++)
		{
			TestScene.Frames(1);
			maxLeft = Math.Max(maxLeft, left.localEulerAngles.y);
			maxRight = Math.Max(maxRight, right.localEulerAngles.y);
		}
		// Over 100 frames both bones swing 13 degrees above their rest angle, 10 to 23 and 20 to
		// 33.
		Assert.Equal(23f, maxLeft, 1);
		Assert.Equal(33f, maxRight, 1);
		Assert.InRange(left.localEulerAngles.y, 9.7f, 10.01f);
		// Back near rest, the bones hold still for 48 frames and start moving again within 5 more.
		float rest = left.localEulerAngles.y;
		TestScene.Frames(48);
		Assert.Equal(rest, left.localEulerAngles.y, 3);
		TestScene.Frames(5);
		Assert.True(left.localEulerAngles.y > 10.5f && right.localEulerAngles.y > 20.5f);
	}

	[Fact]
	public void MoveTurnsWithOneFingerAndPinchesFromTheSavedState()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		Transform human = Make("humanObject").transform;
		Transform cam = Make("camera").AddComponent<Move>().transform;
		// the first pinch: the gap 200 to 400 halves the distance and the midpoint moves 100 px
		// right and up from the start height 1.5, so y is -(0.1 - 1.5)
		Pinch(250, 650, 600);
		Near(new Vector3(-0.05f, 1.4f, -2.5f), cam.position);
		// With Mouse X at 2 the one-finger drag turns the human by -10, to 350.
		Drag(500, 500, 600, 500, 2);
		Assert.Equal(350, human.localEulerAngles.y, 2);
		// This pinch keeps a 200 px gap throughout, so the camera stays put.
		Pinch(300, 500);
		Near(new Vector3(-0.05f, 1.4f, -2.5f), cam.position);
		// the gap 100 to 200 from the frame the second finger lands halves the distance again
		LatePinch(400, 500, 350, 550);
		Near(new Vector3(-0.05f, 1.4f, -1.25f), cam.position);
	}

	[Fact]
	public void Move1TurnsZoomsOrPansByWhereTheTouchBegan()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		Transform human = Make("humanObject").transform;
		Transform cam = Make("camera").AddComponent<Move1>().transform;
		// At the bottom edge with Mouse X 2 the drag turns the human +10, the opposite way to
		// Move.
		Drag(500, 50, 600, 50, 2);
		Assert.Equal(10, human.localEulerAngles.y, 2);
		Drag(900, 200, 900, 700);
		Near(new Vector3(0, 1.5f, -2.5f), cam.position);
		// the pan follows the finger on both axes, scaled by 2.5 / 3.2
		Drag(500, 500, 340, 660);
		// 160 px / 1000 × 2.5 / 3.2 = 0.125: the finger moves left and up, the camera right and
		// down.
		Near(new Vector3(0.125f, 1.375f, -2.5f), cam.position);
	}

	[Fact]
	public void Move2TurnsAndZoomsFromTheSavedZoom()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		Transform human = Make("humanObject").transform;
		Transform cam = Make("camera").AddComponent<Move2>().transform;
		Frames(1);
		// After one frame the camera stands at (0, 1.5, -5).
		Near(new Vector3(0, 1.5f, -5), cam.position);
		Drag(500, 500, 600, 500, 2);
		Assert.Equal(350, human.localEulerAngles.y, 2);
		Pinch(200, 600);
		// Widening the gap from 200 to 400 px halves the distance to 2.5.
		Near(new Vector3(-0.025f, 1.5f, -2.5f), cam.position);
		// closing the fingers from 200 to 150 px after the lift moves the camera away
		Pinch(325, 475);
		// 2.5 × 200 / 150 = 10/3.
		Assert.Equal(-10f / 3, cam.position.z, 3);
		LatePinch(400, 500, 350, 550);
		// The gap 100 to 200, taken from the late finger's landing, halves 10/3 to 5/3.
		Assert.Equal(-5f / 3, cam.position.z, 3);
	}

	[Fact]
	public void Move4TurnsZoomsPansAndAnswersTheCornerTaps()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		Transform human = Make("ContainerAll/human/humanObject").transform;
		Make("Cube");
		Camera cam = MainCamera();
		cam.fieldOfView = 30;
		cam.gameObject.AddComponent<Move4>();
		// A 100 px drag left along the bottom turns the human +40.
		Drag(500, 50, 400, 50);
		Assert.Equal(40, human.eulerAngles.y, 2);
		// On the right side, 50 px down widens the view by 5 degrees.
		Drag(900, 500, 900, 450);
		Assert.Equal(35, cam.fieldOfView, 3);
		// 100 px / 1000 * (4.5 / 3) * tan(35 * 3.14 / 720) * 10
		Drag(500, 500, 600, 500);
		Near(new Vector3(0.2308f, 1.2f, 4.5f), cam.transform.position);

		// Tapping the bottom-right corner resets the human's turn.
		Touches(T(950, 50, TouchPhase.Began));
		Assert.Equal(0, human.eulerAngles.y, 2);
		// Tapping the top-left corner resets the camera to (0, 1.2, 4.5) tilted 3 degrees with 30
		// degrees of view, and zoom still works afterwards.
		Touches(T(50, 950, TouchPhase.Began));
		Near(new Vector3(0, 1.2f, 4.5f), cam.transform.localPosition);
		Near(new Vector3(3, 180, 0), cam.transform.localEulerAngles);
		Assert.Equal(30, cam.fieldOfView);
		Drag(900, 500, 900, 450);
		Assert.Equal(35, cam.fieldOfView, 3);
		// The top-right corner makes the Android call cvsfullscreen.
		Touches(T(950, 950, TouchPhase.Began));
		Assert.Contains("cvsfullscreen", UnityPlayer.AndroidCalls);
	}
}
