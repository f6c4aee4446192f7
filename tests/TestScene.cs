using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the fitting room through the example's code, with a fresh persistent folder and the
/// cloth-model content read as file:// URLs.
/// </summary>
public static class TestScene
{
	/// <summary>
	/// Found from this source file's compile-time path, so it resolves the same whatever directory
	/// the tests run from.
	/// </summary>
	public static readonly string ClothModels = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "stubs", "clothmodels"));

	static string SourceFile([CallerFilePath] string path = "")
	{
		return path;
	}

	public static string ServerUrl { get { return new Uri(ClothModels + "/").AbsoluteUri + "{0}"; } }

	/// <summary>Builds the scene, points it at the content and runs the start-up.</summary>
	public static void Start(string persistent = null)
	{
		// A fresh folder per call keeps one test's cache from serving another unless the test
		// passes its own.
		persistent = persistent ?? NewFolder();
		FittingRoomScene.Build(persistent);
		Send("SetAndroidURL", ServerUrl);
	}

	public static string NewFolder()
	{
		string path = Path.Combine(Path.GetTempPath(), "fittingroom-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	public static void Send(string method, string argument)
	{
		UnityPlayer.UnitySendMessage(FittingRoomScene.MainObject, method, argument);
		// Running until idle lets the loads the message starts finish, so checks after Send see
		// the result.
		FittingRoomScene.RunUntilIdle();
	}

	public static void Frames(int count, float deltaTime = FittingRoomScene.FrameTime)
	{
		for (int i = 0; i < count; i++)
		{
			UnityPlayer.RunFrame(deltaTime);
		}
	}

	public static Transform Human { get { return GameObject.Find("ContainerAll/human/humanObject").transform; } }

	public static string MainTexture(string part)
	{
		Texture tex = Human.Find(part).GetComponent<Renderer>().sharedMaterial.mainTexture;
		return tex != null ? tex.name : null;
	}

	public static bool Worn(string part)
	{
		Transform t = Human.Find(part);
		// A part that exists but is inactive counts as not worn.
		return t != null && t.gameObject.activeSelf;
	}

	public static string[] Errors()
	{
		// Every entry not starting with "Log:" counts, taking in both "Error:" and "Exception:"
		// entries.
		return UnityPlayer.Logs.Where(l => !l.StartsWith("Log:")).ToArray();
	}
}
