/*
 * Toggles playback on each click by swapping the button's sprite and calling Pause or Play on
 * AnimationController.ac.
 */
using UnityEngine;
using UnityEngine.UI;
public class PauseButton : MonoBehaviour
{
    private Button button;
    private Image image;
    private bool isPlaying = true;//用于检测是否需要暂停

    public void ButtonDown()
    {
        // Looks the button up by hierarchy path on every click, so it must exist as Canvas/Button.
        button = GameObject.Find("Canvas/Button").GetComponent<Button>();
        image = button.gameObject.GetComponent<Image>();
        Sprite sp = new Sprite();
        if (isPlaying)
        {
            sp = Resources.Load<Sprite>("Texture/forward");
            image.sprite = sp;
            isPlaying = false;
            AnimationController.ac.Pause();
        }
        else
        {
            sp = Resources.Load<Sprite>("Texture/pause");
            image.sprite = sp;
            isPlaying = true;
            AnimationController.ac.Play();
        }
            
    }
    
}
