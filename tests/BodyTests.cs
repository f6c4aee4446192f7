/*
 * Fitting-room scene behaviour is exercised here by sending string commands, either through
 * TestScene.Send or straight to FittingRoomScene.MainObject, and then reading back bone
 * transforms, Animator parameters, materials, the camera, device settings and logged errors. Most
 * tests first call TestScene.Start to build a fresh scene, so changes made by one test are not
 * seen by the next; the two CustomDic tests only call UnityPlayer.Reset. The small helpers at the
 * top find bones by name, the human's Animator and the main camera, and supply reflection flags
 * for private members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BodyTests
{
	static Transform Bone(string name) { return ScalingOfModel.GetTransformByName(name); }

	/// <summary>
	/// Combining Instance and Static lets one flag set reach both CustomDic's private list fields
	/// and TrousersContext's static instance field.
	/// </summary>
	const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Read on every access, so it follows the human of whichever scene TestScene.Start built last.
	/// </summary>
	static Animator Anim { get { return TestScene.Human.GetComponent<Animator>(); } }

	static Transform Cam { get { return Camera.main.transform; } }

	/// <summary>
	/// Unlike TestScene.Send, this posts through UnityPlayer.UnitySendMessage to the object named
	/// by FittingRoomScene.MainObject.
	/// </summary>
	static void Send(string method, string arg) { UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, method, arg); }

	[Fact]
	public void ScaleTurnAndMoveChangeTheBonesAndGetPosSetPosCarryThemToAFreshScene()
	{
		TestScene.Start();
		// Each transform command takes a JSON array of [bone name, x, y, z] rows; the asserts
		// below show F_Scale writes localScale, F_Roation localEulerAngles and F_Position
		// localPosition.
		TestScene.Send("F_Scale", "[[\"H1122\",1.2,1.1,1]]");
		TestScene.Send("F_Roation", "[[\"H1123\",0,0,20]]");
		TestScene.Send("F_Position", "[[\"H3\",0,0.5,0.1]]");
		Assert.Equal(new Vector3(1.2f, 1.1f, 1), Bone("H1122").localScale);
		Assert.Equal(new Vector3(0, 0, 20), Bone("H1123").localEulerAngles);
		Assert.Equal(new Vector3(0, 0.5f, 0.1f), Bone("H3").localPosition);
		string pos = ExternalFunction.instance.GetPos();

		// The second Start rebuilds the scene with default bones, as the next assert confirms, so
		// SetPos alone has to bring back all three changes.
		TestScene.Start();
		Assert.Equal(Vector3.one, Bone("H1122").localScale);
		ExternalFunction.instance.SetPos(pos);
		Assert.Equal(new Vector3(1.2f, 1.1f, 1), Bone("H1122").localScale);
		Assert.Equal(new Vector3(0, 0, 20), Bone("H1123").localEulerAngles);
		Assert.Equal(new Vector3(0, 0.5f, 0.1f), Bone("H3").localPosition);
		// The round trip must be exact: GetPos after SetPos gives the same string that was saved.
		Assert.Equal(pos, ExternalFunction.instance.GetPos());
	}

	[Fact]
	public void ATypeOtherThanOneAddsToTheCurrentTurnAndGetPosReportsTheSum()
	{
		TestScene.Start();
		TestScene.Send("F_Roation", "[[\"H1123\",0,0,20]]");
		// Called directly with type 0, the 10 degrees are added to the 20 already set, giving 30
		// on z.
		ExternalFunction.instance.F_Roation("[[\"H1123\",0,0,10]]", 0);
		Assert.Equal(new Vector3(0, 0, 30), Bone("H1123").localEulerAngles);
		// GetPos writes each value with one decimal place, so the summed turn appears as 30.0.
		Assert.Contains("[\"H1123\",0.0,0.0,30.0]", ExternalFunction.instance.GetPos());
		// Sent as a message, the command replaces the turn: z becomes 5, not 35.
		TestScene.Send("F_Roation", "[[\"H1123\",0,0,5]]");
		Assert.Equal(new Vector3(0, 0, 5), Bone("H1123").localEulerAngles);
	}

	[Fact]
	public void M_ColorColoursTheNamedPartAndABadStringChangesNothing()
	{
		TestScene.Start();
		// The text is part name, then red, green and blue as 0 to 255, then alpha as 0 to 1; 255,
		// 51 and 0 become 1, 0.2 and 0.
		TestScene.Send("M_Color", "head,255,51,0,0.5");
		Color c = TestScene.Human.Find("head").GetComponent<Renderer>().sharedMaterial.color;
		Assert.Equal(new Color(1, 0.2f, 0, 0.5f), c);
		Assert.Empty(TestScene.Errors());

		// "red" is not a number, so an error is logged and the earlier colour is kept.
		TestScene.Send("M_Color", "head,red,0,0,1");
		Assert.Equal(c, TestScene.Human.Find("head").GetComponent<Renderer>().sharedMaterial.color);
		Assert.NotEmpty(TestScene.Errors());
	}

	[Fact]
	public void PlayStaticPoseSetsThePoseTriggerAndCorrectsTheFeetHalfASecondLater()
	{
		TestScene.Start();
		// Halving this bone's z scale first makes the later foot correction visible.
		TestScene.Send("F_Scale", "[[\"H1123111111110\",1,1,0.5]]");
		// Disabled first so the assert can show PlayStaticPose turns the Animator back on.
		Anim.enabled = false;
		Send("PlayStaticPose", "a2");
		Assert.True(Anim.enabled);
		Assert.True(Anim.GetBool("a2"));
		// Twelve frames on, the scale set above is still 0.5; six frames later the bone's z scale
		// is back to 1.
		TestScene.Frames(12);
		Assert.Equal(0.5f, Bone("H1123111111110").localScale.z);
		TestScene.Frames(6);
		Assert.Equal(1f, Bone("H1123111111110").localScale.z);
	}

	[Fact]
	public void APoseWithAnIndexMovesTheCameraToThatPresetClampedToTheList()
	{
		TestScene.Start();
		// After the ampersand comes a camera preset index; 99 is past the end, so the last preset
		// is used: position (0, 1, 3) and field of view 25.
		TestScene.Send("PlayStaticPose", "a3&99");
		Assert.True(Anim.GetBool("a3"));
		Assert.Equal(new Vector3(0, 1, 3), Cam.position);
		Assert.Equal(25f, Camera.main.fieldOfView);
		// A negative index gives the first preset, the same (0, 0.85, 4.5) and 30 degrees the
		// camera starts with in CameraTests.
		TestScene.Send("PlayStaticPose", "a2&-4");
		Assert.Equal(new Vector3(0, 0.85f, 4.5f), Cam.position);
		Assert.Equal(30f, Camera.main.fieldOfView);
		Assert.Empty(TestScene.Errors());

		// A non-numeric index logs one error, but the pose trigger is still set and the camera
		// stays where it was.
		TestScene.Send("PlayStaticPose", "a4&x");
		Assert.True(Anim.GetBool("a4"));
		Assert.Equal(new Vector3(0, 0.85f, 4.5f), Cam.position);
		Assert.Single(TestScene.Errors());
	}

	[Fact]
	public void ADressPositionMovesTheWornRingToThatSlot()
	{
		TestScene.Start();
		// Loading this model puts the ring object e_jz_01 under bone H1111111111123.
		TestScene.Send("S_Model", "e_jz_01_1");
		Assert.NotNull(Bone("H1111111111123").Find("e_jz_01"));
		// A pose text of dress1_ followed by the model name moves the worn ring from
		// H1111111111123 to H1111111111122.
		TestScene.Send("PlayStaticPose", "dress1_e_jz_01_1");
		Assert.Null(Bone("H1111111111123").Find("e_jz_01"));
		Assert.NotNull(Bone("H1111111111122").Find("e_jz_01"));
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void PlayAinmPlaysTheStateAndPauseAinmHoldsIt()
	{
		TestScene.Start();
		// Disabled first so the test shows PlayAinm enables the Animator.
		Anim.enabled = false;
		TestScene.Send("PlayAinm", "walk");
		AnimatorStateInfo playing = Anim.GetCurrentAnimatorStateInfo(0);
		Assert.True(Anim.enabled);
		Assert.Equal(1f, Anim.speed);
		Assert.True(playing.IsName("walk"));
		// Right after the call the state's normalized time is already at least 0.9.
		Assert.True(playing.normalizedTime >= 0.9f);
		// PauseAinm sets speed to 0, and ten frames later the normalized time has not moved.
		TestScene.Send("PauseAinm", "walk");
		Assert.Equal(0f, Anim.speed);
		float paused = Anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
		TestScene.Frames(10);
		Assert.Equal(paused, Anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
	}

	[Fact]
	public void GarmentCommandsSetTheirAnimatorParameters()
	{
		TestScene.Start();
		// a text that does not fit the method is logged for each receiver, and the next command still runs
		TestScene.Send("SetTshit", "abc");
		// Screenshot's receiver expects a Rect, so this comma text is rejected with its own error.
		TestScene.Send("Screenshot", "0,0,64,32");
		string tshirt = "Error: SendMessage SetTshit: 'abc' is not a Boolean";
		Assert.Equal(new[] { tshirt, tshirt, "Error: SendMessage Screenshot: '0,0,64,32' is not a Rect" }, TestScene.Errors());
		TestScene.Send("SetTshit", "true");
		// RollSleeves and RollSleeves1 write the integers QuDong and QuDong1; SetCollar writes the
		// bool collarDown.
		TestScene.Send("RollSleeves", "2");
		TestScene.Send("RollSleeves1", "3");
		TestScene.Send("SetCollar", "true");
		Assert.True(Anim.GetBool("tshirt"));
		Assert.Equal(2, Anim.GetInteger("QuDong"));
		Assert.Equal(3, Anim.GetInteger("QuDong1"));
		Assert.True(Anim.GetBool("collarDown"));
	}

	[Fact]
	public void FullScreenAndSelfRotationSetTheDevice()
	{
		TestScene.Start();
		// The text is trimmed and case is ignored, so " TRUE " hides the status bar.
		TestScene.Send("setFullScreen", " TRUE ");
		Assert.Equal(AndroidStatusBar.States.Hidden, AndroidStatusBar.statusBarState);
		// Text that does not read as true, such as "yes", shows the bar translucent over the
		// content.
		TestScene.Send("setFullScreen", "yes");
		Assert.Equal(AndroidStatusBar.States.TranslucentOverContent, AndroidStatusBar.statusBarState);
		foreach (bool on in new[] { true, false })
		{
			// Reset to Portrait on each pass so the next assert proves setSroMyself set
			// AutoRotation; all four autorotate flags follow the argument in either letter case.
			Screen.orientation = ScreenOrientation.Portrait;
			TestScene.Send("setSroMyself", on ? "True" : "false");
			Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
			Assert.Equal(new[] { on, on, on, on }, new[] { Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight,
				Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown });
		}
	}

	[Fact]
	public void SkyBoxesAndScenesChangeTheSkyTheAnimatorAndTheBackdrop()
	{
		TestScene.Start();
		// Assert.Same checks by reference that the skybox becomes the exact material held on
		// ExternalFunction.instance.
		TestScene.Send("SetSkyBoxSnow", "");
		Assert.Same(ExternalFunction.instance.snowMat, RenderSettings.skybox);
		TestScene.Send("SetSkyBoxDefault", "");
		Assert.Same(ExternalFunction.instance.skyMat, RenderSettings.skybox);

		// The part before the dash sets the scence integer and the part after names the backdrop
		// texture, here 2 and "1".
		TestScene.Send("ChangeSence", "2-1");
		Assert.Equal(2, Anim.GetInteger("scence"));
		Assert.Equal("1", GameObject.Find("Backdrop").GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		// no animation part: only the backdrop changes
		TestScene.Send("ChangeSence", "-2");
		Assert.Equal(2, Anim.GetInteger("scence"));
		Assert.Equal("2", GameObject.Find("Backdrop").GetComponent<Renderer>().sharedMaterial.mainTexture.name);
		// A bare number with no dash sets scence to AnimationScense.None and leaves the backdrop
		// unchanged.
		TestScene.Send("ChangeSence", "7");
		Assert.Equal((int)AnimationScense.None, Anim.GetInteger("scence"));
		Assert.Equal("2", GameObject.Find("Backdrop").GetComponent<Renderer>().sharedMaterial.mainTexture.name);
	}

	/// <summary>
	/// Checks only the header: the eight-byte signature, the IHDR chunk type at offset 12 after the
	/// 4-byte chunk length, and width and height as big-endian 32-bit integers at offsets 16 and
	/// 20.
	/// </summary>
	static void AssertPng(byte[] png, int width, int height)
	{
		Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png[..8]);
		Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
		Assert.Equal(width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Equal(height, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
	}

	[Fact]
	public void ScreenshotsArePngsOfTheAskedSizeAndTheLateOneComesAtTheEndOfTheFrame()
	{
		TestScene.Start();
		// Screenshot returns the bytes at once, here for a 64 by 48 area.
		AssertPng(ExternalFunction.instance.Screenshot(10, 20, 64, 48), 64, 48);
		// StartScreenshot only queues the capture; GetScreenshot stays null until a frame has
		// ended.
		ExternalFunction.instance.StartScreenshot(0, 0, 30, 40);
		Assert.Null(ExternalFunction.instance.GetScreenshot());
		TestScene.Frames(1);
		AssertPng(ExternalFunction.instance.GetScreenshot(), 30, 40);
	}

	[Fact]
	public void TrousersBendEachLegByItsOwnAngleAndReset()
	{
		TestScene.Start();
		// A singleton made once per run; this scene's bones need a new one.
		typeof(TrousersContext).GetField("instance", Hidden).SetValue(null, null);
		// Reads the z angle of the two bones of each leg, first leg then second.
		Func<float[]> legs = () => Array.ConvertAll(new[] { "H1211101", "H1211102", "H1311101", "H1311102" }, n => Bone(n).localEulerAngles.z);
		// With (30, 10) the larger angle bends both bones of the first leg, while the smaller
		// bends only the first bone of the second leg.
		TrousersContext.Instance.TrousesChange(true, 30, 10);
		Assert.Equal(new[] { 30f, 30f, 10f, 0f }, legs());
		// Equal angles leave the previous bend as it was.
		TrousersContext.Instance.TrousesChange(true, 25, 25);
		Assert.Equal(new[] { 30f, 30f, 10f, 0f }, legs());
		// Now the second angle is larger, so the second leg gets it on both bones and the first
		// leg on one.
		TrousersContext.Instance.TrousesChange(true, 10, 40);
		Assert.Equal(new[] { 10f, 0f, 40f, 40f }, legs());
		// A negative angle gives 0 on that leg.
		TrousersContext.Instance.TrousesChange(true, -5, 40);
		Assert.Equal(new[] { 0f, 0f, 40f, 40f }, legs());
		// false straightens all four bones whatever the angles.
		TrousersContext.Instance.TrousesChange(false, 40, 40);
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, legs());
	}

	[Fact]
	public void CustomDicIsBuiltFromTheLoadedListsAndSurvivesACopy()
	{
		UnityPlayer.Reset();
		// The dictionary is built from the asset's serialised key and value lists when it loads.
		CustomDic dic = Resources.Load<SpecialModel>("Scriptobj/Special/SpecialModel").cameraParamDic;
		Assert.Equal(new Dictionary<string, int> { { "c5", 0 } }, dic.dic);
		dic.dic["b2"] = 3;
		// Instantiate goes through Unity serialization, so b2 reaching the copy shows the runtime
		// entry is written back to the lists, and NotSame shows the copy builds its own
		// dictionary.
		CustomDic copy = UnityEngine.Object.Instantiate(dic);
		Assert.Equal(new Dictionary<string, int> { { "c5", 0 }, { "b2", 3 } }, copy.dic);
		Assert.NotSame(dic.dic, copy.dic);
	}

	[Fact]
	public void CustomDicKeepsTheLastOfDuplicateKeysAndStaysEmptyForUnequalLists()
	{
		UnityPlayer.Reset();
		CustomDic dic = ScriptableObject.CreateInstance<CustomDic>();
		Action<string[], int[]> load = (keys, values) =>
		{
			// The private lists are replaced by reflection and OnAfterDeserialize is then called
			// by hand, as Unity would after loading.
			typeof(CustomDic).GetField("m_keys", Hidden).SetValue(dic, new List<string>(keys));
			typeof(CustomDic).GetField("m_values", Hidden).SetValue(dic, new List<int>(values));
			((ISerializationCallbackReceiver)dic).OnAfterDeserialize();
		};
		// "a" appears twice; the later value 3 wins.
		load(new[] { "a", "b", "a" }, new[] { 1, 2, 3 });
		Assert.Equal(new Dictionary<string, int> { { "a", 3 }, { "b", 2 } }, dic.dic);
		Assert.Empty(TestScene.Errors());
		// Two keys but one value: the dictionary ends up empty and one error is logged.
		load(new[] { "a", "b" }, new[] { 1 });
		Assert.Empty(dic.dic);
		Assert.Single(TestScene.Errors());
	}
}
