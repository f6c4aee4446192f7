/*
 * Plays clips through audioSource1 as one-shots, stopping that source first if it reports playing;
 * instance exposes the last-awakened manager.
 */
using UnityEngine;
//音乐管理器，控制播放音频
public class MusicManager : MonoBehaviour
{
    //单例模式
    public static MusicManager instance;

    public AudioSource audioSource;
    public AudioSource audioSource1;

    private void Awake()
    {
        instance = this;
    }

    public void PlayMusic(AudioClip clip)
    {
        if (audioSource1.isPlaying)
        {
            audioSource1.Stop();
        }
        audioSource1.PlayOneShot(clip);
    }

}
