using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.Networking;
using UnityEngine.Events;



public class AssetBundleController : MonoBehaviour
{
#if (UNITY_WEBGL || UNITY_IPHONE || UNITY_ANDROID) && (!UNITY_EDITOR)
    public static string SERVER_PATH_WEBGL = "http://www.clothmodels.example/d/mgl/{0}";
    public static string SERVER_PATH_ANDROID = "http://www.clothmodels.example/u3d/colthmodel/{0}";
#else
    public static string SERVER_PATH_WEBGL= "http://www.clothmodels.example/d/mgl/{0}";
    public static string SERVER_PATH_ANDROID = "http://www.clothmodels.example/u3d/colthmodel/{0}";
#endif    
#if (UNITY_WEBGL || UNITY_IPHONE || UNITY_ANDROID) && (!UNITY_EDITOR)
    public const string SERVER_SENCE_PATH = "http://www.clothmodels.example/d/bgc/{0}";
    public const string LOCAL_PATH_WEBGL = "http://local.cef.clothmodels.example/mgl/";
    public const string LOCAL_FACE_PATH_WEBGL = "http://local.cef.clothmodels.example/";
#else
    public const string SERVER_SENCE_PATH = "http://www.clothmodels.example/d/bgc/{0}";
    public const string LOCAL_PATH_WEBGL = "http://local.cef.clothmodels.example/mgl/";
    public const string LOCAL_FACE_PATH_WEBGL = "http://local.cef.clothmodels.example/";
#endif
    public static AssetBundleController assetController;

    public bool isLoadTex = false;
    private Transform root;
    private Transform KnotManagerRoot;

    private Transform rootObj;
    private GameObject loading;
    private bool isActiveLoading = false;
    private string _prefixStr = string.Empty;
    private GameObject obj;

    private Dictionary<string, string[]> priorNameDic = new Dictionary<string, string[]>();
    private Dictionary<string, KnotManager> knotManagerMap = new Dictionary<string, KnotManager>();

    private string _nudeModelName =string.Empty;

    public int TexFlage = 0;

    private List<string> _nudeModelList = new List<string>();
    private string ImgTexName = string.Empty;

    private bool _isDouble = false;

    private List<string> pifuList = new List<string>()
    {
        "body2_0","head2_0","hand2_0","body1_0","head1_0","hand1_0","a0_0_0","a0_1_0","a0_2_0", "a0_3_0", "a0_4_0", "a0_5_0", "a0_6_0", "a0_7_0", "a0_8_0", "a0_9_0"
    };

    private List<string> fixedChild = new List<string>() { "a0_0", "a0_1", "a0_5", "a0_7", "body", "H1", "hand", "head" };

    public bool isLoad = false;
    public bool isTextureLoad = false;
    public bool isLoadModelArray = false;
    public bool isLoadTexArray = false;

    public ExternalFunction ExecuteFunx;

    private void Awake()
    {
        AssetBundleController.assetController = this;
        _texSwitch = new Dictionary<string, string>();
        _nudeModelList = new List<string>();
        _skinnedMeshObj = new Dictionary<string, List<string>>();
        _SchemeInitListDouble = new List<string>();
        _doubleShow = new List<string>();
        _needDelete = new List<string>();    
    }

    private void Start()
    {
        root = GameObject.Find("prefabRicate").transform;
        rootObj = GameObject.Find("ContainerAll/human/humanObject").transform;
        loading = GameObject.Find("loading");
    }

    private void LateUpdate()
    {
        AnimationController.ac.AdditionalBone(true);
    }

    //Old param
    public void LoadCategory(string modelName)
    {
        modelNameArray = modelName.Split('_');
        _prefixStr = modelNameArray[0];
        if (modelName.Contains("UserFiles") || modelNameArray.Length == 2)
        {
            isLoad = false;
            Debug.LogError("old param!!! modelName:" + modelName);
            return;
        }
        _isDouble = false;
        LoadAssetSchemeTwo(modelName);
    }

    public void LoadCategoryArray(string[] modelNames)
    {
        List<string> needLoadList = new List<string>();
        for (int i = 0; i < modelNames.Length; i++)
        {
            string model = modelNames[i];
            if (string.IsNullOrEmpty(model))
            {
                continue;
            }
            string key = model.Substring(0, 2);
            if (model.Contains("UserFiles"))
            {
                key = "a0";
            }
            if (_texSwitch.ContainsKey(key))
            {
                if (_texSwitch[key] == model)
                {
                    Transform temp = rootObj.Find(key);
                    if (temp == null || !temp.gameObject.activeSelf)
                    {
                        needLoadList.Add(model);
                    }
                }
                else
                {
                    needLoadList.Add(model);
                }
            }
            else
            {
                needLoadList.Add(model);
            }
        }
        if (needLoadList.Count > 0)
        {
            needLoadList.Sort(delegate(string a, string b)
            {
                string prefix1 = a.Substring(1,1);
                string prefix2 = b.Substring(1,1);
                return prefix1.CompareTo(prefix2);
            });
            StopCoroutine("LoadModelOneByOne");
            isLoad = false;
            StartCoroutine("LoadModelOneByOne", needLoadList.ToArray());
        }
    }

    private IEnumerator LoadModelOneByOne(string[] modelNames)
    {
        int index = -1;
        while (true)
        {
            if (!isLoad)
            {
                index++;
                if (index >= modelNames.Length)
                {
                    break;
                }
                string modelName = modelNames[index];
                isLoad = true;
                LoadCategory(modelName);
            }
            else
            {
                yield return null;
            }
        }
        isLoad = false;
        ExternalFunction.ExternalCall("sucess3d", 1);
    }

    public void LoadTextures(TextureData[] textures)
    {
        List<TextureData> realTextures = new List<TextureData>();
        for (int i = 0; i < textures.Length; i++)
        {
            if (!string.IsNullOrEmpty(textures[i].texName))
            {
                realTextures.Add(textures[i]);
            }
        }
        StopCoroutine("LoadTextureOneByOne");
        isTextureLoad = false;
        StartCoroutine("LoadTextureOneByOne", realTextures.ToArray());
    }

    private IEnumerator LoadTextureOneByOne(TextureData[] textures)
    {
        int index = -1;
        while (true)
        {
            if (!isTextureLoad)
            {
                index++;
                if (index >= textures.Length)
                {
                    break;
                }
                string textureName = textures[index].texName;
                isTextureLoad = true;
                LoadTexture(textureName, textures[index].path);
            }
            else
            {
                yield return null;
            }
        }
        isTextureLoad = false;
        ExternalFunction.ExternalCall("sucess3d", 1);
    }

    public bool FileInfo(string modelName)
    {
        string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + modelName;
        if (!IsInsideFolder(Application.persistentDataPath, filePath))
        {
            return false;
        }
        return File.Exists(filePath);
    }

    private static bool IsInsideFolder(string folder, string filePath)
    {
        string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.DirectorySeparatorChar.ToString() : folder)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(filePath);
        return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
    }

    //Old param
    public void LoadOtherTextureForModel(string modelName, string textureName)
    {
        bool isShown = AvatarSys.instance.HasSameModel(modelName);
        if (!isShown)
        {
            Debug.LogError("ShowList dont contains modelName:" + modelName);
            return;
        }
        Transform rootModel = rootObj.Find(modelName);
        if (rootModel == null)
        {
            Debug.LogError("rootObj dont contain modelName:" + modelName);
            return;
        }
        SkinnedMeshRenderer skinMeshRender = rootModel.GetComponent<SkinnedMeshRenderer>();
        if (skinMeshRender == null)
        {
            Debug.LogError("modelName dont contain SkinnedMeshRenderer, modelName:" + modelName);
            return;
        }
        string prefix = textureName.Substring(0, textureName.LastIndexOf("_"));
        Material mat = null;
        for (int i = 0; i < skinMeshRender.materials.Length; i++)
        {
            if (skinMeshRender.materials[i].name.StartsWith(prefix))
            {
                mat = skinMeshRender.materials[i];
                break;
            }
        }
        if (mat != null)
        {
            LoadOtherTexture(textureName, mat);
        }
        else
        {
            Debug.LogError("Material is null Material name:" + prefix);
        }
    }

    private void LoadOtherTexture(string textureName, Material mat)
    {
        if (FileInfo(textureName) && !AvatarSys.instance.IsNeedDownload(textureName))
        {
            StartCoroutine(LoadOtherTextureByLocal(textureName, mat, new Action<string, Material, Texture2D>(this.LoadOtherTextureCallBack)));
        }
        else
        {
            StartCoroutine(LoadOtherTextureByServerForAndroid(textureName, mat, new Action<string, Material, Texture2D>(this.LoadOtherTextureCallBack)));
        }
    }

    private void LoadOtherTextureCallBack(string textureName, Material mat, Texture2D tex)
    {
        mat.SetTexture("_MainTex", tex);
        AvatarSys.instance.UpdateLocalVersion(textureName);
        ExternalFunction.ExternalCall("sucess3d", 1);
    }

    private IEnumerator LoadOtherTextureAssetBundleAndroid(string textureName, Material mat, Action<string, Material, Texture2D> callBack)
    {
        string url = LOCAL_PATH_WEBGL + textureName + ".assetbundle";
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                if (callBack != null)
                {
                    callBack(textureName, mat, www.assetBundle.LoadAsset(textureName) as Texture2D);
                }
                www.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                string serverUrl = "http://www.clothmodels.example/d/mgl/" + textureName + ".assetbundle";
                WWW www2 = new WWW(serverUrl);
                yield return www2;
                if (www2.isDone)
                {
                    if (string.IsNullOrEmpty(www2.error))
                    {
                        if (callBack != null)
                        {
                            callBack(textureName, mat, www2.assetBundle.LoadAsset(textureName) as Texture2D);
                        }
                        www2.assetBundle.Unload(false);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        Debug.LogError("Download texture error, texture name:" + textureName);
                    }
                }
            }
        }
    }

    #region load other texture
    private IEnumerator LoadOtherTextureAssetBundle(string textureName, Material mat, Action<string, Material, Texture2D> callBack)
    {
        string url = LOCAL_PATH_WEBGL + textureName + ".assetbundle";
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                if (callBack != null)
                {
                    callBack(textureName, mat, www.assetBundle.LoadAsset(textureName) as Texture2D);
                }
                www.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                string serverUrl = "http://www.clothmodels.example/d/mgl/" + textureName + ".assetbundle";
                WWW www2 = new WWW(serverUrl);
                yield return www2;
                if (www2.isDone)
                {
                    if (string.IsNullOrEmpty(www2.error))
                    {
                        if(callBack != null)
                        {
                            callBack(textureName, mat, www2.assetBundle.LoadAsset(textureName) as Texture2D);
                        }
                        www2.assetBundle.Unload(false);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        Debug.LogError("Download texture error, texture name:" + textureName);
                        ExecuteFunx.LoadNextFormModelList(true);
                    }
                }
            }
        }
    }
    #endregion

    public void RemoveSameLayerModel(string prefix)
    {
        Transform rootModel = null;
        string modelName = AvatarSys.instance.GetSameLayerModelName(prefix);
        if (!string.IsNullOrEmpty(modelName))
        {
            rootModel = rootObj.Find(modelName);
            if (rootModel == null)
            {
                Debug.LogError("rootObj dont contain node1:" + modelName);
            }
            else
            {
                Dspawn(rootModel.gameObject);
            }
            AvatarSys.instance.RemoveSameModelName(modelName);
        }
    }

    public bool IsLoad(string modelName)
    {
        return _nudeModelList.Contains(modelName);
    }

    public void AddLoaded(string modelName)
    {
        _nudeModelList.Add(modelName);
    }

    public void RemoveLoaded(string modelName)
    {
        if (_nudeModelList.Contains(modelName))
        {
            _nudeModelList.Remove(modelName);
        }
    }

    private string[] modelNameArray;
    private void LoadAssetSchemeTwo(string modelName)
    {
        ImgTexName = modelName;
        _nudeModelName = modelName.Substring(0, modelName.LastIndexOf("_"));
        if (modelName.Contains("c5"))
        {
            AnimationController.ac.ChangD6Bone(false, null);
            SpecialClothManager.instance.RefreshPostion(modelName, "c8");
        }
        if (!_nudeModelList.Contains(_nudeModelName))
        {
            string sameLayerName = AvatarSys.instance.GetSameLayerModelName("d5");
            if (!string.IsNullOrEmpty(sameLayerName) && _nudeModelName.Contains("d5"))
            {
                if (!_texSwitch.ContainsKey(sameLayerName))
                {
                    AvatarSys.instance.RemoveSameModelName(sameLayerName);
                    isLoad = false;
                    Debug.LogError("rootObj dont contain node4:" + _nudeModelName + " modelName:" + modelName);
                    ExecuteFunx.LoadNextFormModelList(true);
                    return;
                }
            }
            _nudeModelList.Add(_nudeModelName);
            LoadAsset(_nudeModelName);
            return;
        }
        Transform rootModel = null;
        GameObject obj = null;
	    if (!_texSwitch.ContainsKey(_nudeModelName))
        {
            if (_nudeModelList.Contains(_nudeModelName))
            {
                _nudeModelList.Remove(_nudeModelName);
            }
            AvatarSys.instance.RemoveSameModelName(_nudeModelName);
            isLoad = false;
            Debug.LogError("_texSwitch dont contains key:" + _nudeModelName + " modelName:" + modelName);
            ExecuteFunx.LoadNextFormModelList(true);
            return;
        }
        string curName = _texSwitch[_nudeModelName];
        string novelName = curName.Substring(0, curName.LastIndexOf("_"));
        bool isShown = AvatarSys.instance.HasSameModel(_nudeModelName);
        if (isShown)
        {
            rootModel = rootObj.Find(_nudeModelName);
            if (rootModel == null)
            {
                if (_nudeModelList.Contains(_nudeModelName))
                {
                    _nudeModelList.Remove(_nudeModelName);
                }
                AvatarSys.instance.RemoveSameModelName(_nudeModelName);
                isLoad = false;
                Debug.LogError("rootObj dont contain node5:" + _prefixStr + " modelName:" + modelName);
                ExecuteFunx.LoadNextFormModelList(true);
                return;
            }
            if (!modelName.Equals(curName))
            {
                LoadTexture(ImgTexName);
                return;
            }
            if (_nudeModelName.Contains("d5"))
            {
                AdjustShoes(_nudeModelName, true);
            }
            ChangeC5Bone(false);
            AvatarSys.instance.RemoveSameModelName(_nudeModelName);
            Dspawn(rootModel.gameObject);
            isLoad = false;
            //------------人女图默认调整绑点被删--------
            if (!ExternalFunction.isMan && _nudeModelName.StartsWith("b1"))
            {
                ExecuteFunx.S_Model("b1_aa_1-1");
            }
            //------------人女图默认调整绑点被删--------
            //--------------人女图默认垫高胸罩
            if (_nudeModelName.StartsWith("c1"))
            {
                ExecuteFunx.S_Model("c1_a_3-0");
            }
            //--------------人女图默认垫高胸罩
            if (!isLoadModelArray)
            {
                ExternalFunction.ExternalCall("sucess3d", 1);
                ExecuteFunx.LoadNextFormModelList(true);
            }
            return;
        }
        else
        {
            string showListName = AvatarSys.instance.GetSameLayerModelName(_prefixStr);
            if (!string.IsNullOrEmpty(showListName))
            {
                rootModel = rootObj.Find(showListName);
                if (rootModel == null)
                {
                    Debug.LogError("rootObj dont contain node1:" + showListName);
                    ExecuteFunx.LoadNextFormModelList(true);
                }
                else
                {
                    obj = rootModel.gameObject;
                    Dspawn(obj);
                }
                AvatarSys.instance.RemoveSameModelName(showListName);
            }
            obj = AvatarSys.instance.CreateChild(_nudeModelName);
            AvatarSys.instance.ShowListAdd(_nudeModelName);
            OptionAvatarSys(obj, priorNameDic[_nudeModelName], false);
            if (!modelName.Equals(curName))
            {
                LoadTexture(ImgTexName);
                return;
            }
            if (_nudeModelName.Contains("d5"))
            {
                AdjustShoes(_nudeModelName, false);
            }
            ChangeC5Bone(true);
            obj.SetActive(true);
            isLoad = false;
            if (!isLoadModelArray)
            {
                ExternalFunction.ExternalCall("sucess3d", 1);
                ExecuteFunx.LoadNextFormModelList(true);
            }
        }
    }

    public void LoadDoubleModel(string modelName)
    {
        isLoadTex = false;
        isLoadModelArray = false;
        _isDouble = true;
        ImgTexName = modelName;
        modelNameArray = modelName.Split('_');
        if (modelName.Contains("UserFiles") || modelNameArray.Length == 2)
        {
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError("old param!!! modelName:" + modelName);
            return;
        }
        _prefixStr = modelNameArray[0];
        _nudeModelName = modelName.Substring(0, modelName.LastIndexOf('_'));
        if (modelName.Contains("c5"))
        {
            AnimationController.ac.ChangD6Bone(false, null);
        }
        if (!_nudeModelList.Contains(_nudeModelName))
        {
            _nudeModelList.Add(_nudeModelName);
            LoadAsset(_nudeModelName);
            return;
        }
        Transform rootModel = null;
        GameObject obj = null;
        if (!_texSwitch.ContainsKey(_nudeModelName))
        {
            if (_nudeModelList.Contains(_nudeModelName))
            {
                _nudeModelList.Remove(_nudeModelName);
            }
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError("rootObj dont contain node2:" + _nudeModelName + " modelName:" + modelName);
            return;
        }
        string curName = _texSwitch[_nudeModelName];
        string novelName = curName.Substring(0, curName.LastIndexOf("_"));
        bool isShown = AvatarSys.instance.HasSameModel(_nudeModelName);
        if (isShown)
        {
            rootModel = rootObj.Find(_nudeModelName);
            if (rootModel == null)
            {
                if (_nudeModelList.Contains(_nudeModelName))
                {
                    _nudeModelList.Remove(_nudeModelName);
                }
                isLoad = false;
                ExecuteFunx.LoadNextFormModelList(true);
                Debug.LogError("rootObj dont contain node3:" + _prefixStr + " modelName:" + modelName);
                return;
            }
            if (!modelName.Equals(curName))
            {
                LoadTexture(ImgTexName);
                return;
            }
            AvatarSys.instance.RemoveSameModelName(_nudeModelName);
            Dspawn(rootModel.gameObject);
            if (_nudeModelName.Contains("d5"))
            {
                rootObj.transform.localPosition = Vector3.zero;
                string sameName = AvatarSys.instance.GetSameLayerModelName("d5");
                if (!string.IsNullOrEmpty(sameName))
                {
                    AdjustShoes(sameName, false);
                }
            }
            ChangeC5Bone(false);
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            ExternalFunction.ExternalCall("sucess3d", 1);
            return;
        }
        else
        {
            obj = AvatarSys.instance.CreateChild(_nudeModelName);
            AvatarSys.instance.ShowListAdd(_nudeModelName);
            OptionAvatarSys(obj, priorNameDic[_nudeModelName], false);
            if (!modelName.Equals(curName))
            {
                obj.SetActive(false);
                LoadTexture(ImgTexName);
                return;
            }
            if (_nudeModelName.Contains("d5"))
            {
                AdjustShoes(_nudeModelName, false);
            }
            ChangeC5Bone(true);
            obj.SetActive(true);
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            ExternalFunction.ExternalCall("sucess3d", 1);
        }
    }

    public void AdjustShoes(string name, bool flag)
    {
        if (priorNameDic.ContainsKey(name))
        {
            string[] s = priorNameDic[name];
            AvatarSys.instance.AdjustShoesRotation(s[2], s[3], flag, _nudeModelName);
        }
        else
        {
            Debug.LogError("priorNameDic dont contains key:" + name);
        }
    }

    public void AdjustShoesHight(string name, bool flag)
    {
        if (priorNameDic.ContainsKey(name))
        {
            string[] s = priorNameDic[name];
            AvatarSys.instance.AdjustShoesHight(s[2], s[3], flag);
        }
        else
        {
            Debug.LogError("priorNameDic dont contains key:" + name);
        }
    }

    public void AdjustShoesAnimation(string name, bool flag)
    {
        if (priorNameDic.ContainsKey(name))
        {
            string[] s = priorNameDic[name];
            AvatarSys.instance.AdjustShoesAnimation(s[2], s[3], flag, _nudeModelName);
        }
        else
        {
            Debug.LogError("priorNameDic dont contains key:" + name);
        }
    }

    private void LoadTexCallBack(GameObject go)
    {
        if (AvatarSys.instance.delayDestoryDic.ContainsKey(go.name))
        {
            Dspawn(AvatarSys.instance.delayDestoryDic[go.name]);
            AvatarSys.instance.delayDestoryDic.Remove(go.name);
        }
        if (!go.activeSelf)
        {
            go.SetActive(true);
            if (_nudeModelName.Contains("d5"))
            {
                string[] s = priorNameDic[_nudeModelName];
                AvatarSys.instance.AdjustShoesRotation(s[2], s[3], false, _nudeModelName);
            }
        }
        ChangeC5Bone(true);
        isLoad = false;
        AvatarSys.instance.UpdateLocalVersion(ImgTexName);
        if (!isLoadModelArray)
        {
            ExternalFunction.ExternalCall("sucess3d", 1);
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }

    public void ChangeC5Bone(bool flag)
    {
        if (flag)
        {
            if (_nudeModelName.Contains("c5"))
            {
                string name = AvatarSys.instance.GetSameLayerModelName("d5");
                if (!string.IsNullOrEmpty(name))
                {
                    Transform temp = rootObj.Find(name);
                    if (temp != null && temp.gameObject.activeSelf)
                    {
                        AnimationController.ac.ChangD6Bone(true, _nudeModelName);
                    }
                }
            }
            if (_nudeModelName.Contains("d5"))
            {
                string name = AvatarSys.instance.GetSameLayerModelName("c5");
                if (!string.IsNullOrEmpty(name))
                {
                    Transform temp = rootObj.Find(name);
                    if (temp != null && temp.gameObject.activeSelf)
                    {
                        AnimationController.ac.ChangD6Bone(true, name);
                    }
                }
            }
        }
        else
        {
            if (_nudeModelName.Contains("d5"))
            {
                string name = AvatarSys.instance.GetSameLayerModelName("c5");
                if (!string.IsNullOrEmpty(name))
                {
                    Transform temp = rootObj.Find(name);
                    //---------------double
                    if (_isDouble)
                    {
                        string sameName = AvatarSys.instance.GetSameLayerModelName("d5");
                        AnimationController.ac.ChangD6Bone(false, null);
                        if (temp != null && temp.gameObject.activeSelf && !string.IsNullOrEmpty(sameName))
                        {
                            AnimationController.ac.ChangD6Bone(true, name);
                        }
                    }
                    //-------------double
                    else
                    {
                        if (temp != null && temp.gameObject.activeSelf)
                        {
                            AnimationController.ac.ChangD6Bone(false, null);
                        }
                    }
                }
            }
        }
    }

    public SerializerUtil DeserializeLocalVersion()
    {
        string path = Application.persistentDataPath + Path.DirectorySeparatorChar + "version.bin";
        try
        {
            SerializerUtil serializer = new SerializerUtil();
            serializer.DeserializeLocal(path);
            return serializer;
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }

    public IEnumerator DeserializeServerVersion(SerializerUtil su)
    {
        string url = String.Format(SERVER_PATH_ANDROID, "version.bin");
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            if (www.bytes != null && www.bytes.Length > 0)
            {
                su.DeserializeServer(www.bytes);
            }
            www.Dispose();
        }
        else
        {
            Debug.LogError("DeserializeServerVersion error!");
        }
    }

    private void LoadAsset(string assetName)
    {
        if (FileInfo(assetName) && !AvatarSys.instance.IsNeedDownload(assetName))
        {
            AwaitExtensions.WrapErrors(InitAssetBundleForLocalAsync(assetName));
        }
        else
        {
            AwaitExtensions.WrapErrors(LoadAssetByServerAsync(assetName));
        }
    }

    private IEnumerator LoadAssetBundleAndCache(string assetName, int version)
    {
        string url = "http://www.clothmodels.example/u3d/colthmodel/" + assetName + ".assetbundle";
        WWW www = WWW.LoadFromCacheOrDownload(url, version);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            InitAsset(www.assetBundle.LoadAsset(assetName), assetName);
            www.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            ExternalFunction.ExternalCall("unityErrorMessage", "local the file does not exist !");
        }
    }

    //androidPc
    private async Task InitAssetBundleForLocalAsync(string assetName)
    {
        var fileName = Path.Combine(Application.persistentDataPath, assetName);
        try
        {
            var ads = await LoadAssetBundleFromFileAsync<GameObject>(fileName, assetName);
            InitAsset(ads, assetName);
        }
        catch (Exception ex)
        {
            ExternalFunction.ExternalCall("unityErrorMessage", "local the file does not exist !");
            Debug.LogError("Load assset failed from local path, path=" + fileName + "ex=" + ex.Message + ex.StackTrace);
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }

    //android
    private async Task LoadAssetByServerAsync(string assetName)
    {
        string url = String.Format(SERVER_PATH_ANDROID, assetName + ".assetbundle");
        AssetBundle ab = null;
        try
        {
            var data = await DownloadRawDataAsync(url);
            CreateAssetFile(Application.persistentDataPath, assetName, data, data.Length);

            ab = AssetBundle.LoadFromMemory(data);
            var obj = await ab.LoadAssetAsync<GameObject>(assetName);
            InitAsset(obj, assetName);
            ab.Unload(false);
            await Resources.UnloadUnusedAssets();
        }
        catch (Exception ex)
        {
            if (ab != null) ab.Unload(false);
            ExternalFunction.ExternalCall("unityErrorMessage", "the file server does not exit !");
            Debug.LogError("download asset failed from server, url=" + url + "ex=" + ex.Message + ex.StackTrace);
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }


    //android
    private IEnumerator LoadAssetByServer(string assetName)
    {
        string url = "http://www.clothmodels.example/u3d/colthmodel/" + assetName + ".assetbundle";
        WWW bundle = new WWW(url);
        yield return bundle;
        if (string.IsNullOrEmpty(bundle.error) && bundle.bytes.Length > 0)
        {
            LodingProgress();
            byte[] bytes = bundle.bytes;
            CreateAssetFile(Application.persistentDataPath, assetName, bytes, bytes.Length);
            AssetBundle ab = AssetBundle.LoadFromMemory(bytes);
            InitAsset(ab.LoadAsset(assetName), assetName);
            ab.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            ExternalFunction.ExternalCall("unityErrorMessage", "the file server does not exit !");
        }
    }

    //android
    public void CreateAssetFile(string path, string assetName, byte[] b, int length, bool isTexture = false)
    {
        string filePath = path + Path.DirectorySeparatorChar + assetName;
        if (!IsInsideFolder(path, filePath))
        {
            Debug.LogError("asset name leaves cache folder:" + assetName);
            return;
        }
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        if (!AvatarSys.instance.serverVersion.ContainsKey(assetName))
        {
            Debug.Log("serverVersion dont contains key:" + assetName);
            return;
        }
        FileStream fs = new FileStream(filePath, FileMode.Create);
        fs.Write(b, 0, length);
        fs.Close();
        fs.Dispose();
    }

    //安卓
    private byte[] DownloadRawDataAsync1(string url)
    {
        var req = WebRequest.Create(url) as HttpWebRequest;
        req.ReadWriteTimeout = 3000;
        req.Timeout = 3000;
        Stream stream = req.GetResponse().GetResponseStream();
        byte[] data = new byte[stream.Length];
        int hasGot = 0;
        byte[] buffer = new byte[1024];
        int size = stream.Read(buffer, 0, buffer.Length);
        while (size > 0)
        {
            Array.Copy(buffer, 0, data, hasGot, size);
            hasGot += size;
            size = stream.Read(buffer, 0, buffer.Length);
        }
        if (hasGot != data.Length)
        {
            UnityEngine.Debug.LogError("接受数据长度不一致..." + hasGot + " data==" + data.Length);
        }
        stream.Close();
        stream.Dispose();
        return data;
    }

    public async Task WebRequestTest(string texName)
    {

        UnityWebRequest www = UnityWebRequest.Get("http://local.cef.clothmodels.example/" + texName);
        await www.SendWebRequest();
        var readBytes = www.downloadHandler.data;
        if (readBytes == null)
        {
            Debug.LogError("下载数据为空！");
            return;
        }
        Debug.Log("readBytes.Length--:" + readBytes.Length);
    }

    public static async Task<Texture2D> LoadUnityWebRequestTextureAsync(string url) {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            await uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError(uwr.error);
                return null;
            }
            else
            {
                var tex = (uwr.downloadHandler as DownloadHandlerTexture).texture;
                Debug.Log("下载成功！");
                return tex;
            }
        }
    }
    public static async Task<byte[]> DownloadRawDataAsync(string url)
    {
        using var www = UnityWebRequest.Get(url);
        www.timeout = 5;
        await www.SendWebRequest();
        var data = new byte[www.downloadHandler.data.Length];
        Array.Copy(www.downloadHandler.data, data, data.Length);
        return data;
    }

    //只支持UnityEngine.Object
    public static async Task<T> LoadAssetBundleAsync<T>(string url, string assetName) where T: UnityEngine.Object
    {
        var data = await DownloadRawDataAsync(url);
        var ab = await AssetBundle.LoadFromMemoryAsync(data);
        T obj = await ab.LoadAssetAsync<T>(assetName) as T;
        ab.Unload(false);
        await Resources.UnloadUnusedAssets();
        return obj;
    }

    public static async Task<T> LoadAssetBundleFromFileAsync<T>(string path, string assetName) where T : UnityEngine.Object
    {
        
        var ab = await AssetBundle.LoadFromFileAsync(path);
        T obj = await ab.LoadAssetAsync<T>(assetName) as T;
        ab.Unload(false);
        await Resources.UnloadUnusedAssets();
        return obj;
    }


    //Windows
    private async Task InitAssetBundleAsync(string assetName)
    {
        try
        {
            var obj = await LoadAssetBundleAsync<GameObject>(SERVER_PATH_WEBGL + assetName + ".assetbundle", assetName);
            InitAsset(obj, assetName);
        }
        catch (Exception ex)
        {
            Debug.Log("load from localserver...");
            try
            {
                obj = await LoadAssetBundleAsync<GameObject>(LOCAL_PATH_WEBGL + assetName + ".assetbundle", assetName);
                InitAsset(obj, assetName);
            }
            catch (Exception e)
            {
                Debug.LogError("Download bundle failed, assetName=" + assetName + " e==" + e.Message + e.StackTrace);
                isLoad = false;
                ExecuteFunx.LoadNextFormModelList(true);

            }
        }
    }

    //Windows
    private IEnumerator InitAssetBundle(string assetName)
    {
        WWW bundle = new WWW(LOCAL_PATH_WEBGL + assetName + ".assetbundle");
        yield return bundle;
        if (bundle.isDone)
        {
            if (string.IsNullOrEmpty(bundle.error))
            {
                InitAsset(bundle.assetBundle.LoadAsset(assetName), assetName);
                bundle.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                string url = "http://www.clothmodels.example/d/mgl/" + assetName + ".assetbundle";
                WWW server = new WWW(url);
                yield return server;
                if (server.isDone)
                {
                    if (string.IsNullOrEmpty(server.error))
                    {
                        InitAsset(server.assetBundle.LoadAsset(assetName), assetName);
                        server.assetBundle.Unload(false);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        isLoad = false;
                        ExecuteFunx.LoadNextFormModelList(true);
                        Debug.LogError("Download asset error, asset name:" + assetName);
                    }
                }
            }
            if (isActiveLoading)
            {
                yield return new WaitForEndOfFrame();
                StartCoroutine(Loading.Instant.LoadTexture(false));
                loading.GetComponent<Loading>().enabled = false;
            }

        }
    }

    //本地缓存加载模型
    private void InitAssetForLocal(string assetName)
    {
        StartCoroutine(InitAssetBundleForLocal(assetName));
    }

    //local IOS,Andriod
    private IEnumerator InitAssetBundleForLocal(string assetName)
    {
        WWW asset = new WWW("file:///" + Application.persistentDataPath + Path.DirectorySeparatorChar + assetName);
        yield return asset;
        if (string.IsNullOrEmpty(asset.error))
        {
            InitAsset(asset.assetBundle.LoadAsset(assetName), assetName);
            if (isActiveLoading)
            {
                yield return new WaitForEndOfFrame();
                StartCoroutine(Loading.Instant.LoadTexture(false));
                loading.GetComponent<Loading>().enabled = false;
            }
            asset.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            ExternalFunction.ExternalCall("unityErrorMessage", "local the file does not exist !");
        }
    }

    private void InitAsset(UnityEngine.Object o, string assetName)
    {
        Transform temp = root.Find(o.name);
        if (temp != null)
        {
            UnityEngine.Object.Destroy(temp.gameObject);
        }
        obj = UnityEngine.Object.Instantiate(o) as GameObject;
        obj.name = obj.name.Replace("(Clone)", string.Empty);
        obj.transform.parent = root;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        Renderer[] renderers = obj.transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            string originalName = renderer.name.ToLower();
            for (int i = 0; i < renderer.materials.Length; i++)
            {
                string shaderName = renderer.materials[i].shader.name;
                renderer.materials[i].shader = Shader.Find(shaderName);
            }
            obj.SetActive(false);
            string[] nameParts = originalName.Split('_');
            if (priorNameDic.ContainsKey(assetName))
            {
                priorNameDic[assetName] = nameParts;
            }
            else
            {
                priorNameDic.Add(assetName, nameParts);
            }
            OptionAvatarSys(obj, nameParts, true);
            AvatarSys.instance.UpdateLocalVersion(assetName);
            LoadTexture(ImgTexName);
        }
    }

    //Old param
    public void LoadTexture(string textureName, string path = "")
    {
        textureName = ReplaceTextureName(textureName);
        if ("break".Equals(textureName))
        {
            ExecuteFunx.LoadNextFormModelList(true);
            return;
        }
        if (isLoadTex && pifuList.Contains(textureName))
        {
            Texture2D tex = Resources.Load("Textures/" + textureName) as Texture2D;
            LoadTexture(tex, textureName);
            return;
        }
        if (string.IsNullOrEmpty(path))
        {
            if (FileInfo(textureName) && !AvatarSys.instance.IsNeedDownload(textureName))
            {
                AwaitExtensions.WrapErrors(LoadBundleTextureByLocalAsync(textureName));
            }
            else
            {
                AwaitExtensions.WrapErrors(LoadBundleTextureByServerForAndroidAsync(textureName));
            }
        }
        else
        {
            AwaitExtensions.WrapErrors(LoadTextureByPathForAndroidAsync(textureName, path));
        }
    }

    private string ReplaceTextureName(string textureName)
    {
        if (isLoadTex)
        {
            string texName = GetTexSwitchKey(textureName);
            if (texName.StartsWith("a0") && _texSwitch.ContainsKey(texName) && textureName.Equals(_texSwitch[texName]))
            {
                if (texName.StartsWith("a0_0"))
                {
                    return textureName;
                }
                textureName = texName + "_0";
            }
        }
        return textureName;
    }

    private string GetTexSwitchKey(string textureName)
    {
        string result = "a0_0";
        if (textureName.IndexOf("UserFiles") == -1)
        {
            result = textureName.Substring(0, textureName.LastIndexOf("_"));
            if (result.StartsWith("body"))
            {
                result = "body";
            }
            else if (result.StartsWith("head"))
            {
                result = "head";
            }
            else if (result.StartsWith("hand"))
            {
                result = "hand";
            }
        }
        return result;
    }

    private async Task LoadAssetBundle2TextureAsync(string textureName)
    {
        try
        {
            var tex = await LoadAssetBundleAsync<UnityEngine.Object>(SERVER_PATH_WEBGL + textureName + ".assetbundle", textureName);
            LoadTexture(tex as Texture2D, textureName);
        }
        catch (Exception)
        {
            try
            {
                var tex = await LoadAssetBundleAsync<UnityEngine.Object>(LOCAL_PATH_WEBGL + textureName + ".assetbundle", textureName);
                LoadTexture(tex as Texture2D, textureName);
            }
            catch(Exception e)
            {
                Debug.Log("Download texture failed, textureName=" + textureName + " ex==" + e.Message + e.StackTrace);
                isLoad = false;
                isTextureLoad = false;
                ExecuteFunx.LoadNextFormModelList(true);
            }

        }
    }

    private IEnumerator LoadAssetBundle2Texture(string textureName)
    {
        string url = LOCAL_PATH_WEBGL + textureName + ".assetbundle";
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                LoadTexture(www.assetBundle.LoadAsset(textureName) as Texture2D, textureName);
                www.assetBundle.Unload(false);
                Resources.UnloadUnusedAssets();
            }
            else
            {
                string serverUrl = "http://www.clothmodels.example/d/mgl/" + textureName + ".assetbundle";
                WWW server = new WWW(serverUrl);
                yield return server;
                if (server.isDone)
                {
                    if (string.IsNullOrEmpty(server.error))
                    {
                        LoadTexture(server.assetBundle.LoadAsset(textureName) as Texture2D, textureName);
                        server.assetBundle.Unload(false);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        isLoad = false;
                        isTextureLoad = false;
                        ExecuteFunx.LoadNextFormModelList(true);
                        Debug.LogError("Download texture error, texture name:" + textureName);
                    }
                }
            }
        }
    }

    private async Task LoadTextureByServerAsync(string textureName)
    {
        string url = LOCAL_FACE_PATH_WEBGL + textureName;
        try
        {
            WWW www = new WWW(url);
            await www;
            LoadTexture(www.texture, textureName);
            www.Dispose();
            await Resources.UnloadUnusedAssets();
        }
        catch (Exception ex)
        {
            Debug.LogError("down local texture error, url=" + url + ex.Message + ex.StackTrace);
            isLoad = false;
            isTextureLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
        }

    }

    private IEnumerator LoadTextureByServer(string textureName)
    {
        string url = LOCAL_FACE_PATH_WEBGL + textureName;
        WWW tex = new WWW(url);
        yield return tex;
        if (tex.isDone)
        {
            if (string.IsNullOrEmpty(tex.error))
            {
                LoadTexture(tex.texture, textureName);
            }
            else
            {
                string serverUrl = "http://www.clothmodels.example/d/mgl/" + textureName + ".png";
                WWW bundle = new WWW(serverUrl);
                yield return bundle;
                Resources.UnloadUnusedAssets();
                if (string.IsNullOrEmpty(bundle.error))
                {
                    LoadTexture(bundle.texture, textureName);
                }
                else
                {
                    isLoad = false;
                    isTextureLoad = false;
                    ExecuteFunx.LoadNextFormModelList(true);
                    Debug.LogError("Download local texture error, texture name:" + textureName);
                }
            }
        }
    }

    #region load other texture by server
    //android other texture
    public IEnumerator LoadOtherTextureByServerForAndroid(string textureName, Material mat, Action<string, Material, Texture2D> callBack)
    {
        string textureUrl = String.Format(SERVER_PATH_ANDROID, textureName + ".assetbundle");
        WWW bundle = new WWW(textureUrl);
        yield return bundle;
        if (string.IsNullOrEmpty(bundle.error) && bundle.bytes.Length > 0)
        {
            byte[] buff = bundle.bytes;
            CreateAssetFile(Application.persistentDataPath, textureName, buff, buff.Length, true);
            if (callBack != null)
            {
                callBack(textureName, mat, bundle.assetBundle.LoadAsset(textureName) as Texture2D);
            }
            bundle.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            Debug.LogError("LoadTexture error:" + bundle.error);
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }
    #endregion

    private async Task LoadBundleTextureByServerForAndroidAsync(string textureName)
    {
        string textureUrl = String.Format(SERVER_PATH_ANDROID, textureName + ".assetbundle");
        try
        {
            var data = await DownloadRawDataAsync(textureUrl);
            CreateAssetFile(Application.persistentDataPath, textureName, data, data.Length, true);
            var ab = await AssetBundle.LoadFromMemoryAsync(data);
            var tex = await ab.LoadAssetAsync(textureName);
            LoadTexture(tex as Texture2D, textureName);
            ab.Unload(false);
            await Resources.UnloadUnusedAssets();
        }
        catch (Exception ex)
        {
            Debug.LogError("load texture failed from server, url=" + textureUrl+" ex="+ ex.Message + ex.StackTrace);
            isLoad = false;
            isTextureLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
        }

    }

    public async Task<UnityEngine.Object> LoadModelForAndroid(string modelName)
    {
        string url = String.Format(SERVER_PATH_ANDROID, modelName + ".assetbundle");
        var data = await DownloadRawDataAsync(url);
        var ab = await AssetBundle.LoadFromMemoryAsync(data);
        var obj = await ab.LoadAssetAsync(modelName);
        CreateAssetFile(Application.persistentDataPath, modelName, data, data.Length);
        ab.Unload(false);
        return obj;
    }
    //old param
    public IEnumerator LoadBundleTextureByServerForAndroid(string textureName)
    {
        string textureUrl = "http://www.clothmodels.example/u3d/colthmodel/" + textureName + ".assetbundle";
        WWW bundle = new WWW(textureUrl);
        yield return bundle;
        if (string.IsNullOrEmpty(bundle.error) && bundle.bytes.Length > 0)
        {
            byte[] buff = bundle.bytes;
            CreateAssetFile(Application.persistentDataPath, textureName, buff, buff.Length, true);
            LoadTexture(bundle.assetBundle.LoadAsset(textureName) as Texture2D, textureName);
            bundle.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            isTextureLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError("LoadTexture error:" + bundle.error);
        }
    }

    private async Task LoadTextureByPathForAndroidAsync(string textureName, string path)
    {
        try
        {
            WWW www = new WWW(path);
            await www;
            LoadTexture(www.texture, textureName);
            www.Dispose();
            await Resources.UnloadUnusedAssets();
        }
        catch (Exception ex)
        {
            isLoad = false;
            isTextureLoad = false;
            Debug.LogError("LoadTexture error:"+ ex.Message +ex.StackTrace);
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }

    //old param
    public IEnumerator LoadTextureByPathForAndroid(string textureName, string path)
    {
        WWW www = new WWW(path);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            LoadTexture(www.texture, textureName);
            www.Dispose();
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            isTextureLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError("LoadTexture error:" + www.error);
        }
    }

    private void LoadLocalTexture(string textureName)
    {
        StartCoroutine(LoadBundleTextureByLocal(textureName));
    }


    #region load other by local texture
    private IEnumerator LoadOtherTextureByLocal(string textureName, Material mat, Action<string, Material, Texture2D> callBack)
    {
        WWW tex = new WWW("file:///" + Application.persistentDataPath + "/" + textureName);
        yield return tex;
        if (tex.isDone && string.IsNullOrEmpty(tex.error))
        {
            if (callBack != null)
            {
                callBack(textureName, mat, tex.assetBundle.LoadAsset(textureName) as Texture2D);
            }
            tex.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError(tex.error);
        }
    }
    #endregion

    private async Task LoadBundleTextureByLocalAsync(string textureName)
    {
        string fileName = Path.Combine(Application.persistentDataPath, textureName);
        try
        {
            var tex = await LoadAssetBundleFromFileAsync<Texture2D>(fileName, textureName);
            LoadTexture(tex, textureName);
        }
        catch(Exception ex)
        {
            isLoad = false;
            isTextureLoad = false;
            Debug.LogError("load texture fail from local, path="+fileName + " ex=" + ex.Message + ex.StackTrace);
            ExecuteFunx.LoadNextFormModelList(true);
        }
    }
    private IEnumerator LoadBundleTextureByLocal(string textureName)
    {
        WWW tex = new WWW("file:///" + Application.persistentDataPath + "/" + textureName);
        yield return tex;
        if (tex.isDone && string.IsNullOrEmpty(tex.error))
        {
            LoadTexture(tex.assetBundle.LoadAsset(textureName) as Texture2D, textureName);
            tex.assetBundle.Unload(false);
            Resources.UnloadUnusedAssets();
        }
        else
        {
            isLoad = false;
            isTextureLoad = false;
            ExecuteFunx.LoadNextFormModelList(true);
            Debug.LogError(tex.error);
        }
    }


    private Dictionary<string, List<string>> _skinnedMeshObj = new Dictionary<string, List<string>>();
    private List<string> _SchemeInitListDouble = new List<string>();
    private List<string> _doubleShow = new List<string>();
    public Dictionary<string, string> _texSwitch = new Dictionary<string, string>();
    private List<string> _needDelete = new List<string>();

    private void LoadTexture(Texture2D tex, string textureName)
    {
        if (isLoadTex)
        {
            string prefix = GetTexSwitchKey(textureName);
            TexCategoryShow(tex, prefix);
            UpdateTexSwitch(prefix, textureName);
            if (!isLoadTexArray)
            {
                ExternalFunction.ExternalCall("sucess3d", 1);
                ExecuteFunx.LoadNextFormModelList(true);
            }
        }
        else
        {
            UpdateTexSwitch(_nudeModelName, ImgTexName);
            TexCategoryShow(tex, _nudeModelName);
        }
    }

    private void UpdateTexSwitch(string prefix, string textureName)
    {
        if (!_texSwitch.ContainsKey(prefix))
        {
            _texSwitch.Add(prefix, textureName);
        }
        else
        {
            _texSwitch.Remove(prefix);
            _texSwitch.Add(prefix, textureName);
        }
    }

    /// <summary>
    /// 0:替换主贴图; 1:加载皮肤1; 2:加载皮肤2
    /// </summary>
    private void TexCategoryShow(Texture2D tex, string textureObj)
    {
        switch (TexFlage)
        {
            case 0:
                if (isLoadTex)
                {
                    ScalingOfModel.SM.ChangeTextureByOneMaterial(tex, textureObj);
                }
                else
                {
                    ScalingOfModel.SM.ChangeTextureByOneMaterial(tex, textureObj, new Action<GameObject>(this.LoadTexCallBack));
                }
                break;

            case 1:
                ScalingOfModel.SM.AddMaterial(tex, textureObj);
                break;

            case 2:
                ScalingOfModel.SM.AddSecondMaterial(tex, textureObj);
                break;
        }
    }

    private void OptionAvatarSys(GameObject obj, string[] s, bool isLoad)
    {
        if (isLoad)
        {
            AvatarSys.instance.AddModelSkinMeshInfo(obj.transform, _isDouble, _prefixStr, s, _nudeModelName);
        }
        if (_isDouble)
        {
            obj = isLoad ? null : obj;

            AvatarSys.instance.ChangeMeshDouble(obj, s[0], s[1], string.Empty, string.Empty, _nudeModelName);
        }
        else
        {
            obj = isLoad ? null : obj;
            AvatarSys.instance.ChangeMesh(obj, s[0], s[1], string.Empty, string.Empty, _nudeModelName);
        }
    }

    public void ClearMatch()
    {
        List<string> tempList = AvatarSys.instance.ShowList();
        List<string> objList = new List<string>();

        int temp2 = rootObj.childCount;
        for (int i = 0; i < temp2; i++)
        {
            string name = rootObj.GetChild(i).name;
            if (!fixedChild.Contains(name))
            {
                objList.Add(name);
            }
        }
        tempList.Clear();
        for (int i = 0; i < objList.Count; i++)
        {
            string nodeName = objList[i];
            Transform temp = rootObj.Find(nodeName);
            if (null == temp)
            {
                Debug.LogError("Node donot exist!node name:" + nodeName);
            }
            if (!IsDontDestory(nodeName))
            {
                Dspawn(temp.gameObject);
            }
            else
            {
                tempList.Add(nodeName);
            }
        }
        ExecuteFunx.S_Model("c1_a_3-0");
        if (!ExternalFunction.isMan)
        {
            ExecuteFunx.S_Model("b1_aa_1-1");
        }
        objList.Clear();
        objList = null;
        rootObj.transform.localPosition = Vector3.zero;
        AvatarSys.instance.AdjustShoesRotation("0", "0", true, string.Empty);
    }

    public void Dspawn(GameObject go)
    {
        ObjectPool.my.Dspawn(go);
    }

    public void ClearFace()
    {
        string baseName = "a0_";
        for (int i = 1; i <= 9; i++)
        {
            string prefix = baseName + i;
            string tempName = prefix + "_0";
            Texture2D tex0 = Resources.Load("Textures/" + tempName) as Texture2D;
            ScalingOfModel.SM.ChangeTextureByOneMaterial(tex0, prefix);
        }
        TryOnManager.instance.ClearFaceRecord();
    }

    private bool IsDontDestory(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        if (!ExternalFunction.isMan && name.StartsWith("b1"))
        {
            return true;
        }
        if (name.StartsWith("a2") || name.StartsWith("a4") || name.StartsWith("c1"))
        {
            return true;
        }
        return false;
    }

    private void LodingProgress()
    {
        if (loading != null)
        {
            loading.GetComponent<Loading>().enabled = true;
            isActiveLoading = true;
            StartCoroutine(Loading.Instant.LoadTexture(true));
        }
    }

    private void LayerShowCloth(string layerName)
    {
        switch (layerName)
        {
            case "layer3":
                if (rootObj.Find("layer5") != null)
                {
                    rootObj.Find("layer5").gameObject.SetActive(false);
                }
                LayerBone(false);
                break;
            case "layer4":
                if (rootObj.Find("layer5") != null)
                {
                    rootObj.Find("layer5").gameObject.SetActive(false);
                }
                LayerBone(false);
                break;
            case "layer5":
                if (rootObj.Find("layer3") != null)
                {
                    rootObj.Find("layer3").gameObject.SetActive(false);
                }
                if (rootObj.Find("layer4") != null)
                {
                    rootObj.Find("layer4").gameObject.SetActive(false);
                }
                if (rootObj.Find("layer6") != null)
                {
                    if (rootObj.Find("layer6").gameObject.activeSelf)
                    {
                        LayerBone(true);
                    }
                }
                break;
            case "layer6":
                if (rootObj.Find("layer3") != null)
                {
                    LayerBone(true);
                }
                if (rootObj.Find("layer5") != null)
                {
                    LayerBone(true);
                }
                if (rootObj.Find("layer6") != null)
                {
                    if (!rootObj.Find("layer6").gameObject.activeSelf)
                    {
                        LayerBone(false);
                    }
                }
                break;
        }
    }

    private void LayerBone(bool isHide)
    {
        Transform t1 = GameObject.Find("H31100").transform;
        Transform t2 = GameObject.Find("H32100").transform;

        if (isHide)
        {
            t1.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            t2.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        }
        else
        {
            t1.localScale = Vector3.one;
            t2.localScale = Vector3.one;
        }
    }
}
