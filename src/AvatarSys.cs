/*
 * Builds one avatar from resources and swaps skinned clothing parts onto its skeleton. Awake
 * instantiates the body under a container, caches the body mesh's vertices, and fills hips with
 * every transform under the avatar. Start applies textures, loads the local and server version
 * lists, and runs a startup pose and external calls. AddModelSkinMeshInfo registers part renderers
 * in data. ChangeMesh and ChangeMeshDouble then match the part's bones to hips by name, creating
 * missing bone chains in ChangeMesh only, and copy mesh, bones and materials onto a pooled child
 * whose name is tracked in _showList. The shoe methods rotate named foot bones and tween the
 * body's height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Records a bone from a part asset that has no same-named transform in hips; index is that bone's
/// slot in the part's bone array.
/// </summary>
public class BoneNode {
    public int index;
    public Transform need;
}

/// <summary>
/// Forces a managed collection, starts Resources.UnloadUnusedAssets, polls the operation each
/// frame, then invokes the stored callback and removes itself. The class name hides System.GC, so
/// the runtime collector is called by its full name.
/// </summary>
public class GC : MonoBehaviour {
    public AsyncOperation m_Operation;
    public UnityEngine.Events.UnityAction m_callback;

    /// <summary>
    /// Calling this again before the unload finishes replaces both the pending operation and the
    /// callback.
    /// </summary>
    public void UnloadUnusedAssets (UnityEngine.Events.UnityAction unityAction) {
        m_callback = unityAction;
        System.GC.Collect ();
        m_Operation = Resources.UnloadUnusedAssets();
    }

    void Update () {
        if (m_Operation != null && m_Operation.isDone) {
            // The operation is cleared before the callback runs, so a callback that starts a new
            // unload is not undone by this line.
            m_Operation = null;
            m_callback();
            // The component is removed at once, so the next DestoryUsedResources adds a fresh one.
            DestroyImmediate (this);
        }
    }
}

/// <summary>
/// Exposes itself through the static instance field, which Awake sets, so the last AvatarSys to
/// wake is the one other code reaches.
/// </summary>
public class AvatarSys : MonoBehaviour {
    Transform source;
    Transform target;

    GameObject sourceobj;
    GameObject targetobj;
    /// <summary>
    /// Maps a part key (s[0] in InitSkinnedData) to model name to the transform holding that
    /// model's renderer. An unregistered pair makes ChangeMesh throw KeyNotFoundException.
    /// </summary>
    Dictionary<string, Dictionary<string, Transform>> data = new Dictionary<string, Dictionary<string, Transform>> ();

    /// <summary>
    /// Holds every transform under the avatar plus each bone ChangeMesh creates. Name lookups take
    /// the first match, so with duplicate names the earliest entry wins.
    /// </summary>
    public List<Transform> hips = new List<Transform> ();
    List<Transform> startHips = new List<Transform> ();

    /// <summary>
    /// Scratch chain of bones walked upward from one missing bone, from child to ancestor; it is
    /// cleared for each queued bone.
    /// </summary>
    List<Transform> bulidList = new List<Transform> ();
    /// <summary>
    /// Bones created by ChangeMesh, re-sorted by ordinal name after each addition. Later swaps copy
    /// local poses onto these.
    /// </summary>
    List<Transform> buildedList = new List<Transform> ();
    /// <summary>
    /// Resolved bones for the current part, in the same order as the part asset's own bone array.
    /// </summary>
    List<Transform> bones = new List<Transform> ();
    /// <summary>
    /// Old part roots that ChangeMesh detaches from the avatar, keyed by the incoming model name.
    /// </summary>
    public Dictionary<string, GameObject> delayDestoryDic = new Dictionary<string, GameObject> ();

    public static AvatarSys instance;

    /// <summary>
    /// Bone names handled by the first loop of AdjustShoesAnimation; minusRotation feeds the second
    /// loop.
    /// </summary>
    List<string> plusRotation = new List<string>();
    List<string> minusRotation = new List<string>();

    Transform changeShoesBone;

    Vector3 shoesV3;

    float H;
    Vector3 humanLocalPos;
    Animator animator;

    // 人物的父节点
    private Transform ContainerAll;

    private Vector3[] points;

    private SkinnedMeshRenderer humanMesh;

    /// <summary>
    /// -1 means TestPoint has not displaced any vertex yet.
    /// </summary>
    private int currPointIndex = -1;

    /// <summary>
    /// Original position of the vertex TestPoint last raised; the next call puts it back.
    /// </summary>
    private Vector3 currChangePoint = Vector3.zero;

    /// <summary>
    /// Vertex indices into points, grouped by the body regions named in the comments.
    /// </summary>
    public List<int> pointIndexList = new List<int>()
    {
            //脊柱
            780,781,782,1130,
            //右臂胸
            310,314,315,1082,1081,1080,1079,1083,1084,
            //右胸-小手
            339,336,334,331,333,
            // 手指根部
            342,348,3018,3018,
    };

private int pointIndex =0;

    private Transform meshTrans;

    List<BoneNode> needCreBoneList = new List<BoneNode>();

    /// <summary>
    /// Names of the parts currently shown, newest last. The lookup methods scan from the end, so
    /// later entries win.
    /// </summary>
    public List<string> _showList = new List<string>();

    public SerializerUtil localVersion;
    public SerializerUtil serverVersion;

    /// <summary>
    /// One iTween argument table reused by every AdjustShoesHight call. Awake seeds islocal and a
    /// 0.5 s time, so each call changes only position.
    /// </summary>
    Hashtable shoneHeightArgs = new Hashtable ();

    public SpecialModel specialModel;

    public ExternalFunction externalFunction;

    public Material testMat;

    public GameObject delayDestoryGameObject;

    /// <summary>
    /// ContainerAll must be found before AvatarManager runs, because InstantiateAvatar parents the
    /// body to it.
    /// </summary>
    void Awake () {
        AvatarSys.instance = this;
        externalFunction = gameObject.GetComponent<ExternalFunction>();

        specialModel = Resources.Load<SpecialModel>("Scriptobj/Special/SpecialModel");
        plusRotation.Add("H1122111111");
        plusRotation.Add("H11221111111111");
        plusRotation.Add("H1123111111");
        plusRotation.Add("H11231111111111");

        minusRotation.Add("H112211111101");
        minusRotation.Add("H112311111101");
        minusRotation.Add("H112211111111");
        minusRotation.Add("H112311111111");
        minusRotation.Add("H11221111111131");
        minusRotation.Add("H11231111111131");

        ContainerAll = GameObject.Find("ContainerAll/human").transform;

        AvatarManager ();

        shoneHeightArgs["position"] = Vector3.zero;
        shoneHeightArgs["islocal"] = true;
        shoneHeightArgs["time"] = 0.5f;
    }

    string partMainName = string.Empty;

    void Update () {
    }

    /// <summary>
    /// Mesh.vertices returns a copy, so points is a private array that TestPoint edits and writes
    /// back. hips also includes the avatar root itself.
    /// </summary>
    void AvatarManager () {
        InstantiateAvatar ();
        points = targetobj.transform.Find ("H").GetComponent<SkinnedMeshRenderer> ().sharedMesh.vertices;
        this.hips.AddRange (target.GetComponentsInChildren<Transform> ());
        ScalingOfModel.DoSomething();
    }

    void InstantiateSkeleton () {
        // Loads the skeleton prefab inactive and keeps it in sourceobj and source.
        sourceobj = GameObject.Instantiate (Resources.Load ("humanBone")) as GameObject;
        source = sourceobj.transform;
        sourceobj.SetActive (false);
    }

    void InstantiateAvatar () {
        targetobj = GameObject.Instantiate (Resources.Load ("humanBody")) as GameObject;
        SkinnedMeshRenderer[] smrs = targetobj.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach(SkinnedMeshRenderer smr in smrs) {
            // Keeps bounds updated while off-screen so posed parts are not culled by stale bounds.
            smr.updateWhenOffscreen = true;
        }
        targetobj.name = "humanObject";
        targetobj.transform.parent = this.ContainerAll;

        //增加碰撞盒，用于镜头移动
        BoxCollider box = targetobj.AddComponent<BoxCollider>();
        // A 1×2×1 box centred at y=1 spans y=0 to 2 in the avatar's local space.
        box.size = new Vector3(1,2,1);
        box.center = new Vector3(0,1,0);

        ScalingOfModel scale = targetobj.AddComponent<ScalingOfModel>();
        scale.ExecuteFunx = gameObject.GetComponent<ExternalFunction>();

        target = targetobj.transform;
        // Resets the local pose after reparenting, so the avatar sits exactly at the container's
        // origin.
        target.localPosition = Vector3.zero;
        target.localEulerAngles = Vector3.zero;
        target.localScale = Vector3.one;
        AssetBundleController _assetControl = gameObject.AddComponent<AssetBundleController>();
        _assetControl.ExecuteFunx = gameObject.GetComponent<ExternalFunction>();
        Camera.main.gameObject.AddComponent<Move5>();
        // Clears the angle that AdjustShoesAnimation saves, so each run starts without one.
        PlayerPrefs.DeleteKey("angle");
    }

    /// <summary>
    /// Restores the previously raised vertex, then raises the chosen one by multiplying y by 1.5.
    /// For example, (0.1, 1.2, 0) becomes (0.1, 1.8, 0). The index is clamped: with 5000 vertices,
    /// 9000 becomes 4999 and -3 becomes 0.
    /// </summary>
    public void TestPoint (int index) {
        if (currPointIndex != -1) {
            points[currPointIndex] = currChangePoint;
        }
        int id = Mathf.Clamp (index, 0, points.Length - 1);
        currChangePoint = points[id];
        Vector3 newPosition = new Vector3 (currChangePoint.x, currChangePoint.y * 1.5f, currChangePoint.z);
        points[id] = newPosition;
        currPointIndex = id;
        List<Vector3> ver = new List<Vector3> ();
        ver.AddRange (points);
        // Writes into sharedMesh, so every renderer using this mesh shows the change.
        targetobj.transform.Find ("H").GetComponent<SkinnedMeshRenderer> ().sharedMesh.SetVertices (ver);
    }

    /// <summary>
    /// Runs as a coroutine after Awake. The textures apply first; the steps after the
    /// server-version yield run only once that deserialization finishes.
    /// </summary>
    IEnumerator Start () {
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/body2_0") as Texture2D, "body");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/head2_0") as Texture2D, "head");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/hand2_0") as Texture2D, "hand");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_0_0") as Texture2D, "a0_0");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_2_0") as Texture2D, "a0_2");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_3_0") as Texture2D, "a0_3");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_4_0") as Texture2D, "a0_4");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_6_0") as Texture2D, "a0_6");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_8_0") as Texture2D, "a0_8");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_9_0") as Texture2D, "a0_9");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_1_0") as Texture2D, "a0_1");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_5_0") as Texture2D, "a0_5");
        ScalingOfModel.SM.ChangeTextureByOneMaterial (Resources.Load ("Textures/a0_7_0") as Texture2D, "a0_7");
        // localVersion is ready at once, but serverVersion is filled only by the coroutine below.
        // Version checks made before it ends see an incomplete server list.
        localVersion = AssetBundleController.assetController.DeserializeLocalVersion ();
        serverVersion = new SerializerUtil ();
        yield return StartCoroutine (AssetBundleController.assetController.DeserializeServerVersion (serverVersion));
        externalFunction.setFullScreen("false");
        yield return AnimationController.ac.PlayCombinPoseByName("a1").AsIEnumerator();
        // Waits one extra frame after the pose finishes before the external calls.
        yield return null;
        externalFunction.S_Model2Param("c1_a_3-0, b1_aa_1-1", false);
        ExternalFunction.ExternalCall("SendUnityMsg", new object[]{"Start"});
        externalFunction.F_Roation("[[\"H11111111111221\",0,0,0],[\"H11111111111211\",0,0,0]]");
    }

    /// <summary>
    /// Reads both version lists, so it throws NullReferenceException if called before Start assigns
    /// them.
    /// </summary>
    public void DebugVersion () {
        Debug.Log ("localVersion==" + localVersion.GetVersionList ().Count);
        Debug.Log ("serverVersion==" + serverVersion.GetVersionList ().Count);
        for (int i = 0; i < serverVersion.GetVersionList ().Count; i++) {
            VersionEntry ve = serverVersion.GetVersionList () [i];
            Debug.Log ("ve==" + ve.name + " " + ve.hashcode + " " + ve.version);
        }
    }

    public void SetPoseDefault () {
        targetobj.transform.position = Vector3.zero;
    }

    void SetPercentage (float p) {
        Camera.main.fieldOfView = p;
    }

    IEnumerator CameraMove () {
        yield return null;
    }

    /// <summary>
    /// Returns true when the name is missing from either list or its hash or version differs.
    /// Unlike CheckUpdateVersion, a name absent from the server list also returns true.
    /// </summary>
    public bool IsNeedDownload (string name) {
        VersionEntry ve = null;
        VersionEntry ve1 = null;

        if (!this.localVersion.ContainsKey (name)) {
            return true;
        }
        if (!this.serverVersion.ContainsKey (name)) {
            return true;
        }
        ve = this.localVersion.GetValue (name);
        ve1 = this.serverVersion.GetValue (name);
        if (ve.hashcode != ve1.hashcode || ve.version != ve1.version) {
            return true;
        }
        return false;
    }

    // 当前请求的资源名是否需要从server重新下载(经过对比版本之后).
    public bool CheckUpdateVersion (string name) {
        // Only names on the server can need updating, so a local-only name returns false. For
        // example, local version 1 and server version 2 returns true; a missing local entry also
        // returns true.
        bool ret = false;
        VersionEntry serverV = null;
        if (this.serverVersion.ContainsKey (name)) {
            serverV = this.serverVersion.GetValue (name);
            VersionEntry localV = null;
            if (this.localVersion.ContainsKey (name)) {
                localV = this.localVersion.GetValue (name);
            }
            if (localV == null || localV.hashcode != serverV.hashcode || localV.version != serverV.version) {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Copies the server entry into the local list and saves to disk only when CheckUpdateVersion
    /// says it differs. The result is true in every case.
    /// </summary>
    public bool UpdateLocalVersion (string name) {
        if (this.CheckUpdateVersion (name)) {
            VersionEntry ve = this.serverVersion.GetValue (name);
            this.localVersion.AddOne (ve);
            this.SerializeLocalVersion (this.localVersion);
        }
        return true;
    }

    /// <summary>
    /// Writes the binary version.bin, then a readable version.txt with one "name hash version|"
    /// line per entry. On any failure it logs the message and throws a plain Exception carrying
    /// only that message.
    /// </summary>
    public void SerializeLocalVersion (SerializerUtil su) {
        try {
            string assetPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "version.bin";
            su.Serialize (assetPath);
            // debug
            StringBuilder sb = new StringBuilder ();
            for (int i = 0; i < su.GetVersionList ().Count; i++) {
                VersionEntry ve = su.GetVersionList () [i];
                sb.Append (ve.name);
                sb.Append (" ");
                sb.Append (ve.hashcode);
                sb.Append (" ");
                sb.Append (ve.version);
                sb.Append ("|");
                sb.Append ("\n");
            }
            File.WriteAllText (Application.persistentDataPath + Path.DirectorySeparatorChar + "version.txt", sb.ToString ());
        } catch (Exception e) {
            Debug.LogError (e.Message);
            throw new Exception (e.Message);
        }
    }

    public List<string> ShowList () {
        return _showList;
    }

    // 更换皮肤
    public void ChangeMesh (GameObject partobj, string part, string item, string angle, string C, string _nudeModelName) {
        // Throws KeyNotFoundException if part or _nudeModelName was never registered through
        // AddModelSkinMeshInfo.
        SkinnedMeshRenderer partassets = data[part][_nudeModelName].GetComponent<SkinnedMeshRenderer> ();
        if (partassets != null) {
            // The asset's bone array; its order is what the mesh's bone weights index, so the
            // final bones array must keep it.
            Transform[] smrBones = partassets.bones;
            /// 替换已有的骨骼信息。
            /// 有两种情况会有重复骨骼:1. 交换裙子已有部件，不新添加的情况
            /// 2. 交换某个已有的部件(某只手部)
            for (int i = 0; i < this.buildedList.Count; i++) {
                for (int j = 0; j < smrBones.Length; j++) {
                    if (buildedList[i].name == smrBones[j].name) {
                        // 判断父节点是否一致, 不一致则替换失败。
                        if (buildedList[i].parent.name != smrBones[j].parent.name) {
                            Debug.LogError (String.Format ("替换的骨骼父节点不一致!bone={0}", buildedList[i].name));
                        } else {
                            buildedList[i].localPosition = smrBones[j].localPosition;
                            buildedList[i].localRotation = smrBones[j].localRotation;
                            buildedList[i].localScale = smrBones[j].localScale;
                        }
                    }
                }
            }

            // 检查还有哪些bone没有被创建。
            needCreBoneList.Clear();
            this.bones.Clear();
            for (int i = 0; i < smrBones.Length; i++) {
                Transform bone = this.hips.Find(b => {
                    return b.name == smrBones[i].name;
                });
                if (bone == null) {
                    BoneNode boneNode = new BoneNode();
                    boneNode.need = smrBones[i];
                    boneNode.index = i;
                    needCreBoneList.Add(boneNode);
                }
                else {
                    this.bones.Add (bone);
                }
            }

            if (needCreBoneList.Count > 0) {
                // 3. 创建新添加的骨骼
                while (this.needCreBoneList.Count > 0) {
                    this.bulidList.Clear ();
                    BoneNode node = this.needCreBoneList[0];
                    Transform bone = node.need;

                    // 判断父节点是否存在。
                    if (bone.parent == null) {
                        // A queued bone with no parent cannot be attached anywhere, so the swap
                        // stops here with an exception.
                        throw new AggregateException ("bone parent is null = " + bone);
                    }

                    // 创建父节点骨骼。
                    Transform boneParent = null;
                    // Ends at a known parent or at the asset's root. At the root, boneParent stays
                    // null and the chain is only logged.
                    while (boneParent == null && bone.parent != null) {
                        bulidList.Add (bone);

                        boneParent = this.hips.Find(b => {
                            return b.name == bone.parent.name;
                        });

                        if (boneParent != null) {
                            // 已经查找到基本骨骼。
                            break;
                        }

                        bone = bone.parent;
                    }

                    if (boneParent != null) {
                        // Runs in reverse so each ancestor exists before its child: B is created
                        // under A, then C under B. Each new bone joins hips, so later lookups find
                        // it.
                        for (int i = this.bulidList.Count - 1; i >= 0; i--) {
                            boneParent = this.CreateBoneNode (this.bulidList[i], boneParent);
                            this.buildedList.Add (boneParent);
                            this.buildedList.Sort ((a, b) => string.CompareOrdinal (a.name, b.name));
                            this.hips.Add (boneParent);
                        }
                    } else {
                        Debug.LogError ("bone list build faild!");
                    }

                    // bulidList always starts with the queued bone, so every pass removes at least
                    // it. This includes a failed chain, which keeps the loop finite and keeps
                    // shared ancestors from being built twice.
                    for (int i = 0; i < this.bulidList.Count; i++) {
                        BoneNode n = this.needCreBoneList.Find(b => {
                            return b.need.name == this.bulidList[i].name;
                        });
                        if (n != null) {
                            this.needCreBoneList.Remove(n);
                        }
                    }
                }
                // Rebuilds bones in the asset's order now that the created bones are in hips, so
                // the indices match the mesh's weights.
                this.bones.Clear ();
                for (int i = 0; i < smrBones.Length; i++) {
                    // 重整骨骼根据顺序。
                    Transform bone = this.hips.Find(b => {
                        return b.name == smrBones[i].name;
                    });
                    this.bones.Add (bone);
                }
            }

            // With no target object, finds the newest shown name starting with part, detaches its
            // root, parks it in delayDestoryDic, drops one matching entry from _showList, then
            // spawns and records the new child.
            if (partobj == null) {
                string tmpMainName = GetSameLayerModelName(part);
                if (!string.IsNullOrEmpty(tmpMainName)) {
                    Transform rootObj = target.Find(tmpMainName);
                    if (rootObj == null) {
                        Debug.LogError ("rootObj dont contain node6:" + tmpMainName);
                    } else {
                        // Detaching means a later target.Find no longer returns the old root.
                        rootObj.parent = null;
                        delayDestoryDic[_nudeModelName] = rootObj.gameObject;
                    }
                    RemoveSameModelName(tmpMainName);
                }
                partobj = CreateChild (_nudeModelName);
                ShowListAdd(_nudeModelName);
            }
            // The name must equal the model name, so target.Find and the _showList lookups find
            // this object later.
            partobj.name = _nudeModelName;
            SkinnedMeshRenderer newpartassets = partobj.GetComponent<SkinnedMeshRenderer> ();
            newpartassets.sharedMesh = partassets.sharedMesh;
            newpartassets.bones = this.bones.ToArray ();
            newpartassets.materials = partassets.materials;
        } else {
            MeshRenderer partmesh = data[part][_nudeModelName].GetComponent<MeshRenderer> ();
        }
    }

    /// <summary>
    /// Removes every earlier copy first, so the name appears once, at the end of the list.
    /// </summary>
    public void ShowListAdd(string name) {
        RemoveAllSameModelName(name);
        _showList.Add(name);
    }

    /// <summary>
    /// Exact match only; compare GetSameLayerModelName, which matches by prefix.
    /// </summary>
    public bool HasSameModel(string name) {
        bool hasSame = false;
        for (int i = _showList.Count - 1; i >= 0; i--) {
            if (_showList[i] == name)
            {
                hasSame = true;
                break;
            }
        }
        return hasSame;
    }

    //得到相同层N层的数据，存在相同层多个Mode时，使用最后添加的那个包含当前名字的Model
    public string GetSameLayerModelName(string name) {
        string result = null;
        for (int i = _showList.Count - 1; i >= 0; i--) {
            if (_showList[i].StartsWith(name))
            {
                result = _showList[i];
                break;
            }
        }
        return result;
    }

    //得到相同层N层的数据
    public int GetSameLayerModelCount(string name) {
        // Counts every entry starting with name, so with the list above "a1" gives 2.
        int count = 0;
        for (int i = _showList.Count - 1; i >= 0; i--) {
            if (_showList[i].StartsWith(name))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Removes only the newest exact match; RemoveAllSameModelName removes every one.
    /// </summary>
    public void RemoveSameModelName(string name) {
        for (int i = _showList.Count - 1; i >= 0; i--) {
            if (_showList[i] == name)
            {
                _showList.RemoveAt(i);
                break;
            }
        }
    }

    //name 没有扩展名的名字列表
    public void RemoveAllSameModelName(string name) {
        for (int i = _showList.Count - 1; i >= 0; i--) {
            if (_showList[i] == name)
            {
                _showList.RemoveAt(i);  
            }
        }
    }

    public GameObject CreateChild(string name) {
        // Spawns the pooled object under the avatar, then starts an asset unload right away.
        GameObject tempobj = ObjectPool.my.Spawn(name, target);

        DestoryUsedResources();
        return tempobj;
    }

    public void DestoryUsedResources () {
        // Reuses the GC component if one is present. The callback chains a second unload pass
        // after the first finishes.
        GC GcCollect = GetComponent<GC> ();
        if (GcCollect == null) {
            GcCollect = gameObject.AddComponent<GC> ();
        }
        GcCollect.UnloadUnusedAssets (() => {
            GcCollect.UnloadUnusedAssets (null);
        });
    }

    private Transform CreateBoneNode (BoneNode node, Transform parent) {
        Transform trans = new GameObject ().transform;
        trans.name = node.need.name;
        // Parenting first keeps the world pose, so the local values below are set last to be
        // relative to the new parent.
        trans.parent = parent;
        trans.localPosition = node.need.localPosition;
        trans.localRotation = node.need.localRotation;
        trans.localScale = node.need.localScale;

        return trans;
    }

    private Transform CreateBoneNode (Transform node, Transform parent) {
        Transform trans = new GameObject ().transform;
        trans.name = node.name;
        trans.parent = parent;
        trans.localPosition = node.localPosition;
        trans.localRotation = node.localRotation;
        trans.localScale = node.localScale;
        return trans;
    }

    /// <summary>
    /// Linear search returning the first name match, or null.
    /// </summary>
    private Transform GetTransByName (List<Transform> list, string boneName) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].name == boneName) {
                return list[i];
            }
        }

        return null;
    }

    private bool Contains (List<Transform> list, string boneName) {
        for (int i = 0; i < list.Count; i++) {
            if (list[i].name == boneName) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Like GetTransByName, but it always searches hips.
    /// </summary>
    private Transform GetTransformByName (string boneName) {
        for (int i = 0; i < hips.Count; i++) {
            if (boneName == hips[i].name) {
                return hips[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Poses the foot bones, tweens the height, then sets the animation angle, using "0" when
    /// recovering.
    /// </summary>
    public void AdjustShoesRotation (string angle, string C, bool isRecover, string modelName) {
        this.AdjustShoesAnimation (angle, C, isRecover, modelName);
        this.AdjustShoesHight (angle, C, isRecover);

        if (isRecover) {
            AnimationController.ac.SetAngle ("0");
        } else {
            AnimationController.ac.SetAngle (angle);
        }
    }

    public void AdjustShoesAnimation (string angle, string C, bool isRecover, string modelName) {
        // float.Parse uses the current culture and throws FormatException on non-numeric text; the
        // same text is parsed again below.
        PlayerPrefs.SetFloat ("angle", float.Parse (angle));

        for (int i = 0; i < this.plusRotation.Count; i++) {
            changeShoesBone = GameObject.Find (this.plusRotation[i]).transform;
            // Each bone's base rotation comes from ScalingOfModel.initRotia, so every pass is set
            // from the base, not added to the current pose.
            this.shoesV3 = ScalingOfModel.initRotia[this.plusRotation[i]];

            if (changeShoesBone != null) {
                if (!isRecover) {
                    if (changeShoesBone.name == "H11221111111111" || changeShoesBone.name == "H11231111111111")
                    {
                        // Models listed in specialXiezi keep the base rotation; others get Y
                        // lowered by 30 degrees.
                        if(!specialModel.specialXiezi.Contains(modelName)) {
                            changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y-30, this.shoesV3.z);
                        }
                        else {
                            changeShoesBone.localEulerAngles = shoesV3;
                        }
                    }
                    //修复脚掌旋转问题
                    else if (changeShoesBone.name == "H1123111111") {
                        // This bone subtracts the angle; the rest of this loop add it. With base z
                        // 10 and angle 20, it gives -10, because C# % keeps the sign. An added
                        // bone gives 30.
                        changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y, (this.shoesV3.z - float.Parse (angle)) % 360);
                    }
                    else
                    {
                        changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y, (this.shoesV3.z + float.Parse (angle)) % 360);
                    }
                } else {
                    changeShoesBone.localEulerAngles = this.shoesV3;
                }
            }
        }

        // Mirrors the first loop: the two named bones get Y raised by 30, names containing "H1123"
        // add the angle, and the others subtract it.
        for (int i = 0; i < this.minusRotation.Count; i++) {
            changeShoesBone = GameObject.Find (this.minusRotation[i]).transform;
            this.shoesV3 = ScalingOfModel.initRotia[this.minusRotation[i]];

            if (changeShoesBone != null) {
                if (!isRecover) {
                    if (changeShoesBone.name == "H11221111111131" || changeShoesBone.name == "H11231111111131")
                    {
                        if(!specialModel.specialXiezi.Contains(modelName)) {
                            changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y+30, this.shoesV3.z);
                        }
                        else
                        {
                            changeShoesBone.localEulerAngles = shoesV3;
                        }
                    }
                    else if (changeShoesBone.name.Contains ("H1123")) {
                        changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y, (this.shoesV3.z + float.Parse (angle)) % 360);
                    }
                    else {
                        changeShoesBone.localEulerAngles = new Vector3 (this.shoesV3.x, this.shoesV3.y, (this.shoesV3.z - float.Parse (angle)) % 360);
                    }

                } else {
                    changeShoesBone.localEulerAngles = this.shoesV3;
                }
            }
        }
    }

    public void AdjustShoesHight (string angle, string C, bool isRecover) {
        // For example, angle 30 and C 5 give |sin 30°|·230·0.4+5 = 0.5·92+5 = 51, so the body
        // rises to y = 51/1000 = 0.051.
        this.H = Mathf.Abs (Mathf.Sin (float.Parse (angle) * Mathf.Deg2Rad)) * 230f * 0.4f + float.Parse (C);
        if (!isRecover) {
            // Stopping first keeps a running tween from fighting the new MoveTo.
            iTween.Stop (targetobj);
            Vector3 p = new Vector3(targetobj.transform.localPosition.x, GetHValue(0, this.H) / 1000f, targetobj.transform.localPosition.z);

            shoneHeightArgs["position"] = p;
            iTween.MoveTo (targetobj, shoneHeightArgs);
        } else {
            iTween.Stop (targetobj);

            // Recovering tweens back to y = 0, keeping x and z.
            shoneHeightArgs["position"] = new Vector3(targetobj.transform.localPosition.x, 0f, targetobj.transform.localPosition.z);
            iTween.MoveTo (targetobj, shoneHeightArgs);
        }
    }

    /// <summary>
    /// Squashes the Z scale of two bones to 0.85, or restores it to 1, leaving X and Y unchanged.
    /// </summary>
    public void SacleH12311111110_Z (bool isRecover) {
        Transform trans = ScalingOfModel.GetTransformByName("H1123111111110");
        if (isRecover) {
            trans.localScale = new Vector3 (trans.localScale.x, trans.localScale.y, 1);
        } else {
            trans.localScale = new Vector3 (trans.localScale.x, trans.localScale.y, 0.85f);
        }

        Transform trans1 = ScalingOfModel.GetTransformByName("H1122111111110");
        if (isRecover) {
            trans1.localScale = new Vector3 (trans1.localScale.x, trans1.localScale.y, 1);
        } else {
            trans1.localScale = new Vector3 (trans1.localScale.x, trans1.localScale.y, 0.85f);
        }
    }

    public static int GetHValue (float y, float H) {
        // Rounds each term separately before adding: y 0.0124 and H 51.6 give 12 + 52 = 64.
        int ret = Mathf.RoundToInt (y * 1000) + Mathf.RoundToInt (H);
        return ret;
    }

    /// <summary>
    /// True when value starts with any entry in list; a null or empty value gives false. It logs
    /// each comparison.
    /// </summary>
    public bool Contains (List<string> list, string value) {
        if (string.IsNullOrEmpty (value)) {
            return false;
        }
        bool result = false;
        for (int i = 0; i < list.Count; i++) {
            Debug.Log ("list[" + i + "]=" + list[i] + " =" + value + "===" + value.StartsWith (list[i]));
            if (value.StartsWith (list[i])) {
                result = true;
                break;
            }
        }
        return result;
    }

    public void AddModelSkinMeshInfo (Transform obj, bool isDouble, String _secondName, string[] s, string _nudeModelName) {
        if (obj != null) {
            // Includes inactive children. Only renderers whose name equals obj's name are
            // registered; the others are logged.
            SkinnedMeshRenderer[] smrParts = obj.GetComponentsInChildren<SkinnedMeshRenderer> (true);
            if (smrParts.Length > 0) {
                foreach (Renderer part in smrParts) {
                    if (part.name.Equals(obj.name))
                    {
                        InitSkinnedData(target, part, s, _nudeModelName);
                    }
                    else
                    {
                        Debug.LogError("obj.name != part.name, obj.name:" + obj.name + " part.name:" + part.name);
                    }
                }
            } else {
                Debug.LogError ("Model dont contains SkinnedMeshRenderer,model name:" + obj.name);
            }
        }
    }

    /// <summary>
    /// Inits the skinned data.
    /// </summary>
    /// <param name='part'>
    /// Part.
    /// </param>
    private void InitSkinnedData (Transform t, Renderer part, string[] s, string _nudeModelName) {
        // Needs at least two elements in s, with s[0] as the part key. A later registration of the
        // same model name overwrites the earlier one.
        if (s.Length > 1) {
            if (!data.ContainsKey (s[0])) {
                data.Add (s[0], new Dictionary<string, Transform> ());
            }
            data[s[0]][_nudeModelName] = part.transform;
        }
    }

    public void ChangeMeshDouble (GameObject partobj, string part, string item, string angle, string C, string _nudeModelName) {
        // Matches bones to hips by name only. Nothing is created, and bones with no match are left
        // out of currBones. Unlike ChangeMesh, no same-layer model is detached.
        SkinnedMeshRenderer partassets = data[part][_nudeModelName].GetComponent<SkinnedMeshRenderer> ();
        List<Transform> currBones = new List<Transform>();
        foreach (Transform bone in partassets.bones)
        {
            foreach (Transform hip in this.hips)
            {
                if (hip.name == bone.name)
                {
                    currBones.Add(hip);
                    break;
                }
            }
        }

        if (partobj == null) {
            partobj = CreateChild (_nudeModelName);
            ShowListAdd(_nudeModelName);
        }
        partobj.name = _nudeModelName;
        SkinnedMeshRenderer newpartassets = partobj.GetComponent<SkinnedMeshRenderer>();

        newpartassets.sharedMesh = partassets.sharedMesh;
       
        newpartassets.bones = currBones.ToArray();
        
        newpartassets.materials = partassets.materials;
    }
}
