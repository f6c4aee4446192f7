using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands TryOnBase the body, the pool and the shoe, hat and trousers adjustments it needs.
/// </summary>
public class TryOnManager : MonoBehaviour
{
    public static TryOnManager instance;
    private TryOnBase tryOn;
    private Transform humanObject;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Transform prefabRicate = GameObject.Find("prefabRicate").transform;
        humanObject = GameObject.Find("ContainerAll/human/humanObject").transform;
        tryOn = new TryOnBase(prefabRicate, humanObject, AvatarSys.instance.hips, this);
    }

    /// <summary>
    /// Takes off what TryOnBase wears, then what was worn through S_Model.
    /// </summary>
    public void RemoveAll()
    {
        tryOn.RemoveAll();
        AssetBundleController.assetController.ClearMatch();
    }

    public void ClearFaceRecord()
    {
        tryOn.ClearFaceRecord();
    }

    /// <summary>
    /// The newest worn name starting with prefix: TryOnBase's first, else the one worn through
    /// S_Model; null when neither wears one.
    /// </summary>
    public string GetPostfixByPantsName(string prefix)
    {
        string name = tryOn.GetSameLayerModelName(prefix);
        if (string.IsNullOrEmpty(name))
        {
            name = AvatarSys.instance.GetSameLayerModelName(prefix);
        }
        return name;
    }

    public GameObject Spawn(string name)
    {
        return AvatarSys.instance.CreateChild(name);
    }

    public void Dspawn(GameObject go)
    {
        AssetBundleController.assetController.Dspawn(go);
    }

    /// <summary>
    /// Only for shoes: "d5_01_30_5" gives the angle 30 and the lift 5.
    /// </summary>
    public void AdjustShoes(string name, bool recover)
    {
        if (name.StartsWith("d5"))
        {
            string[] s = name.Split('_');
            AvatarSys.instance.AdjustShoesRotation(s[2], s[3], recover, name);
        }
    }

    public bool IsMan()
    {
        return ExternalFunction.isMan;
    }

    /// <summary>
    /// Trousers refresh the special skirt and the feet, as LoadAssetSchemeTwo does.
    /// </summary>
    public void RefreshPostionAndChangeBone(string texName)
    {
        if (texName.Contains("c5"))
        {
            AnimationController.ac.ChangD6Bone(false, null);
            SpecialClothManager.instance.RefreshPostion(texName, "c8");
        }
    }

    /// <summary>
    /// A hat (layer a3) shrinks the bones H31100 and H32100 to 0.3; recovering sets them back to 1.
    /// </summary>
    public void ChangeBoneWhenWearHat(string name, bool recover)
    {
        if (name.StartsWith("a3"))
        {
            Vector3 scale = recover ? Vector3.one : Vector3.one * 0.3f;
            ScalingOfModel.GetTransformByName("H31100").localScale = scale;
            ScalingOfModel.GetTransformByName("H32100").localScale = scale;
        }
    }

    public void AddDefaultBraCommand()
    {
        ExternalFunction.instance.AddCommad("b1_aa_1-1");
    }

    public void AddDefaultBriefsCommand()
    {
        ExternalFunction.instance.AddCommad("c1_a_3-0");
    }

    public List<string> GetCombinLayerList()
    {
        return AvatarSys.instance.specialModel.CombinLayer;
    }

    public void HideEye()
    {
        humanObject.Find("a0_7").gameObject.SetActive(false);
    }

    public void ShowEye()
    {
        humanObject.Find("a0_7").gameObject.SetActive(true);
    }
}
