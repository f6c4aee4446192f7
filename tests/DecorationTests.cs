using System.Linq;
using UnityEngine;
using Xunit;

public class DecorationTests
{
	// The worn decorations: meshes on the body's bones (taken off, they go back to the pool).
	static Transform[] Worn()
	{
		return TestScene.Human.GetComponentsInChildren<MeshRenderer>().Select(r => r.transform).ToArray();
	}

	// "bone/model" of each worn decoration, sorted.
	static string[] WornOn()
	{
		return Worn().Select(t => t.parent.name + "/" + t.name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
	}

	// Whether the pose was triggered since the last look.
	static bool Played(string pose)
	{
		Animator animator = TestScene.Human.GetComponent<Animator>();
		bool played = animator.GetBool(pose);
		animator.ResetTrigger(pose);
		return played;
	}

	[Fact]
	public void ARingGoesOnItsFirstSlotBoneAndComesOffWhenWornAgain()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "e_jz_01_1");
		Decorations jz = Resources.Load<Decorations>("Scriptobj/jz");
		DecorationsItem slot = jz.items[int.Parse(jz.mSequence.Split(',')[0])];
		Transform ring = Assert.Single(Worn());
		Assert.Equal("e_jz_01", ring.name);
		Assert.Equal(slot.parentBoneName, ring.parent.name);
		Assert.True(ring.localPosition == slot.mPos);
		Assert.Equal("e_jz_01_1", ring.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);

		TestScene.Send("S_Model", "e_jz_01_1");
		Assert.Empty(Worn());
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void BraceletAndWatchGoOnTheirWristBones()
	{
		TestScene.Start();
		TestScene.Send("ShowDouble", "e_sz_01_1");
		TestScene.Send("ShowDouble", "e_sb_01_1");
		Assert.Equal(new[] { "H11111111111/e_sz_01", "H11111111211/e_sb_01" }, WornOn());
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void BagsFillTheSlotsInOrderMoveBetweenThemPoseAndClear()
	{
		TestScene.Start();
		TestScene.Send("ShowDouble", "e_bbn_01_1");
		Assert.True(Played("f2"));
		TestScene.Send("ShowDouble", "e_bbn_01_1");
		Assert.True(Played("f1"));
		TestScene.Send("ShowDouble", "e_bbn_01_1");
		Assert.Equal(new[] { "H111111111/e_bbn_01_j", "H1111111111/e_bbn_01", "H111111111112/e_bbn_01" }, WornOn());
		Assert.Empty(TestScene.Errors());

		TestScene.Send("ShowDouble", "e_bbn_01_1");
		Assert.Equal(3, Worn().Length);
		Assert.Contains("Error: 所有位置均已佩戴饰品，无法继续佩戴。", TestScene.Errors());

		// The last bag (slot 2) moves to slot 0, which drops the bag there, and takes the plain model.
		Played("f2");
		TestScene.Send("PlayStaticPose", "dress0_e_bbn_01_1");
		Assert.True(Played("f2"));
		Assert.Equal(new[] { "H1111111111/e_bbn_01", "H111111111112/e_bbn_01" }, WornOn());

		// the two bag keys share one decoration, whose poses play once a bag
		UnityPlayer.Logs.Clear();
		DecorationsManager.instance.PlayHandBagPose();
		Assert.Equal(2, UnityPlayer.Logs.Count(l => l == "Log: PlayPose===="));

		TestScene.Send("ClearMatch", "");
		Assert.Empty(Worn());
	}

	[Fact]
	public void AMoveToAMissingSlotOrOfAnUnwornNameIsLoggedAndMovesNothing()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "e_jz_01_1");
		TestScene.Send("ShowDouble", "e_bbn_01_1");
		string[] before = WornOn();

		TestScene.Send("PlayStaticPose", "dress5_e_jz_01_1");
		TestScene.Send("PlayStaticPose", "dress10_e_jz_01_1");
		TestScene.Send("PlayStaticPose", "dress1_e_jz_01_2");
		TestScene.Send("PlayStaticPose", "dress3_e_bbn_01_1");
		Assert.Equal(before, WornOn());
		string[] errors = TestScene.Errors();
		Assert.Equal(4, errors.Length);
		Assert.StartsWith("Error: 参数错误dress5_e_jz_01_1", errors[0]);
		Assert.StartsWith("Error: 参数错误dress10_e_jz_01_1", errors[1]);
		Assert.Equal("Error: 没有佩戴名字为e_jz_01_2的饰品", errors[2]);
		// The bag's move is async void: its refusal escapes the manager's catch and is logged as an exception.
		Assert.StartsWith("Exception: ArgumentOutOfRangeException", errors[3]);

		// a move whose new model does not load leaves the bag in its slot
		string server = TestScene.NewFolder();
		System.IO.File.WriteAllText(System.IO.Path.Combine(server, "e_bbn_01_j.assetbundle"), "{\"assets\":[]}");
		TestScene.Send("SetAndroidURL", new System.Uri(server + "/").AbsoluteUri + "{0}");
		UnityPlayer.Logs.Clear();
		TestScene.Send("PlayStaticPose", "dress2_e_bbn_01_1");
		Assert.Equal(before, WornOn());
		Assert.Equal(new[] { "Error: Load model is null=e_bbn_01_j" }, TestScene.Errors());
	}

	[Fact]
	public void WearingOneDecorationTakesOffTheLastOfAnotherKind()
	{
		// Every decoration name starts with "e_", so the same-layer prefix "e" matches them all.
		TestScene.Start();
		TestScene.Send("ShowDouble", "e_bbn_01_1");
		TestScene.Send("S_Model", "e_jz_01_1");
		Assert.Equal("e_jz_01", Assert.Single(Worn()).name);
	}
}
