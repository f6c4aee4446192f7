/*
 * Loads skirt models from asset bundles, shows them on the avatar's hips skeleton, textures them
 * and keeps a record of each shown instance. GetModel caches a model's hidden prefab variants in
 * clothDic under the model name. LoadSingle and both RefreshPosition overloads pick the variant
 * whose name is the model name plus the manager's pants postfix. They take an instance from the
 * manager, rebind it to the hips bones with ChangeMesh and store it in record. GetTexture and
 * GetModel both read a cached local file unless AvatarSys reports that a download is needed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading.Tasks;
//此class用于配配百叠裙
public class SpecialClothBase
{
	protected Transform loadParent;
	protected List<Transform> hips;
	protected SpecialClothManager manager;
	/// <summary>
	/// Property ID looked up once so texture assignment avoids a string lookup on each call.
	/// </summary>
	public readonly int MAIN_TEX = Shader.PropertyToID ("_MainTex");
	/// <summary>
	/// Model name to its lowercased, inactive prefab variants under loadParent, filled by GetModel.
	/// </summary>
	public Dictionary<string,List<GameObject>> clothDic = new Dictionary<string, List<GameObject>> ();
	/// <summary>
	/// Instances currently shown, each paired with the texture name it wears; the last entry is the
	/// one the refresh methods act on.
	/// </summary>
	public List<RecordData> record = new List<RecordData> ();

	public SpecialClothBase ()
	{
	}

	public SpecialClothBase (Transform loadParent, List<Transform> hips, SpecialClothManager manager)
	{
		this.loadParent = loadParent;
		this.hips = hips;
		this.manager = manager;
	}

	public void RemoveAll ()
	{
		// Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
		for (int i = record.Count - 1; i >= 0; i--) {
			RecordData r = record [i];
			manager.Dspawn (r.mModel.gameObject);
			record.RemoveAt (i);
		}
	}

	public virtual async Task LoadSingle (string texName)
	{
		// Choosing a texture that is already worn toggles it off.
		RecordData r = record.Find (item => item.mTexName == texName);
		//记录中有这条数据说明裙子已经配过了，只要从记录中清除
		if (r != null) {
			manager.Dspawn (r.mModel.gameObject);
			record.Remove (r);
			return;
		}

		// The model name is everything before the last underscore, e.g. "c8_m06_a_2" gives
		// "c8_m06_a"; a texName with no underscore makes Substring throw.
		string modelName = texName.Substring (0, texName.LastIndexOf ("_"));
		// Same model with a different texture: only the texture is swapped and the instance is
		// kept.
		r = record.Find (item => item.mModel.name.StartsWith (modelName));

		if (r != null) {
			Texture2D texture = await GetTexture (texName);
			if (texture != null) {
				ReplaceTexture (r.mModel.gameObject, texture);
				r.mTexName = texName;
				// The local version is updated only when the texture loaded.
				AvatarSys.instance.UpdateLocalVersion (texName);
			}
			return;
		} else {
			//本身effect下可能有模型，就需要先移除掉一个
			if (record.Count > 0) {
				r = record[record.Count - 1];
				manager.Dspawn (r.mModel.gameObject);
				record.Remove (r);
			}
		}

		if (!clothDic.ContainsKey (modelName)) {
			// A failed GetModel leaves no entry, so the lookup below returns null and the error
			// branch logs it.
			await GetModel (modelName);
		}

		string showName = modelName + manager.GetPostfixByPantsName ();

		GameObject show = GetShowModelByPants (modelName, showName);
		if (show != null) {
			// The instance is taken from the pool by the variant's name and then given the
			// variant's mesh, bones and materials.
			GameObject instance = manager.Create (show.name);
			ChangeMesh (show, instance);
			Texture2D texture = await GetTexture (texName);
			if (texture != null) {
				ReplaceTexture (instance, texture);
			} else {
				Debug.LogError ("tex download fail, texName="+texName);
			}
			// The instance is recorded and shown even when the texture failed, keeping whatever
			// texture the shared material already had.
			instance.SetActive (true);

			r = new RecordData ();
			r.mModel = instance.transform;
			r.mTexName = texName;
			record.Add (r);
			if (texture != null)
				AvatarSys.instance.UpdateLocalVersion (texName);
		} else {
			Debug.LogError ("showName not find, showName="+showName);
		}
	}

	/// <summary>
	/// Puts the worn skirt back in the pool and records a fresh instance of the shape for the worn
	/// trousers.
	/// </summary>
	public void RefreshPosition ()
	{
		if (record.Count > 0) {
			RecordData r = record [record.Count - 1];
			string modelName = r.mTexName.Substring (0, r.mTexName.LastIndexOf ("_"));
			string showName = modelName + manager.GetPostfixByPantsName ();
			GameObject show = GetShowModelByPants (modelName, showName);
			if (show != null) {
				manager.Dspawn (r.mModel.gameObject);
				GameObject instance = manager.Create (show.name);
				ChangeMesh (show, instance);
				instance.SetActive (true);
				r.mModel = instance.transform;
			}
		}
	}

	/// <summary>
	/// Rebuilds the last recorded skirt for the named trousers, but only while that skirt is
	/// active; the old instance is returned to the pool before the new variant is looked up.
	/// </summary>
	public void RefreshPosition (string pantName)
	{
		if (record.Count > 0) {
			RecordData r = record [record.Count - 1];
			if (r.mModel.gameObject.activeSelf) {
				manager.Dspawn (r.mModel.gameObject);
				string modelName = r.mTexName.Substring (0, r.mTexName.LastIndexOf ("_"));
				string showName = modelName + manager.GetPostfixByPantsName (pantName);
				GameObject show = GetShowModelByPants (modelName, showName);
				if (show != null) {
					GameObject instance = manager.Create (show.name);
					ChangeMesh (show, instance);
					instance.SetActive (true);
					r.mModel = instance.transform;
				}
			}
		}
	}

	protected void ReplaceTexture (GameObject target, Texture2D tex)
	{
		SkinnedMeshRenderer body = target.GetComponentInChildren<SkinnedMeshRenderer> ();
		if (body != null) {
			// Writes to the shared material, so every renderer using it, including the cached
			// prefab, shows the new texture.
			body.sharedMaterial.SetTexture (MAIN_TEX, tex);
		}
	}

	public virtual async Task GetModel (string modelName)
	{
		AssetBundle assetBundle = null;
		string url = string.Format(AssetBundleController.SERVER_PATH_ANDROID, modelName + ".assetbundle");
		string localPath = Application.persistentDataPath + Path.DirectorySeparatorChar + modelName;
		// A cached file is used only when it exists and AvatarSys does not ask for a fresh
		// download; otherwise the bytes are downloaded, loaded from memory and written to
		// persistentDataPath.
		if (File.Exists (localPath) && !AvatarSys.instance.IsNeedDownload(modelName)) {
			assetBundle = await AssetBundle.LoadFromFileAsync (localPath);
		} else {
			byte[] data = await AssetBundleController.DownloadRawDataAsync (url);
			assetBundle = await AssetBundle.LoadFromMemoryAsync (data);
			AssetBundleController.assetController.CreateAssetFile (Application.persistentDataPath, modelName, data, data.Length, false); 
		}

		if (assetBundle == null) {
			Debug.LogError ("加载模型失败");
			return;
		}
		GameObject[] gos = assetBundle.LoadAllAssets<GameObject> ();
		List<GameObject> gosCache = new List<GameObject> ();
		Material[] materials = null;
		for (int i = 0; i < gos.Length; i++) {
			// Shaders are re-resolved by name through Shader.Find, and only until one renderer's
			// materials are captured.
			if (materials == null) {
				SkinnedMeshRenderer smrs = gos [i].GetComponentInChildren<SkinnedMeshRenderer> ();
				if (smrs.sharedMaterials != null) {
					for (int val = 0; val < smrs.sharedMaterials.Length; val++) {
						smrs.sharedMaterials [val].shader = Shader.Find (smrs.sharedMaterials [val].shader.name);
					}	
				}
				materials = smrs.sharedMaterials;
			}
			// Names are lowercased, so the showName compared in GetShowModelByPants must be
			// lowercase too.
			gos [i].name = gos [i].name.ToLower ();
			gos [i].transform.parent = loadParent;
			gos [i].SetActive (false);
			gosCache.Add (gos [i]);
		}
		clothDic [modelName] = gosCache;

		// Unloading with false frees the bundle but keeps the prefabs already loaded from it.
		assetBundle.Unload (false);
		await Resources.UnloadUnusedAssets ();
		AvatarSys.instance.UpdateLocalVersion(modelName);
		return;
	}

	protected void ChangeMesh (GameObject source, GameObject target, Material[] materials = null)
	{
		SkinnedMeshRenderer sourceS = source.GetComponentInChildren<SkinnedMeshRenderer>();
		SkinnedMeshRenderer targetS = target.GetComponentInChildren<SkinnedMeshRenderer>();
		List<Transform> bones = new List<Transform>();
		for (int i = 0; i < sourceS.bones.Length; i++)
		{
			// Each source bone is matched by name against the hips transforms; bones with no match
			// are left out, so the array can be shorter than the source's.
			Transform bone = hips.Find(h => h.name == sourceS.bones[i].name);
			if (bone != null)
			{
				bones.Add(bone);
			}
		}
		targetS.bones = bones.ToArray();
		targetS.sharedMesh = sourceS.sharedMesh;
		if (materials != null)
		{
			targetS.sharedMaterials = materials;
		}
		else
		{
			targetS.sharedMaterials = sourceS.sharedMaterials;
		}
	}

	/// <summary>
	/// Gets the show model by pants.
	/// </summary>
	/// <returns>The show model by pants.</returns>
	/// <param name="modelName">模型的名字. eg.c8_m06_a</param>
	/// <param name="showName">配搭时的显示名字. eg.c8_m06_a_4</param>
	protected GameObject GetShowModelByPants (string modelName, string showName)
	{
		// Null when modelName was never loaded, for example after GetModel failed.
		List<GameObject> gos;
		if (!clothDic.TryGetValue (modelName, out gos)) {
			return null;
		}
		for (int i = 0; i < gos.Count; i++) {
			if (gos [i].name == showName) {
				return gos [i];
			}
		}
		return null;
	}

	protected async Task<Texture2D> GetTexture(string texName)
	{
		//首先尝试从本地加载。
		Texture2D texture = await LoadModel (texName) as Texture2D;
		return texture;
	}

	protected async Task<UnityEngine.Object> LoadModel(string modelName)
	{
		string localPath = Application.persistentDataPath + Path.DirectorySeparatorChar + modelName;
		UnityEngine.Object result = null;
		// Same local-versus-download rule as GetModel, here returning a single asset by name.
		if (File.Exists (localPath) && !AvatarSys.instance.IsNeedDownload (modelName)) {
			result = await AssetBundleController.LoadAssetBundleFromFileAsync<UnityEngine.Object> (localPath, modelName);
		}else {
			result = await AssetBundleController.assetController.LoadModelForAndroid (modelName);
		}
		return result;
	}

}
