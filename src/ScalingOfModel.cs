using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Sits on humanObject: changes the textures, materials and colours of its parts and moves,
/// turns and scales the body's bones.
/// </summary>
public class ScalingOfModel : MonoBehaviour {
    public static ScalingOfModel SM;

    /// <summary>
    /// Rest localEulerAngles of every body transform, by name.
    /// </summary>
    public static Dictionary<string, Vector3> initRotia = new Dictionary<string, Vector3> ();

    public ExternalFunction ExecuteFunx;

    /// <summary>
    /// What ChangeSH applied, by mode and then bone: the position, the turn from rest, the scale.
    /// </summary>
    private Dictionary<int, Dictionary<string, Vector3>> applied = new Dictionary<int, Dictionary<string, Vector3>> ();

    void Awake () {
        SM = this;
    }

    public static void DoSomething () {
        initRotia = new Dictionary<string, Vector3> ();
        foreach (Transform t in AvatarSys.instance.hips) {
            initRotia[t.name] = t.localEulerAngles;
        }
    }

    public static Transform GetTransformByName (string name) {
        return AvatarSys.instance.hips.Find (t => t.name == name);
    }

    /// <summary>
    /// Sets the main texture of the part. a0_N parts without an object of their own are texture
    /// properties of the a0_0 material. The callback gets the changed object.
    /// </summary>
    public void ChangeTextureByOneMaterial (Texture2D tex, string part, Action<GameObject> callback = null) {
        Transform child = transform.Find (part);
        if (child == null && part.StartsWith ("a0_")) {
            child = transform.Find ("a0_0");
            child.GetComponent<Renderer> ().material.SetTexture (part, tex);
        } else if (child == null) {
            Debug.LogError ("humanObject dont contain part:" + part);
            return;
        } else {
            // The shared material is the garment template's, so a garment worn again keeps it.
            child.GetComponent<Renderer> ().sharedMaterial.SetTexture ("_MainTex", tex);
        }
        if (callback != null) {
            callback (child.gameObject);
        }
    }

    public void AddMaterial (Texture2D tex, string part) {
        SetMaterialInSlot (tex, part, 1);
    }

    public void AddSecondMaterial (Texture2D tex, string part) {
        SetMaterialInSlot (tex, part, 2);
    }

    /// <summary>
    /// Puts a copy of the part's first material with this texture in the slot; slots missing
    /// before it get the first material.
    /// </summary>
    private void SetMaterialInSlot (Texture2D tex, string part, int slot) {
        Renderer renderer = transform.Find (part).GetComponent<Renderer> ();
        Material[] mats = renderer.materials;
        Material mat = Instantiate<Material> (mats[0]);
        mat.SetTexture ("_MainTex", tex);
        if (mats.Length <= slot) {
            int count = mats.Length;
            Array.Resize (ref mats, slot + 1);
            for (int i = count; i < slot; i++) {
                mats[i] = mats[0];
            }
        }
        mats[slot] = mat;
        renderer.materials = mats;
    }

    /// <summary>
    /// Applies [[bone,x,y,z],...]. mode 0 is localPosition, 1 localEulerAngles counted from the
    /// rest angles, 2 localScale; type 1 sets the value, any other type adds to the current one.
    /// </summary>
    public void ChangeSH (string json, int mode, int type) {
        if (!applied.ContainsKey (mode)) {
            applied[mode] = new Dictionary<string, Vector3> ();
        }
        foreach (JToken item in JArray.Parse (json)) {
            string name = (string)item[0];
            Vector3 v = new Vector3 ((float)item[1], (float)item[2], (float)item[3]);
            Transform bone = GetTransformByName (name);
            switch (mode) {
                case 0:
                    bone.localPosition = type == 1 ? v : bone.localPosition + v;
                    applied[mode][name] = bone.localPosition;
                    break;
                case 1:
                    bone.localEulerAngles = type == 1 ? initRotia[name] + v : bone.localEulerAngles + v;
                    applied[mode][name] = bone.localEulerAngles - initRotia[name];
                    break;
                case 2:
                    bone.localScale = type == 1 ? v : bone.localScale + v;
                    applied[mode][name] = bone.localScale;
                    break;
            }
        }
    }

    /// <summary>
    /// {"mode":[[bone,x,y,z],...],...} of what ChangeSH applied; SetPosData sets it again.
    /// </summary>
    public string GetPosData () {
        JObject data = new JObject ();
        foreach (KeyValuePair<int, Dictionary<string, Vector3>> mode in applied) {
            JArray bones = new JArray ();
            foreach (KeyValuePair<string, Vector3> bone in mode.Value) {
                bones.Add (new JArray (bone.Key, bone.Value.x, bone.Value.y, bone.Value.z));
            }
            data[mode.Key.ToString ()] = bones;
        }
        return data.ToString (Formatting.None);
    }

    public void SetPosData (string json) {
        foreach (KeyValuePair<string, JToken> mode in JObject.Parse (json)) {
            ChangeSH (mode.Value.ToString (Formatting.None), int.Parse (mode.Key), 1);
        }
    }

    /// <summary>
    /// "part,r,g,b,a" with r, g, b from 0 to 255 and a from 0 to 1.
    /// </summary>
    public void SetMaterialColorByName (string rgba) {
        string[] s = rgba.Split (',');
        Renderer renderer = transform.Find (s[0]).GetComponent<Renderer> ();
        renderer.material.color = new Color (float.Parse (s[1]) / 255f, float.Parse (s[2]) / 255f, float.Parse (s[3]) / 255f, float.Parse (s[4]));
    }
}
