/*
 * Dresses an avatar by spawning copies of template models for outfit pieces and swapping textures
 * on fixed skin and face slots. Each copy is rebound to the shared hip bone list and then
 * textured. A piece name such as "c1_a_3-0" yields the model "c1_a" (text before the last
 * underscore) and the layer "c1" (text before the first underscore). The record list holds worn
 * pieces and recordTexs holds one texture per skin or face slot. Together they decide toggling,
 * which piece a new one replaces, and which cached templates and textures may be evicted. The
 * manager supplies pooled copies, shoe and hat bone adjustments and default-underwear commands,
 * and Init must have run before SetTex so that the slot transforms are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
public class TryOnBase : DecorationsBase
{
    private const string A0_0 = "a0_0";
    private const string A0_1 = "a0_1";
    private const string A0_5 = "a0_5";
    private const string A0_7 = "a0_7";
    private const string BODY = "body";
    private const string HAND = "hand";
    private const string HEAD = "head";
    private const string SPECIAL_STRING = "UserFiles";
    /// <summary>
    /// Caps for the template and texture caches. Once a list holds this many entries, CacheModel or
    /// CacheTexture evicts one unworn entry, and the list grows past the cap if every entry is
    /// worn.
    /// </summary>
    private int objMaxNum = 100;
    private int texMaxNum = 100;
    /// <summary>
    /// Inactive template models keyed by model name. Worn pieces are pooled copies that share a
    /// template's mesh and materials.
    /// </summary>
    private List<RecordObjData> loadedObjs;
    /// <summary>
    /// Textures keyed by full texture name, filled by GetTex.
    /// </summary>
    private List<RecordTexData> loadedTexs;
    /// <summary>
    /// Skin and face slot records: mModelName is the slot prefix and mTexName is the texture name
    /// or file path last applied there.
    /// </summary>
    private List<RecordData> recordTexs;
    private Transform loadParent;
    private Transform human;
    protected List<Transform> hips;
    private TryOnManager manager;
    private Transform a0_0;
    private Transform a0_1;
    private Transform a0_5;
    private Transform a0_7;
    private Transform body;
    private Transform hand;
    private Transform head;
    /// <summary>
    /// Skin and default face textures that SetTex reads straight from Resources/Textures instead of
    /// going through GetTex.
    /// </summary>
    private List<string> pifuList = new List<string>()
    {
        "body2_0",
        "head2_0",
        "hand2_0",
        "body1_0",
        "head1_0",
        "hand1_0",
        "a0_0_0",
        "a0_1_0",
        "a0_2_0",
        "a0_3_0",
        "a0_4_0",
        "a0_5_0",
        "a0_6_0",
        "a0_7_0",
        "a0_8_0",
        "a0_9_0"
    };
    /// <summary>
    /// Pieces that stay on when toggled off; only "b1_aa_1-1" comes off, and only when the manager
    /// reports a man.
    /// </summary>
    private List<string> defaultClothList = new List<string>()
    {
        "c1_a_3-0",
        "b1_aa_1-1"
    };
    /// <summary>
    /// Scratch list for FindSameLayer, cleared at the start of each search.
    /// </summary>
    private List<string> combinList = new List<string>();
    private Dictionary<string, int> renderQueueDic = new Dictionary<string, int>();

    /// <summary>
    /// Leaves human, hips and manager unset and does not call Init, so the slot transforms stay
    /// null.
    /// </summary>
    public TryOnBase() : base()
    {

        this.loadedObjs = new List<RecordObjData>();
        this.loadedTexs = new List<RecordTexData>();
        this.record = new List<RecordData>();
        this.recordTexs = new List<RecordData>();
    }
    /// <summary>
    /// Init can run before the lists are created because it only reads human.
    /// </summary>
    public TryOnBase(Transform loadParent, Transform human, List<Transform> hips, TryOnManager manager) : base(loadParent)
    {
        this.loadParent = loadParent;
        this.human = human;
        this.hips = hips;
        this.manager = manager;
        this.Init();
        this.loadedObjs = new List<RecordObjData>();
        this.loadedTexs = new List<RecordTexData>();
        this.record = new List<RecordData>();
        this.recordTexs = new List<RecordData>();
    }

    /// <summary>
    /// Transform.Find with a plain name searches only human's direct children; a missing child
    /// leaves its field null.
    /// </summary>
    public void Init()
    {
        this.a0_0 = human.Find(A0_0);
        this.a0_1 = human.Find(A0_1);
        this.a0_5 = human.Find(A0_5);
        this.a0_7 = human.Find(A0_7);
        this.body = human.Find(BODY);
        this.hand = human.Find(HAND);
        this.head = human.Find(HEAD);
    }
    public override void RemoveAll()
    {
        // Walks backwards so that RemoveAt does not shift entries still to be visited.
        for (int i = this.record.Count - 1; i >= 0; i--)
        {
            RecordData temp = this.record[i];
            if (!this.IsDontDestory(temp.mTexName))
            {
                this.manager.Dspawn(temp.mModel.gameObject);
                this.record.RemoveAt(i);
            }
        }
        // Called with true, as on every removal in this class, here for a fixed shoe model name.
        this.manager.AdjustShoes("d5_0_0_0", true);
    }
    /// <summary>
    /// Matches by texture-name prefix: layer b1 is kept for non-men, and layers a4 and c1 are kept
    /// for everyone, e.g. "c1_a_3-0" survives RemoveAll.
    /// </summary>
    private bool IsDontDestory(string name)
    {
        if (!manager.IsMan() && name.StartsWith("b1"))
        {
            return true;
        }
        if (name.StartsWith("a4") || name.StartsWith("c1"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Wears, takes off or retextures one piece, replacing whatever occupies its layer. A name with
    /// no underscore makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    public override async Task LoadSingle(string texName, DecorationType type = DecorationType.Single)
    {

        string modelName = texName.Substring(0, texName.LastIndexOf("_"));
        string prefix = texName.Substring(0, texName.IndexOf("_"));
        // A man not already wearing this default piece never gets it put on; the call returns
        // before any bone change.
        if ("b1_aa_1-1".Equals(texName))
        {
            RecordData temp = this.record.Find(r => r.mTexName == texName);
            if (temp == null && manager.IsMan())
            {
                return;
            }
        }
        // Runs on every remaining path, including the take-off branch below.
        manager.RefreshPostionAndChangeBone(texName);
        // The same texture already worn means this call takes the piece off.
        RecordData r1 = this.record.FindLast((RecordData r) => { return r.mTexName == texName; });
        if (r1 != null)
        {
            //如果是默认的裤子，就保留
            if (defaultClothList.Contains(texName))
            {
                // For a man, "b1_aa_1-1" is removed; every other default piece is left on and the
                // call returns without touching shoes or bones.
                if (manager.IsMan())
                {
                    if ("b1_aa_1-1".Equals(texName))
                    {
                        this.record.Remove(r1);
                        this.manager.Dspawn(r1.mModel.gameObject);
                    }
                }
                return;
            }
            // Removal passes true to undo the shoe and hat bone changes that wearing applied with
            // false.
            this.record.Remove(r1);
            this.manager.Dspawn(r1.mModel.gameObject);
            this.manager.AdjustShoes(modelName, true);
            this.manager.ChangeBoneWhenWearHat(modelName, true);
            // When the last b1 or c1 piece comes off, the manager is asked to restore the default
            // bra or briefs.
            if (prefix == "b1")
            {
                var b1 = this.record.Find(r => r.mTexName.StartsWith("b1"));
                if (b1 == null)
                {
                    manager.AddDefaultBraCommand();
                }
            }
            if (prefix == "c1")
            {
                var c1 = this.record.Find(r => r.mTexName.StartsWith("c1"));
                if (c1 == null)
                {
                    manager.AddDefaultBriefsCommand();
                }
            }
            return;
        }
        // The same model worn with another texture only gets its texture swapped and its record
        // renamed. If that texture loads as null, control falls through to spawning another copy.
        RecordData r2 = this.record.FindLast((RecordData r) => { return r.mModel.name == modelName; });
        if (r2 != null)
        {
            Texture2D tex = await this.GetTex(texName);
            if (tex != null)
            {
                this.ReplaceTexture(r2.mModel.gameObject, tex);
                r2.mTexName = texName;
                if (AvatarSys.instance.CheckUpdateVersion(texName))
                {
                    AvatarSys.instance.UpdateLocalVersion(texName);
                }
                return;
            }
        }
        GameObject obj = null;
        // Reuses the cached template or loads it. The template stays inactive, and a pooled copy
        // from the manager receives its mesh, materials and rebound bones.
        RecordObjData target = this.loadedObjs.Find(m => m.mModelName == modelName);
        if (target != null)
        {
            obj = target.mModel.gameObject;
        }
        else
        {
            obj = await this.LoadModel(modelName) as GameObject;
        }
        if (obj != null)
        {
            obj.SetActive(false);
            GameObject obj_c = this.manager.Spawn(modelName);
            this.ChangeMesh(obj, obj_c);
            Texture2D tex = await this.GetTex(texName);
            if (tex != null)
            {
                this.ReplaceTexture(obj_c, tex);
            }
            obj_c.SetActive(true);
            this.CacheModel(modelName, obj);
            // The current occupant of the layer, or of a combined layer, is removed only after the
            // new copy is active. Its shoe and hat changes are undone with true before the new
            // piece's are applied with false.
            r1 = this.FindSameLayer(prefix);
            if (r1 != null)
            {
                this.manager.AdjustShoes(modelName, true);
                this.manager.ChangeBoneWhenWearHat(modelName, true);
                this.record.Remove(r1);
                this.manager.Dspawn(r1.mModel.gameObject);
            }
            this.manager.AdjustShoes(modelName, false);
            this.manager.ChangeBoneWhenWearHat(modelName, false);
            RecordData data = new RecordData();
            data.mModel = obj_c.transform;
            data.mTexName = texName;
            this.record.Add(data);
            // Local version marks are updated for both the model and the texture only after the
            // piece is recorded as worn.
            if (AvatarSys.instance.CheckUpdateVersion(modelName))
            {
                AvatarSys.instance.UpdateLocalVersion(modelName);
            }
            if (AvatarSys.instance.CheckUpdateVersion(texName))
            {
                AvatarSys.instance.UpdateLocalVersion(texName);
            }
            return;
        }
        // Reached only when neither the cache nor LoadModel produced a GameObject.
        Debug.LogError("模型加载失败=" + modelName);
        throw new Exception("obj is Null");
    }

    /// <summary>
    /// Returns the newest worn piece whose name starts with prefix. If there is none and prefix is
    /// one of the manager's combined layers, the other combined layers are tried in list order, and
    /// the newest match of the first layer that has one is returned. For example, with combined
    /// layers [x1, x2], a call for x1 with only an x2 piece worn returns that x2 piece, so it gets
    /// replaced.
    /// </summary>
    private RecordData FindSameLayer(string prefix)
    {
        RecordData r = this.record.FindLast(d => d.mTexName.StartsWith(prefix));
        #region Findsamelayer
        //如果没有找到and有组合层
        if (r == null && manager.GetCombinLayerList().Contains(prefix))
        {
            combinList.Clear();
            //不包含自己的组合层
            for (int i = 0; i < manager.GetCombinLayerList().Count; i++)
            {
                if (manager.GetCombinLayerList()[i] != prefix)
                {
                    combinList.Add(manager.GetCombinLayerList()[i]);
                }
            }
            // Each miss drops the head of the list; r stays null if no combined layer is worn.
            while (combinList.Count > 0)
            {
                r = this.record.FindLast(d => d.mTexName.StartsWith(combinList[0]));
                if (r != null)
                {
                    break;
                }
                combinList.RemoveAt(0);
            }
        }
        #endregion
        return r;
    }

    /// <summary>
    /// Same flow as LoadSingle without the man check on "b1_aa_1-1", the bone refresh and the
    /// same-layer replacement, so several pieces of one layer can be worn together.
    /// </summary>
    public override async Task LoadMultiple(string texName, DecorationType type = DecorationType.Single)
    {
        string modelName = texName.Substring(0, texName.LastIndexOf("_"));
        string prefix = texName.Substring(0, texName.IndexOf("_"));
        RecordData r1 = this.record.FindLast((RecordData r) => { return r.mTexName == texName; });
        if (r1 != null)
        {
            //如果是默认的裤子，就保留
            if (defaultClothList.Contains(texName))
            {
                if (manager.IsMan())
                {
                    if ("b1_aa_1-1".Equals(texName))
                    {
                        this.record.Remove(r1);
                        this.manager.Dspawn(r1.mModel.gameObject);
                    }
                }
                return;
            }
            this.record.Remove(r1);
            this.manager.Dspawn(r1.mModel.gameObject);
            this.manager.AdjustShoes(modelName, true);
            this.manager.ChangeBoneWhenWearHat(modelName, true);
            if (prefix == "b1")
            {
                var b1 = this.record.Find(r => r.mTexName.StartsWith("b1"));
                if (b1 == null)
                {
                    manager.AddDefaultBraCommand();
                }
            }
            if (prefix == "c1")
            {
                var c1 = this.record.Find(r => r.mTexName.StartsWith("c1"));
                if (c1 == null)
                {
                    manager.AddDefaultBriefsCommand();
                }
            }
            return;
        }
        RecordData r2 = this.record.FindLast((RecordData r) => { return r.mModel.name == modelName; });
        if (r2 != null)
        {
            Texture2D tex = await this.GetTex(texName);
            if (tex != null)
            {
                this.ReplaceTexture(r2.mModel.gameObject, tex);
                r2.mTexName = texName;
                if (AvatarSys.instance.CheckUpdateVersion(texName))
                {
                    AvatarSys.instance.UpdateLocalVersion(texName);
                }
                return;
            }
        }
        GameObject obj = null;
        RecordObjData target = this.loadedObjs.Find(m => m.mModelName == modelName);
        if (target != null)
        {
            obj = target.mModel.gameObject;
        }
        else
        {
            obj = await this.LoadModel(modelName) as GameObject;
        }
        if (obj != null)
        {
            obj.SetActive(false);
            GameObject obj_c = this.manager.Spawn(modelName);
            this.ChangeMesh(obj, obj_c);
            Texture2D tex = await this.GetTex(texName);
            if (tex != null)
            {
                this.ReplaceTexture(obj_c, tex);
            }
            obj_c.SetActive(true);
            this.CacheModel(modelName, obj);
            this.manager.AdjustShoes(modelName, false);
            this.manager.ChangeBoneWhenWearHat(modelName, false);
            RecordData data = new RecordData();
            data.mModel = obj_c.transform;
            data.mTexName = texName;
            this.record.Add(data);
            if (AvatarSys.instance.CheckUpdateVersion(modelName))
            {
                AvatarSys.instance.UpdateLocalVersion(modelName);
            }
            if (AvatarSys.instance.CheckUpdateVersion(texName))
            {
                AvatarSys.instance.UpdateLocalVersion(texName);
            }
            return;
        }
        Debug.LogError("模型加载失败=" + modelName);
        throw new Exception("obj is Null");
    }

    /// <summary>
    /// Scans newest-first and returns the first worn texture name starting with name, or null.
    /// </summary>
    public string GetSameLayerModelName(string name)
    {
        string ret = null;
        for (int i = this.record.Count - 1; i >= 0; i--)
        {
            if (this.record[i].mTexName.StartsWith(name))
            {
                ret = this.record[i].mTexName;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Forgets every slot except a0_0, so the next SetTex on those slots applies instead of
    /// toggling. Textures already on the meshes are left as they are.
    /// </summary>
    public void ClearFaceRecord()
    {
        for (int i = this.recordTexs.Count - 1; i >= 0; i--)
        {
            if (this.recordTexs[i].mModelName != A0_0)
            {
                this.recordTexs.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Applies a skin or face texture to its slot. A second call with the same name or path resets
    /// the slot to its default instead.
    /// </summary>
    public virtual async Task SetTex(string texName, string path)
    {
        Texture2D texture = null;
        // Uploaded face images are recorded by their path rather than their name. Each slot keeps
        // one entry, keyed by prefix, e.g. "a0_5_3" gives "a0_5"; images with a path and UserFiles
        // textures share the a0_0 entry.
        string saveTexName = string.IsNullOrEmpty(path) ? texName : path;
        string prefix = A0_0;
        if (!texName.Contains(SPECIAL_STRING) && string.IsNullOrEmpty(path))
        {
            prefix = texName.Substring(0, texName.LastIndexOf('_'));
        }
        // Toggle branch: slots other than a0_0 and UserFiles go back to their "_0" texture and the
        // record is dropped. For a0_0 names and UserFiles, nothing changes and the record stays.
        RecordData r = this.recordTexs.Find(t => t.mTexName == saveTexName);
        if (r != null)
        {
            if (!texName.Contains(SPECIAL_STRING) && !texName.StartsWith(A0_0))
            {
                if (!string.IsNullOrEmpty(path))
                {
                    // With a path, the reset always targets the a0_0 default.
                    texture = Resources.Load("Textures/a0_0_0") as Texture2D;
                    this.ReplaceTexture(this.a0_0.gameObject, texture);
                }
                else
                {
                    string name = texName.Substring(0, texName.LastIndexOf('_'));
                    // E.g. "a0_5_3" reloads "Textures/a0_5_0" onto the a0_5 slot.
                    texture = Resources.Load("Textures/" + name + "_0") as Texture2D;
                    if (texName.StartsWith(A0_1))
                    {
                        this.ReplaceTexture(this.a0_1.gameObject, texture);
                    }
                    else if (texName.StartsWith(A0_5))
                    {
                        this.ReplaceTexture(this.a0_5.gameObject, texture);
                    }
                    else if (texName.StartsWith(A0_7))
                    {
                        this.ReplaceTexture(this.a0_7.gameObject, texture);
                        // The a0_7 slot hides the eye on reset, and the apply branch below shows
                        // it again.
                        this.manager.HideEye();
                    }
                    else
                    {
                        this.ReplaceFaceTexture(this.a0_0.gameObject, texture, texName);
                    }
                }
                this.recordTexs.Remove(r);
            }
            return;
        }
        // "H_3" goes onto body without a record, so repeating it reapplies the texture instead of
        // toggling.
        if ("H_3".Equals(texName))
        {
            texture = Resources.Load("Textures/H_3") as Texture2D;
            this.ReplaceTexture(this.body.gameObject, texture);
            return;
        }
        if (this.pifuList.Contains(texName))
        {
            texture = Resources.Load("Textures/" + texName) as Texture2D;
        }
        else
        {
            if (!string.IsNullOrEmpty(path))
            {
                texture = await this.GetFaceTex(path);
            }
            else
            {
                texture = await this.GetTex(texName);
            }
        }
        // Routes by prefix; any name other than body, hand, head, a0_1, a0_5 or a0_7 lands on the
        // a0_0 face through ReplaceFaceTexture.
        if (texName.StartsWith(BODY))
        {
            this.ReplaceTexture(this.body.gameObject, texture);
        }
        else if (texName.StartsWith(HAND))
        {
            this.ReplaceTexture(this.hand.gameObject, texture);
        }
        else if (texName.StartsWith(HEAD))
        {
            this.ReplaceTexture(this.head.gameObject, texture);
        }
        else if (texName.StartsWith(A0_1))
        {
            this.ReplaceTexture(this.a0_1.gameObject, texture);
        }
        else if (texName.StartsWith(A0_5))
        {
            this.ReplaceTexture(this.a0_5.gameObject, texture);
        }
        else if (texName.StartsWith(A0_7))
        {
            this.ReplaceTexture(this.a0_7.gameObject, texture);
            this.manager.ShowEye();
        }
        else
        {
            this.ReplaceFaceTexture(this.a0_0.gameObject, texture, texName);
        }
        await UnityEngine.Resources.UnloadUnusedAssets();
        // Keeps one record per slot prefix: an existing entry is overwritten, otherwise a new one
        // is added. For "body2_0" the prefix is "body2".
        RecordData r1 = this.recordTexs.Find(t => t.mModelName == prefix);
        if (r1 != null)
        {
            r1.mTexName = saveTexName;
        }
        else
        {
            this.recordTexs.Add(new RecordData() { mTexName = saveTexName, mModelName = prefix });
        }
        if (AvatarSys.instance.CheckUpdateVersion(texName))
        {
            AvatarSys.instance.UpdateLocalVersion(texName);
        }
    }

    /// <summary>
    /// Reads an image from a path or URL with WWW, keeps its texture after the request is disposed,
    /// then frees assets nothing references.
    /// </summary>
    private async Task<Texture2D> GetFaceTex(string path)
    {
        Texture2D texture = null;
        using (var wwwFile = new WWW(path))
        {
            await wwwFile;
            texture = wwwFile.texture;
        }
        await UnityEngine.Resources.UnloadUnusedAssets();
        return texture;
    }

    /// <summary>
    /// Serves the cache first; otherwise it loads through LoadModel by texture name and caches only
    /// a non-null result.
    /// </summary>
    private async Task<Texture2D> GetTex(string texName)
    {
        RecordTexData data = this.loadedTexs.Find(t => t.mTexName == texName);
        if (data != null)
        {
            return data.tex;
        }
        Texture2D texture2D = await LoadModel(texName) as Texture2D;
        if (texture2D != null)
        {
            this.CacheTexture(texName, texture2D);
        }
        return texture2D;
    }

    /// <summary>
    /// Makes target wear source's skinned mesh and materials, with bones taken from hips so the
    /// copy follows this avatar's skeleton.
    /// </summary>
    protected override void ChangeMesh(GameObject source, GameObject target)
    {
        this.renderQueueDic.Clear();
        SkinnedMeshRenderer skin = source.GetComponentInChildren<SkinnedMeshRenderer>();
        SkinnedMeshRenderer skin2 = target.GetComponentInChildren<SkinnedMeshRenderer>();
        //染色Shader在这里会被丢失掉，所以要重新设置回去
        if (skin.sharedMaterials != null)
        {
            Renderer current = source.GetComponentInChildren<Renderer>();
            for (int i = 0; i < current.sharedMaterials.Length; i++)
            {
                string before_shader_name = skin.sharedMaterials[i].shader.name;
                //记录一下尾发的renderQueue 丢失之后需要重新设置
                int renderQueue = skin.sharedMaterials[i].renderQueue;
                // Assigning a shader resets renderQueue, which is why the value is read first; a
                // stored value of 2000 is not written back.
                skin.sharedMaterials[i].shader = Shader.Find(before_shader_name);
                if (renderQueue != 2000)
                {
                    skin.sharedMaterials[i].renderQueue = renderQueue;
                }
            }
        }
        // Source bones are matched by name against hips; unmatched names are logged and left out
        // of the array.
        List<Transform> bones = new List<Transform>();
        for (int i = 0; i < skin.bones.Length; i++)
        {
            Transform t = this.hips.Find(h => { return h.name == skin.bones[i].name; });
            if (t != null)
            {
                bones.Add(t);
            }
            else
            {
                Debug.LogError("bone not found!=" + skin.bones[i].name);
            }
        }
        // Target gets the same sharedMesh and sharedMaterials as the template, so they share
        // materials until ReplaceTexture reads .material and Unity gives the renderer its own
        // copy.
        skin2.bones = bones.ToArray();
        skin2.sharedMesh = skin.sharedMesh;
        skin2.sharedMaterials = skin.sharedMaterials;

    }

    /// <summary>
    /// At the cap, evicts the first template that no worn texture name starts with, clears its
    /// reference and starts UnloadUnusedAssets without waiting. The new entry is then added even if
    /// nothing was evicted.
    /// </summary>
    private void CacheModel(string modelName, GameObject obj)
    {
        if (this.loadedObjs.Count >= this.objMaxNum)
        {
            for (int i = 0; i < this.loadedObjs.Count; i++)
            {
                RecordObjData objData = this.loadedObjs[i];
                RecordData d = this.record.Find(r => { return r.mTexName.StartsWith(objData.mModelName); });
                if (d == null)
                {
                    loadedObjs.RemoveAt(i);
                    objData.mModel = null;
                    UnityEngine.Resources.UnloadUnusedAssets();
                    break;
                }
            }
        }
        RecordObjData data = new RecordObjData() { mModel = obj, mModelName = modelName };
        this.loadedObjs.Add(data);

    }

    /// <summary>
    /// Caps the cache at texMaxNum. The first texture not worn on a model or the face is evicted
    /// and its asset unloaded. If all are worn, the list grows past the cap.
    /// </summary>
    private void CacheTexture(string texName, Texture2D tex)
    {
        if (this.loadedTexs.Count >= this.texMaxNum)
        {
            for (int i = 0; i < this.loadedTexs.Count; i++)
            {
                RecordTexData rtd = this.loadedTexs[i];
                RecordData d = this.record.Find(r => r.mTexName == rtd.mTexName) ?? this.recordTexs.Find(r => r.mTexName == rtd.mTexName);
                if (d == null)
                {
                    loadedTexs.RemoveAt(i);
                    UnityEngine.Resources.UnloadAsset(rtd.tex);
                    rtd = null;
                    break;
                }
            }
        }
        RecordTexData data = new RecordTexData() { mTexName = texName, tex = tex };
        this.loadedTexs.Add(data);
    }
    /// <summary>
    /// Applies the texture to the face material by slot: UserFiles and a0_0 names set the main
    /// texture, and other names set a shader property named after the slot, e.g. "a0_3_2" sets
    /// "a0_3". Does nothing if target has no SkinnedMeshRenderer.
    /// </summary>
    protected void ReplaceFaceTexture(GameObject target, Texture2D tex, string texName)
    {
        SkinnedMeshRenderer skin = target.GetComponentInChildren<SkinnedMeshRenderer>();
        string ret = A0_0;
        if (!texName.Contains(SPECIAL_STRING))
        {
            ret = texName.Substring(0, texName.LastIndexOf("_"));
        }
        if (skin != null)
        {
            if (ret == A0_0)
            {
                skin.material.SetTexture(this.MAIN_TEX, tex);
            }
            else
            {
                skin.material.SetTexture(ret, tex);
            }

        }
    }
    /// <summary>
    /// Sets the main texture on the first SkinnedMeshRenderer under target, on that renderer's own
    /// material instance, and does nothing if there is none.
    /// </summary>
    protected override void ReplaceTexture(GameObject target, Texture2D tex)
    {
        SkinnedMeshRenderer skin = target.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skin != null)
        {
            skin.material.SetTexture(this.MAIN_TEX, tex);
        }

    }
}
