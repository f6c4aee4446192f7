/*
 * Sets up single components on hand-made objects, runs frames with TestScene.Frames and checks
 * positions, meshes, sprites, sounds and logs. Tests that need the body build the scene with
 * TestScene.Start; the others call UnityPlayer.Reset and build only what the component reads. Near
 * compares vectors within 1e-3, so rounding from rotations and skinning passes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The scene components outside the fitting room: mesh tools, knots and small ones.</summary>
public class ToolTests
{
	static void Near(Vector3 expected, Vector3 actual)
	{
		// Passes when the distance is under 1e-3; the message shows both vectors.
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static Transform Bone(string name)
	{
		// Searches AvatarSys's hips list by name and returns null when no bone matches.
		return AvatarSys.instance.hips.Find(t => t.name == name);
	}

	[Fact]
	public void KnotsFollowTheSkinnedBodyAndCopyTheModelAnchorOntoItsBone()
	{
		TestScene.Start();
		GameObject ring = new GameObject("e_jz_01");
		Transform stone = Child("stone", ring.transform).transform;
		stone.localPosition = new Vector3(0, 0.1f, 0);
		stone.localScale = Vector3.one * 0.5f;
		Knot knot = new GameObject("knot").AddComponent<Knot>();
		knot.index = 2; // body vertex 2: 0.7 on H1111, 0.3 on H1
		knot.modelRoot = ring.transform;
		knot.modelKnotName = "stone";
		// The body copy of the model anchor is later parented under H3.
		knot.humanKnotParent = Bone("H3");
		KnotManager manager = new KnotManager("e_jz_01", TestScene.Human);
		manager.AddKnot(knot);
		manager.AddKnot(knot);
		UnityPlayer.Logs.Clear();
		manager.Init();
		Assert.Equal("Log: 1", UnityPlayer.Logs[0]);
		Assert.Same(stone, knot.modelKnotTrans);
		// Init finds the anchor under modelRoot by name and clones it for the body, the clone
		// keeping Unity's "(Clone)" suffix.
		Assert.Equal("stone(Clone)", knot.humanKnotTrans.name);
		Knot lost = new GameObject("lost").AddComponent<Knot>();
		lost.modelRoot = ring.transform;
		lost.modelKnotName = "none";
		lost.Init();
		// An anchor name missing under the model root leaves modelKnotTrans null.
		Assert.Null(lost.modelKnotTrans);

		manager.SetPositionByMesh();
		Vector3 before = knot.pos;
		Bone("H1111").position += Vector3.up;
		knot.transform.eulerAngles = new Vector3(0, 90, 0);
		manager.SetPositionByMesh();
		// Vertex 2 has weight 0.7 on H1111, so moving that bone up one unit moves the knot up 0.7.
		Near(before + new Vector3(0, 0.7f, 0), knot.pos);
		Near(knot.pos, knot.transform.position);
		// The knot's own position and facing follow the mesh point and normal, overriding the
		// rotation set before.
		Near(knot.normal, knot.transform.forward);

		knot.ChangePosition();
		Transform copy = knot.humanKnotTrans;
		// ChangePosition puts the copy under the knot's humanKnotParent, H3.
		Assert.Same(Bone("H3"), copy.parent);
		TestScene.Frames(1);
		Vector3 scale = copy.lossyScale;
		Bone("H3").localScale = Vector3.one * 4;
		TestScene.Frames(1);
		// After H3 is scaled by 4 and a frame runs, the copy's world scale is what it was before.
		Near(scale, copy.lossyScale);
		knot.SetActive(false);
		Assert.False(copy.gameObject.activeSelf);

		SkinnedMeshRenderer garment = new GameObject("garment").AddComponent<SkinnedMeshRenderer>();
		garment.bones = new[] { new GameObject("H3").transform, new GameObject("H1").transform };
		garment.sharedMesh = new Mesh();
		GameObject worn = new GameObject("worn");
		knot.ChangeMesh(worn, garment);
		// The worn object gets a SkinnedMeshRenderer whose bones are the body's bones with the
		// names of the garment's bones, in the same order.
		Assert.Equal(new[] { Bone("H3"), Bone("H1") }, worn.GetComponent<SkinnedMeshRenderer>().bones);
	}

	[Fact]
	public void TestMeshRenderCopiesTheHeadAndSmoothsTheNormalsOfTheCpuSkinnedMesh()
	{
		UnityPlayer.Reset();
		Transform root = new GameObject("root").transform;
		Transform bone = Child("bone", root).transform;
		SkinnedMeshRenderer head = Child("head", root).AddComponent<SkinnedMeshRenderer>();
		// Two triangles meeting at a split edge (vertices 0/3 and 2/4 share positions).
		Mesh source = new Mesh();
		source.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.zero, Vector3.up, Vector3.forward };
		source.triangles = new[] { 0, 1, 2, 3, 4, 5 };
		source.normals = Enumerable.Repeat(Vector3.back, 6).ToArray();
		source.boneWeights = Enumerable.Repeat(new BoneWeight { weight0 = 1 }, 6).ToArray();
		source.bindposes = new[] { Matrix4x4.identity };
		head.sharedMesh = source;
		head.bones = new[] { bone };
		head.rootBone = bone;
		TestMeshRender render = new GameObject("tool").AddComponent<TestMeshRender>();
		render.skinnedMesh = head;
		render.rootBone = bone;
		bone.position = new Vector3(0, 2, 0);
		// One frame lets the tool copy and skin the head.
		TestScene.Frames(1);

		// The original head is renamed and hidden, and the copy is placed under the bone.
		Assert.Equal("oldHead", head.gameObject.name);
		Assert.False(head.gameObject.activeSelf);
		SkinnedMeshRenderer copy = bone.Find("head").GetComponent<SkinnedMeshRenderer>();
		// The skinned points turned 90 degrees about x: (x, y, z) -> (x, -z, y).
		Near(new Vector3(1, 0, 2), GameObject.Find("mesh").GetComponent<MeshFilter>().sharedMesh.vertices[1]);
		Vector3[] normals = copy.sharedMesh.normals;
		// Vertex 5 belongs to one triangle and keeps its face normal (1,0,0); vertices 0 and 3
		// share a position, so each gets the mean of (1,0,0) and (0,-1,0), which is (0.5,-0.5,0),
		// not rescaled to length one.
		Near(new Vector3(1, 0, 0), normals[5]);
		Near(new Vector3(0.5f, -0.5f, 0), normals[0]);
		Near(normals[0], normals[3]);
		// The source mesh keeps its normals, so the smoothing works on the copy.
		Near(Vector3.back, source.normals[0]);
	}

	[Fact]
	public void TestMeshSphereMovesEachVertexToTheMeanOfItsNeighbours()
	{
		UnityPlayer.Reset();
		Mesh quad = new Mesh();
		quad.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0) };
		quad.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		MeshFilter filter = new GameObject("quad").AddComponent<MeshFilter>();
		filter.sharedMesh = quad;
		new GameObject("tool").AddComponent<TestMeshSphere>().mf = filter;
		TestScene.Frames(1);

		Vector3[] v = filter.sharedMesh.vertices;
		// Vertex 0 neighbours vertices 1 and 2, mean (0.5,0.5,0); vertex 1 neighbours 0, 2 and 3,
		// mean ((0+0+1)/3, (0+1+1)/3, 0).
		Near(new Vector3(0.5f, 0.5f, 0), v[0]);
		Near(new Vector3(1 / 3f, 2 / 3f, 0), v[1]);
		Assert.Contains("Log: i=1(0,2,3)", UnityPlayer.Logs);
		// The original quad is unchanged; the moved vertices are in the mesh now on the filter.
		Near(Vector3.zero, quad.vertices[0]);
	}

	[Fact]
	public void MusicManagerStopsTheClipPlayingBeforeTheNextOne()
	{
		UnityPlayer.Reset();
		GameObject go = new GameObject("music");
		MusicManager music = go.AddComponent<MusicManager>();
		music.audioSource = go.AddComponent<AudioSource>();
		music.audioSource1 = go.AddComponent<AudioSource>();
		MusicManager.instance.PlayMusic(AudioClip.Create("long", 10000, 1, 1000, false));
		MusicManager.instance.PlayMusic(AudioClip.Create("short", 1000, 1, 1000, false));
		// The second clip is 1000 samples at 1000 Hz, one second: audioSource1 still plays after
		// 0.9 s and has stopped after 1.2 s.
		TestScene.Frames(3, 0.3f);
		Assert.True(music.audioSource1.isPlaying);
		TestScene.Frames(1, 0.3f);
		Assert.False(music.audioSource1.isPlaying);
	}

	[Fact]
	public void PauseButtonSwapsItsSpriteAndPausesOrPlaysTheBody()
	{
		TestScene.Start();
		GameObject button = Child("Button", new GameObject("Canvas").transform);
		Image image = button.AddComponent<Image>();
		button.AddComponent<Button>().onClick.AddListener(button.AddComponent<PauseButton>().ButtonDown);
		Animator animator = TestScene.Human.GetComponent<Animator>();

		button.GetComponent<Button>().onClick.Invoke();
		// The first click stops the animator and shows the forward sprite; the second restarts it
		// and shows pause.
		Assert.Equal("forward", image.sprite.name);
		Assert.Equal(0f, animator.speed);
		button.GetComponent<Button>().onClick.Invoke();
		Assert.Equal("pause", image.sprite.name);
		Assert.Equal(1f, animator.speed);
	}

	[Fact]
	public void LoadingCyclesItsTexturesEveryThirdOfASecondUntilHidden()
	{
		UnityPlayer.Reset();
		GameObject go = new GameObject("loading");
		Loading loading = go.AddComponent<Loading>();
		GameObject image = Child("image", go.transform);
		image.SetActive(false);
		loading._guiTexture = image.AddComponent<GUITexture>();
		loading.textures = new[] { new Texture2D(1, 1) { name = "a" }, new Texture2D(1, 1) { name = "b" } };
		// One frame passes before the coroutine starts.
		TestScene.Frames(1, 0.2f);
		go.GetComponent<Loading>().StartCoroutine(Loading.Instant.LoadTexture(true));
		Assert.True(image.activeSelf);
		Assert.Equal("a", loading._guiTexture.texture.name);
		TestScene.Frames(2, 0.2f);
		// Two 0.2 s frames pass a third of a second and show the next texture; two more wrap round
		// to the first.
		Assert.Equal("b", loading._guiTexture.texture.name);
		TestScene.Frames(2, 0.2f);
		Assert.Equal("a", loading._guiTexture.texture.name);
		loading.StartCoroutine(Loading.Instant.LoadTexture(false));
		Assert.False(image.activeSelf);
	}

	[Fact]
	public void AppStatusBarKeepsTheBarUndimmedAndVisibleOverContent()
	{
		UnityPlayer.Reset();
		AndroidStatusBar.dimmed = true;
		AndroidStatusBar.statusBarState = AndroidStatusBar.States.Hidden;
		GameObject go = new GameObject("status");
		// The object is inactive while fields are set, so Awake and OnEnable run only when it is
		// activated, after the setup.
		go.SetActive(false);
		AppStatusBar bar = go.AddComponent<AppStatusBar>();
		bar.statusBar = false;
		bar.states = AndroidStatusBar.States.Hidden;
		go.SetActive(true);
		Assert.False(AndroidStatusBar.dimmed);
		TestScene.Frames(1);
		// After a frame the bar is visible over content even though the component's states field
		// was set to Hidden.
		Assert.Equal(AndroidStatusBar.States.VisibleOverContent, AndroidStatusBar.statusBarState);
	}

	[Fact]
	public void TransformTestLogsItsMatricesAndTheProjectionOncePerKeyPress()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		GameObject camera = new GameObject("cam");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().fieldOfView = 90;
		GameObject go = new GameObject("t");
		go.transform.position = new Vector3(1, 2, 3);
		go.transform.localScale = Vector3.one * 2;
		go.AddComponent<TransformTest>();
		UnityPlayer.SetKeys(KeyCode.Space);
		// Space held for two frames logs once, then A and S each log once, three entries in all.
		TestScene.Frames(2);
		UnityPlayer.SetKeys(KeyCode.A);
		TestScene.Frames(1);
		UnityPlayer.SetKeys(KeyCode.S);
		TestScene.Frames(1);

		string[] logs = UnityPlayer.Logs.ToArray();
		Assert.Equal(3, logs.Length);
		// The position (1,2,3) and scale 2 give rows "2 0 0 1" and "0 2 0 2"; the A log starts
		// with the inverse row "0.5 0 0 -0.5", and with field of view 90 on a square screen the
		// projection starts with 1 on the diagonal.
		Assert.StartsWith("Log: 2.00000\t0.00000\t0.00000\t1.00000\n0.00000\t2.00000\t0.00000\t2.00000\n", logs[0]);
		Assert.StartsWith("Log: 0.50000\t0.00000\t0.00000\t-0.50000\n", logs[1]);
		Assert.StartsWith("Log: 1.00000\t0.00000\t0.00000\t0.00000\n0.00000\t1.00000\t", logs[2]);
	}

	[Fact]
	public void Vector3TestSwingsFromSunriseToSunsetOverASecond()
	{
		UnityPlayer.Reset();
		Vector3Test swing = new GameObject("sun").AddComponent<Vector3Test>();
		swing.sunrise = new GameObject("sunrise").transform;
		swing.sunrise.position = new Vector3(2, 0, 0);
		swing.sunset = new GameObject("sunset").transform;
		swing.sunset.position = new Vector3(0, 2, 0);
		// the arc is about the midpoint moved one unit toward the line, from the frame it starts
		TestScene.Frames(1, 0.5f);
		Near(new Vector3(2, 0, 0), swing.transform.position);
		TestScene.Frames(1, 0.5f);
		// Half-way through the second, the point is equally far from both ends at
		// (1.5176,1.5176,0); after one second it reaches sunset.
		Near(new Vector3(1.5176f, 1.5176f, 0), swing.transform.position);
		TestScene.Frames(1, 0.5f);
		Near(new Vector3(0, 2, 0), swing.transform.position);
	}

	[Fact]
	public void VectorCrossDemoTurnsTheWheelAsItIsDraggedRound()
	{
		UnityPlayer.Reset();
		UnityPlayer.SetScreenSize(1000, 1000);
		GameObject cameraObject = new GameObject("cam");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0, 0, -10);
		Camera camera = cameraObject.AddComponent<Camera>();
		GameObject wheel = new GameObject("Wheel");
		// A 4 by 4 collider puts the dragged points one unit from the centre inside the wheel.
		wheel.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.1f);
		new GameObject("demo").AddComponent<VectorCrossDemo>();
		TestScene.Frames(1);

		UnityPlayer.SetMouse(camera.WorldToScreenPoint(Vector3.right), 0);
		TestScene.Frames(1);
		// Dragging from right to up turns the wheel's up from up to left, the same 90 degrees as
		// the drag.
		Near(Vector3.up, wheel.transform.up);
		UnityPlayer.SetMouse(camera.WorldToScreenPoint(Vector3.up), 0);
		TestScene.Frames(1);
		Near(Vector3.left, wheel.transform.up);
		// a new drag starts from where it is pressed, without a jump
		UnityPlayer.SetMouse(camera.WorldToScreenPoint(Vector3.down));
		TestScene.Frames(1);
		UnityPlayer.SetMouse(camera.WorldToScreenPoint(Vector3.right), 0);
		TestScene.Frames(1);
		Near(Vector3.left, wheel.transform.up);
	}

	[Fact]
	public void TestPointRaisesOneVertexOfTheHMeshAtATime()
	{
		TestScene.Start();
		Mesh mesh = TestScene.Human.Find("H").GetComponent<SkinnedMeshRenderer>().sharedMesh;
		UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, "TestPoint", "2");
		Assert.Equal(2.25f, mesh.vertices[2].y, 4);
		UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, "TestPoint", "9");
		// The second command leaves vertex 2 at 1.5 and vertex 3 at 2.25; index 9 is past the four
		// vertices and no error is logged.
		Assert.Equal(new[] { 0f, 0f, 1.5f, 2.25f }, mesh.vertices.Select(v => (float)System.Math.Round(v.y, 4)));
		Assert.Empty(TestScene.Errors());
	}
}
