using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TextureTests : IDisposable
{
	// isMan is static: each test starts and ends with the fresh process's woman.
	public TextureTests() { ExternalFunction.isMan = false; }

	public void Dispose() { ExternalFunction.isMan = false; }

	static readonly string Face = new Uri(Path.Combine(TestScene.ClothModels, "UserFiles", "face1.png")).AbsoluteUri;

	/// <summary>
	/// Face slots such as a0_3 are texture properties of the one a0_0 material, not separate parts,
	/// so they are read by property name.
	/// </summary>
	static Texture FaceSlot(string slot)
	{
		return TestScene.Human.Find("a0_0").GetComponent<Renderer>().sharedMaterial.GetTexture(slot);
	}

	/// <summary>
	/// The TryOnBase shares the scene's prefab root, body, hips list and TryOnManager, so its loads
	/// change the body the helpers read.
	/// </summary>
	static TryOnBase NewTryOn()
	{
		TestScene.Start();
		return new TryOnBase(GameObject.Find("prefabRicate").transform, TestScene.Human, AvatarSys.instance.hips, TryOnManager.instance);
	}

	[Fact]
	public void SetTextPutsSkinTexturesAndBodySetsTheSexAndItsUnderwear()
	{
		TestScene.Start();
		// Sent without running, so the queue can be read before anything loads: the body1 name has
		// already switched to man and queued both default underwear pieces.
		UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, "SetText", "body1_0");
		Assert.True(ExternalFunction.isMan);
		Assert.Equal(new[] { "c1_a_3-0", "b1_aa_1-1" }, ExternalFunction.instance.AllNeedLoadModelQueue.Select(c => c.command));
		FittingRoomScene.RunUntilIdle();
		Assert.Equal("body1_0", TestScene.MainTexture("body"));
		Assert.True(TestScene.Worn("c1_a"));
		// For the man the bra b1_aa is not worn; switching back to body2 puts it on again.
		Assert.False(TestScene.Worn("b1_aa"));
		TestScene.Send("SetText", "head1_0");
		Assert.Equal("head1_0", TestScene.MainTexture("head"));
		TestScene.Send("SetText", "body2_0");
		Assert.False(ExternalFunction.isMan);
		Assert.Equal("body2_0", TestScene.MainTexture("body"));
		Assert.True(TestScene.Worn("b1_aa"));
	}

	[Fact]
	public void SetTextAndroidLoadsNamedTexturesAndPicturesByPath()
	{
		TestScene.Start();
		// texName chooses the slot; a non-empty path loads the picture from it, an empty path
		// loads the named texture from the server.
		TestScene.Send("SetTextAndroid", "[{\"texName\":\"a0_3_5\",\"path\":\"" + Face + "\"},{\"texName\":\"head1_0\",\"path\":\"\"}]");
		Assert.Equal(8, FaceSlot("a0_3").width);
		Assert.Equal("head1_0", TestScene.MainTexture("head"));
		Assert.Empty(TestScene.Errors());
	}

	[Fact]
	public void SetTextModelPutsTheTextureOnTheWornModelsMaterial()
	{
		TestScene.Start();
		TestScene.Send("SetText_Model", "b2_us@HB");
		// Before the garment is worn its texture cannot be applied and an error is logged.
		Assert.Contains("ShowList dont contains modelName:b2_us", TestScene.Errors()[0]);
		TestScene.Send("S_Model", "b2_us_1-1");
		UnityPlayer.AndroidCalls.Clear();
		TestScene.Send("SetText_Model", "b2_us@HB");
		Assert.Equal("b2_us@HB", TestScene.MainTexture("b2_us"));
		Assert.Equal(new[] { "sucess3d,1" }, UnityPlayer.AndroidCalls);
		Assert.False(AvatarSys.instance.IsNeedDownload("b2_us@HB"));
	}

	[Fact]
	public void AddMaterialPutsTheTextureInTheSecondMaterialSlot()
	{
		TestScene.Start();
		TestScene.Send("S_Model", "b2_us_1-1");
		TestScene.Send("AddMaterial", "b2_us_1-2");
		Material[] mats = TestScene.Human.Find("b2_us").GetComponent<Renderer>().sharedMaterials;
		// The second texture goes into a second material slot and the first stays.
		Assert.Equal(new[] { "b2_us_1-1", "b2_us_1-2" }, mats.Select(m => m.mainTexture.name));
	}

	[Fact]
	public void ClearFacePutsTheDefaultFaceTexturesBack()
	{
		TestScene.Start();
		TestScene.Send("SetTextAndroid", "[{\"texName\":\"a0_1_2\",\"path\":\"" + Face + "\"},{\"texName\":\"a0_3_5\",\"path\":\"" + Face + "\"}]");
		Assert.Equal(8, TestScene.Human.Find("a0_1").GetComponent<Renderer>().sharedMaterial.mainTexture.width);
		TestScene.Send("ClearFace", "");
		Assert.Equal("a0_1_0", TestScene.MainTexture("a0_1"));
		Assert.Equal("a0_3_0", FaceSlot("a0_3").name);
	}

	[Fact]
	public void EmptyAndOddTextureNames()
	{
		TestScene.Start();
		// Empty names between commas are passed over without an error.
		TestScene.Send("SetText", ",,");
		Assert.Empty(TestScene.Errors());
		TestScene.Send("SetText", "");
		Assert.Equal("head2_0", TestScene.MainTexture("head"));
		// Names are trimmed and lowercased, UserFiles names are fetched as given.
		TestScene.Send("SetText", " HEAD1_0 ");
		Assert.Equal("head1_0", TestScene.MainTexture("head"));
		TestScene.Send("SetText", "UserFiles/Face1");
		// A UserFiles name keeps its case in the fetched URL; the fetch fails and the logged error
		// shows that URL.
		Assert.Contains(TestScene.Errors(), e => e.Contains("/UserFiles/Face1.assetbundle"));
	}

	[Fact]
	public void LoadFailuresAreLoggedAndTheQueueGoesOn()
	{
		TestScene.Start();
		TestScene.Send("SetText", "a0_3_9,head1_0");
		// a0_3_9 is missing on the server; the failure is logged and head1_0 after it still loads.
		Assert.Contains(TestScene.Errors(), e => e.Contains("load texture failed from server") && e.Contains("a0_3_9"));
		Assert.Equal("head1_0", TestScene.MainTexture("head"));
		UnityPlayer.Logs.Clear();
		TestScene.Send("SetTextAndroid", "[{\"texName\":\"body1_0\"");
		Assert.Contains(TestScene.Errors(), e => e.Contains("json=[{\"texName\":\"body1_0\""));
		// The sex follows the body1 name even though the JSON fails to parse and the body texture
		// stays body2_0.
		Assert.True(ExternalFunction.isMan);
		Assert.Equal("body2_0", TestScene.MainTexture("body"));
	}

	[Fact]
	public async Task TryOnBaseWearsSwapsAndTakesOff()
	{
		TryOnBase tryOn = NewTryOn();
		await tryOn.LoadSingle("b2_us_1-1");
		Assert.True(TestScene.Worn("b2_us"));
		Assert.Equal("b2_us_1-1", TestScene.MainTexture("b2_us"));
		Transform top = TestScene.Human.Find("b2_us");
		await tryOn.LoadSingle("b2_us_1-2");
		// A new texture for a worn model is put on the same transform; the same name again takes
		// the model off and clears its same-layer record.
		Assert.Same(top, TestScene.Human.Find("b2_us"));
		Assert.Equal("b2_us_1-2", TestScene.MainTexture("b2_us"));
		await tryOn.LoadSingle("b2_us_1-2");
		Assert.Null(TestScene.Human.Find("b2_us"));
		Assert.Null(tryOn.GetSameLayerModelName("b2"));
		await tryOn.LoadMultiple("c5_m01_b4_1");
		Assert.Equal("c5_m01_b4_1", TestScene.MainTexture("c5_m01_b4"));
		await tryOn.SetTex("a0_3_5", Face);
		Assert.Equal(8, FaceSlot("a0_3").width);
	}

	[Fact]
	public async Task TryOnBaseKeepsDefaultUnderwearExceptTheMansBra()
	{
		TryOnBase tryOn = NewTryOn();
		await tryOn.LoadSingle("c1_a_3-0");
		await tryOn.LoadSingle("c1_a_3-0");
		// Default underwear is not toggled off: wearing c1_a twice keeps it recorded.
		Assert.Equal("c1_a_3-0", tryOn.GetSameLayerModelName("c1"));
		ExternalFunction.isMan = true;
		await tryOn.LoadSingle("b1_aa_1-1");
		// For the man, LoadSingle of the bra records nothing; LoadMultiple wears it and a later
		// LoadSingle takes it off.
		Assert.Null(tryOn.GetSameLayerModelName("b1"));
		await tryOn.LoadMultiple("b1_aa_1-1");
		Assert.Equal("b1_aa_1-1", tryOn.GetSameLayerModelName("b1"));
		await tryOn.LoadSingle("b1_aa_1-1");
		Assert.Null(tryOn.GetSameLayerModelName("b1"));
	}

	[Fact]
	public async Task TryOnBaseFaceRecordTogglesAndH3GoesOnTheBody()
	{
		TryOnBase tryOn = NewTryOn();
		await tryOn.SetTex("a0_7_0", "");
		await tryOn.SetTex("a0_7_0", "");
		// The same a0_7 texture a second time takes the part off and a third time puts it back.
		Assert.False(TestScene.Worn("a0_7"));
		await tryOn.SetTex("a0_7_0", "");
		Assert.True(TestScene.Worn("a0_7"));
		// each slot keeps its own record, so a0_7 still comes off after an a0_5 texture
		await tryOn.SetTex("a0_5_0", "");
		await tryOn.SetTex("a0_7_0", "");
		Assert.False(TestScene.Worn("a0_7"));
		await tryOn.SetTex("H_3", "");
		Assert.Equal("H_3", TestScene.MainTexture("body"));

		// a full texture cache keeps the face texture in use
		typeof(TryOnBase).GetField("texMaxNum", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(tryOn, 1);
		string server = TestScene.NewFolder();
		File.WriteAllText(Path.Combine(server, "a0_3_1.assetbundle"), "{\"assets\":[{\"type\":\"Texture2D\",\"name\":\"a0_3_1\",\"width\":2,\"height\":2}]}");
		TestScene.Send("SetAndroidURL", new Uri(server + "/").AbsoluteUri + "{0}");
		await tryOn.SetTex("a0_3_1", "");
		Texture face = FaceSlot("a0_3");
		// The default server is restored before the garment load, and Assert.Same needs the very
		// object fetched earlier, not an equal texture loaded again.
		TestScene.Send("SetAndroidURL", TestScene.ServerUrl);
		await tryOn.LoadSingle("b2_us_1-1");
		tryOn.ClearFaceRecord();
		await tryOn.SetTex("a0_3_1", "");
		Assert.Same(face, FaceSlot("a0_3"));
	}
}
