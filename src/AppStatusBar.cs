/*
 * Sets up the Android status bar: Awake turns statusBar on and, only on Android, switches dimming
 * off; Start then puts the bar in the VisibleOverContent state.
 */
using UnityEngine;

public class AppStatusBar : MonoBehaviour
   
{
    [Tooltip("状态栏是否显示状态及通知")]
    public bool statusBar;
    [Tooltip("状态栏样式")]
    public AndroidStatusBar.States states = AndroidStatusBar.States.TranslucentOverContent;

    void Awake()
    {
        statusBar = true;
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidStatusBar.dimmed = !statusBar;
        }
    }

    // Use this for initialization
    void Start()
    {
        AndroidStatusBar.statusBarState = AndroidStatusBar.States.VisibleOverContent;
    }
}
