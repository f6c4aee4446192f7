/*
 * Holds skirt handlers by key and lets external code load, refresh or clear them, while giving the
 * handlers the pool and the pants postfix. Awake publishes the instance. Start registers one
 * handler under "c8", rooted at the "prefabRicate" object and the avatar's hips. Keys with no
 * handler are ignored, and calls made before Start find none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;

//百叠裙等配到身上的素材在此类中管理
public class SpecialClothManager : MonoBehaviour
{
	public ExternalFunction ExecuteFunx;
	public static SpecialClothManager instance;

	private Transform prefabRicate;
	private Dictionary<string,SpecialClothBase> specialClothDic = new Dictionary<string, SpecialClothBase> ();

	private void Awake ()
	{
		instance = this;
	}

	private void Start ()
	{
		prefabRicate = GameObject.Find ("prefabRicate").transform;
		SpecialClothBase ss = new SpecialClothBase (prefabRicate, AvatarSys.instance.hips, this);
		specialClothDic ["c8"] = ss;
	}

	public async Task LoadSingle (string texName, string key)
	{
		if (specialClothDic.ContainsKey (key))
		{
			await specialClothDic[key].LoadSingle (texName);
		}
	}

	public void RefreshPostion (string pantName, string key = "c8")
	{
		if (specialClothDic.ContainsKey (key))
		{
			specialClothDic[key].RefreshPosition (pantName);
		}
	}

	/// <summary>
	/// Asks TryOnManager for the worn "c5" trousers and falls back to "_5" when none is returned.
	/// </summary>
	public string GetPostfixByPantsName ()
	{
		string pant = TryOnManager.instance.GetPostfixByPantsName ("c5");
		if (string.IsNullOrEmpty (pant)) {
			return "_5";
		} else {
			return GetPostfixByPantsName (pant);
		}
	}

	public string GetPostfixByPantsName (string pantName)
	{
		// The third underscore-separated part, minus its first character, becomes the postfix,
		// e.g. "c5_m02_a3" gives "_3"; names with fewer than three parts throw.
		string[] ss = pantName.Split (new char[]{ '_' });
		string num = ss [2];
		return "_" + num.Substring (1);
	}

	public GameObject Create (string name)
	{
		return AvatarSys.instance.CreateChild(name);
	}

	public void RemoveAll ()
	{
		foreach (var kVp in specialClothDic)
		{
			kVp.Value.RemoveAll ();
		}
	}

	public void Dspawn (GameObject go)
	{
		AssetBundleController.assetController.Dspawn (go);
	}
}
