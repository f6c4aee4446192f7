/*
 * Cycles a GUITexture through frame textures as a coroutine-driven loading animation, reached
 * through the static Instant reference.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{
	public static Loading Instant;
	public GUITexture _guiTexture;
	public  Texture2D [] textures;
	// Use this for initialization
	void Start () 
	{
		Instant=this;
	}
	/// <summary>
	/// With true, this shows the texture and loops forever, changing frame every 0.3 seconds until
	/// the coroutine is stopped. With false, it only hides the texture.
	/// </summary>
	public IEnumerator LoadTexture(bool isActive)
	{
		if(isActive)
		{
			_guiTexture.gameObject.SetActive(true);
			while(true)
			{
				for(int i=0;i<textures.Length;i++)
				{
					_guiTexture.texture=textures[i];
					yield return new WaitForSeconds(0.3f);
				}
			}
		}
		else
		{
			_guiTexture.gameObject.SetActive(false);
		}
	}
}
