/*
 * Holds a texture's name and the path it loads from.
 */
using UnityEngine;


public class TextureData
{
    //贴图信息类，格式为{texName:，path:}
    public string texName;
    public string path;

}
