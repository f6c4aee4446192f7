/*
 * Drives garment commands through the fitting-room scene and checks what the body wears, which
 * texture each part shows, what the app is told and what lands in the persistent cache. Most tests
 * use TestScene.Send, which dispatches one message and runs the scene until idle. Batch instead
 * queues several S_Model messages before running, so the later names are dispatched after an
 * earlier load finishes. Server content is the cloth-model folder, or a copy of it that a test
 * alters and selects with SetAndroidURL. Tests that pass one persistent folder to several Start
 * calls check what the cache keeps between builds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GarmentTests
{
	/// <summary>
	/// Every name is sent before the scene runs once, so the second and later names wait in the
	/// queue and are dispatched after the load before them finishes, a path a single Send does not
	/// reach.
	/// </summary>
	static void Batch(params string[] names)
	{
		foreach (string name in names) UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, "S_Model", name);
		FittingRoomScene.RunUntilIdle();
	}

	static string Url(string folder) { return new Uri(folder + "/").AbsoluteUri + "{0}"; }

	/// <summary>
	/// Gives a test its own server to overwrite or extend without touching the shared content;
	/// Directory.GetFiles is not recursive, so subfolders such as UserFiles are not copied.
	/// </summary>
	static string CopyServer()
	{
		string folder = TestScene.NewFolder();
		foreach (string file in Directory.GetFiles(TestScene.ClothModels)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		return folder;
	}

	/// <summary>
	/// Reads the version.bin that loads write into the persistent folder and returns the entry
	/// recorded for one asset name.
	/// </summary>
	static VersionEntry LocalVersion(string persistent, string name)
	{
		SerializerUtil su = new SerializerUtil();
		su.DeserializeLocal(Path.Combine(persistent, "version.bin"));
		return su.GetValue(name);
	}

	/// <summary>
	/// Unity reports local Euler angles in 0 to 360, so a tilt of -30 degrees reads back as 330.
	/// </summary>
	static Vector3 Bone(string name) { return ScalingOfModel.GetTransformByName(name).localEulerAngles; }

	[Fact]
	public void AGarmentIsDownloadedCachedWornTakenOffAndReadFromTheCacheNextTime()
	{
		// Kept in a variable so the later Start calls rebuild the scene over the same cache.
		string persistent = TestScene.NewFolder();
		TestScene.Start(persistent);
		// Clearing first leaves only this load's calls, which the exact-array check below depends
		// on.
		UnityPlayer.AndroidCalls.Clear();
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.True(TestScene.Worn("b2_us"));
		Assert.Equal("b2_us_1-1", TestScene.MainTexture("b2_us"));
		Assert.Equal(new[] { "sucess3d,1" }, UnityPlayer.AndroidCalls);
		// The cached model is stored under the bare model name without extension, byte for byte
		// equal to the server bundle.
		Assert.Equal(File.ReadAllBytes(Path.Combine(TestScene.ClothModels, "b2_us.assetbundle")), File.ReadAllBytes(Path.Combine(persistent, "b2_us")));
		Assert.True(File.Exists(Path.Combine(persistent, "b2_us_1-1")));
		Assert.Equal(1, LocalVersion(persistent, "b2_us").version);
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.False(TestScene.Worn("b2_us"));

		TestScene.Start(persistent);
		// An empty folder as server means the garment and its texture can come only from the cache
		// written above.
		TestScene.Send("SetAndroidURL", Url(TestScene.NewFolder()));
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.True(TestScene.Worn("b2_us"));
		Assert.Equal("b2_us_1-1", TestScene.MainTexture("b2_us"));
		Assert.Empty(TestScene.Errors());

		// a body that lacks two of the top's bones gets both, each under its own parent
		TestScene.Start(persistent);
		Transform bone = ScalingOfModel.GetTransformByName("H111111112");
		// The bone is dropped from the hips list as well as from the hierarchy, so neither still
		// holds it when the top is worn.
		AvatarSys.instance.hips.Remove(bone);
		UnityEngine.Object.DestroyImmediate(bone.gameObject);
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.True(TestScene.Worn("b2_us"));
		Assert.Equal("H1111", ScalingOfModel.GetTransformByName("H111111112").parent.name);
		Assert.Equal("H1111", ScalingOfModel.GetTransformByName("H11112").parent.name);
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void SeveralGarmentsAtOnceAreAllWorn()
	{
		TestScene.Start();
		// The list mixes spaces, an upper-case letter and an empty entry between commas; the
		// checks show names are trimmed and lowercased and the empty entry is passed over without
		// an error.
		TestScene.Send("S_Model", "b2_us_1-1, C5_m01_b4_1 ,,d5_01_30_5_1");
		Assert.Equal("b2_us_1-1", TestScene.MainTexture("b2_us"));
		Assert.Equal("c5_m01_b4_1", TestScene.MainTexture("c5_m01_b4"));
		Assert.Equal("d5_01_30_5_1", TestScene.MainTexture("d5_01_30_5"));
		Assert.True(TestScene.Worn("b2_us") && TestScene.Worn("c5_m01_b4") && TestScene.Worn("d5_01_30_5"));
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void ShowDoubleWearsShoesUnderTheTrousersAndTakesThemOffAgain()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "c5_m01_b4_1");
		UnityPlayer.AndroidCalls.Clear();
		TestScene.Send("ShowDouble", "d5_01_30_5_1");
		Assert.True(TestScene.Worn("d5_01_30_5") && TestScene.Worn("c5_m01_b4"));
		Assert.Equal("d5_01_30_5_1", TestScene.MainTexture("d5_01_30_5"));
		Assert.Contains("sucess3d,1", UnityPlayer.AndroidCalls);
		// The shoes lift the body by 0.051 and scale a trouser bone's z to 0.85; both are compared
		// to four decimal places and go back to 0 and 1 when the shoes come off.
		Assert.Equal(0.051f, TestScene.Human.localPosition.y, 4);
		Assert.Equal(0.85f, ScalingOfModel.GetTransformByName("H1123111111110").localScale.z, 4);

		TestScene.Send("ShowDouble", "d5_01_30_5_1");
		Assert.False(TestScene.Worn("d5_01_30_5"));
		Assert.True(TestScene.Worn("c5_m01_b4"));
		Assert.Equal(0f, TestScene.Human.localPosition.y);
		Assert.Equal(1f, ScalingOfModel.GetTransformByName("H1123111111110").localScale.z);
	}

	[Fact]
	public void ClearMatchTakesOffTheGarmentsAndKeepsTheDefaultUnderwear()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "b2_us_1-1,d5_01_30_5_1,c8_m06_a_1");
		TestScene.Send("ClearMatch", "");
		// c8_m06_a_1 is worn in its _5 shape, so that is the part checked after clearing.
		Assert.False(TestScene.Worn("b2_us") || TestScene.Worn("d5_01_30_5") || TestScene.Worn("c8_m06_a_5"));
		Assert.True(TestScene.Worn("c1_a") && TestScene.Worn("b1_aa") && TestScene.Worn("body"));
		Assert.Equal("c1_a_3-0", TestScene.MainTexture("c1_a"));
		Assert.Equal("b1_aa_1-1", TestScene.MainTexture("b1_aa"));
		Assert.Equal(0f, TestScene.Human.localPosition.y);

		// Each taken-off piece went back to the pool once, so new garments get objects of their own.
		TestScene.Send("S_Model", "b2_us_1-1,d5_01_30_5_1");
		Assert.True(TestScene.Worn("b2_us") && TestScene.Worn("d5_01_30_5"));
	}

	[Fact]
	public void TheSpecialSkirtFollowsTheTrousers()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "c8_m06_a_1");
		// With no trousers on, the skirt takes the _5 shape; once trousers are worn the same
		// texture moves to the _4 shape.
		Assert.True(TestScene.Worn("c8_m06_a_5") && !TestScene.Worn("c8_m06_a_4"));
		Assert.Equal("c8_m06_a_1", TestScene.MainTexture("c8_m06_a_5"));
		TestScene.Send("S_Model", "c5_m01_b4_1");
		Assert.True(TestScene.Worn("c8_m06_a_4") && !TestScene.Worn("c8_m06_a_5"));
		Assert.Equal("c8_m06_a_1", TestScene.MainTexture("c8_m06_a_4"));

		// Worn again it comes off; put on over the trousers it is the _4 shape at once.
		TestScene.Send("S_Model", "c8_m06_a_1");
		Assert.False(TestScene.Worn("c8_m06_a_4") || TestScene.Worn("c8_m06_a_5"));
		TestScene.Send("S_Model", "c8_m06_a_1");
		Assert.True(TestScene.Worn("c8_m06_a_4") && !TestScene.Worn("c8_m06_a_5"));
		Assert.Equal("c8_m06_a_1", TestScene.MainTexture("c8_m06_a_4"));

		// a skirt whose bundle does not load is reported as not found
		string server = CopyServer();
		// A file that is not a bundle makes the skirt's load fail; the general failure is logged
		// first, then the missing _5 part.
		File.WriteAllText(Path.Combine(server, "c8_m06_a.assetbundle"), "not a bundle");
		TestScene.Start();
		TestScene.Send("SetAndroidURL", Url(server));
		TestScene.Send("S_Model", "c8_m06_a_1");
		Assert.Equal(new[] { "Error: 加载模型失败", "Error: showName not find, showName=c8_m06_a_5" }, TestScene.Errors());
	}

	[Fact]
	public void SetAndroidUrlChoosesTheServerAndSetUrlTheWebGlPath()
	{
		string server = CopyServer();
		// The texture bundle is replaced by a 2 by 2 texture, so a width of 2 shows the texture
		// came from the chosen server.
		File.WriteAllText(Path.Combine(server, "b2_us_1-1.assetbundle"), "{\"assets\":[{\"type\":\"Texture2D\",\"name\":\"b2_us_1-1\",\"width\":2,\"height\":2,\"color\":[1,0,0,1]}]}");
		TestScene.Start();
		TestScene.Send("SetAndroidURL", Url(server));
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.Equal(2, TestScene.Human.Find("b2_us").GetComponent<Renderer>().sharedMaterial.mainTexture.width);

		// SERVER_PATH_WEBGL is static and outlives the test, so it is saved here and restored in
		// finally.
		string webgl = AssetBundleController.SERVER_PATH_WEBGL;
		try
		{
			TestScene.Send("SetURL", "http://127.0.0.1:8000/{0}");
			Assert.Equal("http://127.0.0.1:8000/{0}", AssetBundleController.SERVER_PATH_WEBGL);
		}
		finally { AssetBundleController.SERVER_PATH_WEBGL = webgl; }
	}

	[Fact]
	public void ANameWithoutUnderscoreIsLoggedAndTheQueueGoesOn()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "abc");
		// A single name with no underscore throws ArgumentOutOfRangeException, which is logged as
		// an exception.
		Assert.Contains(TestScene.Errors(), e => e.StartsWith("Exception: ArgumentOutOfRangeException"));

		// Dispatched after a finished load, it goes through S_Model1, which logs and loads the next.
		UnityPlayer.Logs.Clear();
		Batch("b2_us_1-1", "abc", "c5_m01_b4_1");
		Assert.Contains(TestScene.Errors(), e => e.StartsWith("Error: ex==="));
		Assert.True(TestScene.Worn("b2_us") && TestScene.Worn("c5_m01_b4"));
	}

	[Fact]
	public void AGarmentMissingOnTheServerIsReportedAndTheQueueGoesOn()
	{
		TestScene.Start();
		// b2_xx has no bundle on the server; the app is told, and the next queued garment still
		// loads.
		Batch("b2_xx_1-1", "c5_m01_b4_1");
		Assert.Contains("unityErrorMessage,the file server does not exit !", UnityPlayer.AndroidCalls);
		Assert.True(TestScene.Worn("c5_m01_b4"));
	}

	[Fact]
	public void ANewerServerVersionDownloadsTheGarmentAgainAndUpdatesTheLocalVersion()
	{
		string persistent = TestScene.NewFolder();
		TestScene.Start(persistent);
		TestScene.Send("S_Model", "b2_us_1-1");

		string server = CopyServer();
		// One appended byte makes the server bundle differ from the cached copy, so the byte
		// comparison below proves it was downloaded again.
		File.AppendAllText(Path.Combine(server, "b2_us.assetbundle"), " ");
		SerializerUtil versions = new SerializerUtil();
		versions.DeserializeServer(File.ReadAllBytes(Path.Combine(server, "version.bin")));
		// The server's version list gets a b2_us entry with version 2 and a new hash, and is
		// written back over the copy's version.bin.
		versions.AddOne(new VersionEntry { name = "b2_us", hashcode = "h2", version = 2 });
		versions.Serialize(Path.Combine(server, "version.bin"));

		// Building without TestScene.Start keeps the default server from being set before the
		// altered one.
		FittingRoomScene.Build(persistent);
		TestScene.Send("SetAndroidURL", Url(server));
		Assert.True(AvatarSys.instance.IsNeedDownload("b2_us"));
		// Only the model needs downloading; the texture's server entry is unchanged, so the cached
		// texture stays.
		Assert.False(AvatarSys.instance.IsNeedDownload("b2_us_1-1"));
		TestScene.Send("S_Model", "b2_us_1-1");
		Assert.True(TestScene.Worn("b2_us"));
		Assert.Equal(File.ReadAllBytes(Path.Combine(server, "b2_us.assetbundle")), File.ReadAllBytes(Path.Combine(persistent, "b2_us")));
		Assert.Equal(2, LocalVersion(persistent, "b2_us").version);
		// version.txt holds one entry per asset as name, hash and version, ending with a bar.
		Assert.Contains("b2_us h2 2|", File.ReadAllText(Path.Combine(persistent, "version.txt")));
	}

	[Fact]
	public void TheCameraPresetFollowsTheCategory()
	{
		TestScene.Start();
		Transform camera = Camera.main.transform;
		// Only commands dispatched after a finished load (S_Model1) move the camera.
		Batch("d5_01_30_5_1", "b2_us_1-1");
		// The second name of each batch sets the preset: a top (b2) or underwear (c1) gives height
		// 1.2 at distance 3.2 with field of view 25, trousers (c5) give 0.85 at 4.5 with 30.
		Assert.True(camera.position == new Vector3(0, 1.2f, 3.2f));
		Assert.Equal(25f, Camera.main.fieldOfView, 3);
		Batch("d5_01_30_5_1", "c1_a_3-0");
		Assert.True(camera.position == new Vector3(0, 1.2f, 3.2f));
		Batch("b2_us_1-1", "c5_m01_b4_1");
		Assert.True(camera.position == new Vector3(0, 0.85f, 4.5f));
		Assert.Equal(30f, Camera.main.fieldOfView, 3);
	}

	[Fact]
	public void ShoesLiftAndTiltTheBodyUntilTakenOff()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "d5_01_30_5_1");
		Assert.Equal(0.051f, TestScene.Human.localPosition.y, 4);
		// The shoe tilts H1122111111 by 30 degrees about z and the other three bones by -30, which
		// reads back as 330.
		Assert.Equal(30f, Bone("H1122111111").z, 3);
		Assert.Equal(330f, Bone("H1123111111").z, 3);
		Assert.Equal(330f, Bone("H11221111111111").y, 3);
		Assert.Equal(330f, Bone("H112211111101").z, 3);

		TestScene.Send("S_Model", "d5_01_30_5_1");
		Assert.False(TestScene.Worn("d5_01_30_5"));
		Assert.Equal(0f, TestScene.Human.localPosition.y);
		// Taking the shoes off puts the lift and both checked bones back to zero.
		Assert.True(Bone("H1122111111") == Vector3.zero && Bone("H11221111111111") == Vector3.zero);
	}
}
