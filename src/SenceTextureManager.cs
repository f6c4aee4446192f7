using UnityEngine;

/// <summary>
/// Sits on the scene's backdrop and shows the backdrop picture of the chosen scene.
/// </summary>
public class SenceTextureManager : MonoBehaviour
{
    public static SenceTextureManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// senceId is "anim-forest", e.g. "2-1" shows Resources "Sence/1".
    /// </summary>
    public void SetText(string senceId)
    {
        string forestId = senceId.Split('-')[1];
        Texture2D tex = Resources.Load<Texture2D>("Sence/" + forestId);
        GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
    }
}
