/*
 * Sends decoration loads, placement commands and removals to one of several DecorationsBase
 * handlers, chosen by a code taken from the second underscore-separated part of the incoming name
 * or command. Start needs objects named "humanObject" and "prefabRicate" and AvatarSys.instance to
 * exist. It builds every handler under the shared prefabRicate parent and initializes each with
 * the avatar's hips. Per-frame updates, pose playback and bulk removal go to each distinct
 * handler. Awake publishes the static instance for other code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

public class DecorationsManager : MonoBehaviour
{
    public ExternalFunction ExecuteFunx;
    public static DecorationsManager instance;
    /// <summary>
    /// Keys are the codes that appear as the second underscore-separated part of incoming names;
    /// the map is filled only in Start, so lookups before then find nothing.
    /// </summary>
    private Dictionary<string, DecorationsBase> decorationDic = new Dictionary<string, DecorationsBase>();
    public Transform human;
    private Transform prefabRicate;

    private void Awake()
    {
        instance = this;
    }
	
    private void Start()
    {
        human = GameObject.Find("humanObject").transform;
        prefabRicate = GameObject.Find("prefabRicate").transform;
        DecorationsBase JieZhi = new JieZhi(prefabRicate);
        decorationDic["jz"] = JieZhi;
        DecorationsBase ShouZhuo = new ShouZhuo(prefabRicate);
        decorationDic["sz"] = ShouZhuo;
        DecorationsBase ShouBiao = new ShouBiao(prefabRicate);
        decorationDic["sb"] = ShouBiao;
        DecorationsBase BaoBao = new BaoBao(prefabRicate);
        // Both handbag keys share one BaoBao instance, so the loops over Values take each
        // decoration once.
        decorationDic["bbn"] = BaoBao;
        decorationDic["bbl"] = BaoBao;
        foreach (var item in decorationDic.Values.Distinct())
        {
            item.Init(AvatarSys.instance.hips);
        }
    }

    private void Update()
    {
        foreach (var item in decorationDic.Values.Distinct())
        {
            item.Update();
        }
    }

    public void PlayHandBagPose()
    {
        foreach (var item in decorationDic.Values.Distinct())
        {
            item.ShowPose();
        }
    }

    /// <summary>
    /// The handler comes from splits[1], so "x_jz_01" goes to the entry under "jz". Codes with no
    /// entry are ignored, and a name with no underscore makes splits[1] throw to the awaiting
    /// caller.
    /// </summary>
    public async Task LoadSingle(string texName, DecorationType type = DecorationType.Single)
    {
        var splits = texName.Split('_');
        if (decorationDic.ContainsKey(splits[1]))
        {
            await decorationDic[splits[1]].LoadSingle(texName, type);
        }
    }

    public async Task LoadMultiple(string texName, DecorationType type = DecorationType.Single)
    {
        var splits = texName.Split('_');
        if (decorationDic.ContainsKey(splits[1]))
        {
            await decorationDic[splits[1]].LoadMultiple(texName, type);
        }
    }

    /// <summary>
    /// Example: "layer3_a_sz_b" gives pl "layer3", point 3, coreCommand "a_sz_b" and key "sz",
    /// whose handler receives the whole coreCommand. Any parse or index exception is caught and
    /// logged together with the command.
    /// </summary>
    public void PositionModel(string command)
    {
        try
        {
            string pl = command.Substring(0, command.IndexOf("_"));
            string coreCommand = command.Substring(command.IndexOf("_") + 1);
            string[] coreCommandList = coreCommand.Split(new string[] { "_" }, StringSplitOptions.None);
            // Only the text after the first five characters is parsed, so the trailing number
            // alone sets the layer.
            int point = int.Parse(pl.Substring("layer".Length));
            if (decorationDic.ContainsKey(coreCommandList[1]))
            {
                decorationDic[coreCommandList[1]].PositionModel(coreCommand, point);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("参数错误" + command + " e=" + e.Message);
        }
    }

    /// <summary>
    /// Handlers are asked in turn, and none is asked once an earlier one returns true.
    /// </summary>
    public void RemoveSameLayerModel(string prefix)
    {
        foreach (var item in decorationDic.Values.Distinct())
        {
            if (item.RemoveSameLayerModel(prefix))
            {
                return;
            }
        }
    }

    public void RemoveSameLayerModel(string prefix, string resourceName)
    {
        foreach (var item in decorationDic)
        {
            // The decoration of that resourceName is skipped; the asset controller is
            // asked to remove only when no decoration removed anything.
            if (item.Value.resourceName != resourceName && item.Value.RemoveSameLayerModel(prefix))
            {
                return;
            }
        }
        AssetBundleController.assetController.RemoveSameLayerModel(prefix);
    }
    public void RemoveAll()
    {
        foreach (var item in decorationDic.Values.Distinct())
        {
            item.RemoveAll();
        }
    }
}
internal class TextStrs
{
    public string[] strs;//文本集
    public int clickNum;
}
public class CommandModel
{
    public string command;
    public string sourceName;
    public string method;
    public bool isOut;
}
public class CommandTex
{
    public string command;
    public string sourceName;
    public string path;
    public bool isOut;
}
