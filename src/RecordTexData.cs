/*
 * Plain holders pairing a texture, or a scene object, with a name.
 */
using UnityEngine;

public class RecordTexData
{
    public Texture2D tex;
    public string mTexName;
}

public class RecordObjData
{
    public GameObject mModel;
    public string mModelName;
}
