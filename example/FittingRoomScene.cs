using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the fitting-room scene as the Unity player loads it, and runs frames the way the phone
/// does while the Android app's commands are worked off.
/// </summary>
public static class FittingRoomScene
{
	public const string MainObject = "Main";
	public const float FrameTime = 1f / 30f;

	public static GameObject Build(string persistentDataPath)
	{
		UnityPlayer.Reset();
		UnityPlayer.SetPersistentDataPath(persistentDataPath);

		GameObject container = new GameObject("ContainerAll");
		new GameObject("human").transform.parent = container.transform;
		new GameObject("prefabRicate");
		GameObject cube = new GameObject("Cube");
		cube.AddComponent<BoxCollider>();

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0, 0.85f, 4.5f);
		cameraObject.transform.eulerAngles = new Vector3(0, 180, 0);
		cameraObject.AddComponent<Camera>().fieldOfView = 30;

		GameObject backdrop = new GameObject("Backdrop");
		backdrop.transform.position = new Vector3(0, 1, -2);
		backdrop.AddComponent<MeshFilter>();
		backdrop.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "Backdrop" };
		backdrop.AddComponent<SenceTextureManager>();

		GameObject main = new GameObject(MainObject);
		ExternalFunction external = main.AddComponent<ExternalFunction>();
		external.skyMat = new Material(Shader.Find("Skybox/Procedural")) { name = "Sky" };
		external.snowMat = new Material(Shader.Find("Skybox/Cubemap")) { name = "Snow" };
		main.AddComponent<ObjectPool>();
		main.AddComponent<AvatarSys>();
		main.AddComponent<AnimationController>();
		main.AddComponent<TryOnManager>();
		main.AddComponent<DecorationsManager>();
		main.AddComponent<SpecialClothManager>();
		return main;
	}

	/// <summary>
	/// Runs frames until the command queues are empty and at least a second of game time has passed
	/// (a minute at most).
	/// </summary>
	public static void RunUntilIdle()
	{
		float start = Time.time;
		ExternalFunction ef = ExternalFunction.instance;
		while (Time.time - start < 60f)
		{
			UnityPlayer.RunFrame(FrameTime);
			bool queued = ef.AllNeedLoadModelQueue.Count > 0 || ef.AllNeedLoadTexQueue.Count > 0;
			if (!queued && Time.time - start >= 1f) break;
		}
	}

	/// <summary>
	/// One line per part of humanObject: name, active state and main texture.
	/// </summary>
	public static List<string> DescribeHuman()
	{
		List<string> lines = new List<string>();
		Transform human = GameObject.Find("ContainerAll/human/humanObject").transform;
		for (int i = 0; i < human.childCount; i++)
		{
			Transform part = human.GetChild(i);
			Renderer renderer = part.GetComponent<Renderer>();
			Texture texture = renderer != null && renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture : null;
			lines.Add(part.name + " active=" + part.gameObject.activeSelf + " texture=" + (texture != null ? texture.name : "none"));
		}
		return lines;
	}
}
