using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the sound effects and the newbie-guide voice from the music bundle. Silent while the
/// sound setting (Global_Data.isAcoustics) is off or the bundle is not loaded.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    private AudioSource effectSource;
    private AudioSource talkSource;

    void Awake()
    {
        instance = this;
    }

    public void playEffect(string clip, float delay = 0)
    {
        AudioClip audioClip = GetClip(clip);
        if (audioClip == null)
            return;
        InitSources();
        if (delay > 0)
            StartCoroutine(PlayLater(audioClip, delay));
        else
            effectSource.PlayOneShot(audioClip);
    }

    IEnumerator PlayLater(AudioClip audioClip, float delay)
    {
        yield return new WaitForSeconds(delay);
        effectSource.PlayOneShot(audioClip);
    }

    public void HelpTalk(string clip)
    {
        AudioClip audioClip = GetClip(clip);
        if (audioClip == null)
            return;
        InitSources();
        talkSource.clip = audioClip;
        talkSource.Play();
    }

    public void HelpStop()
    {
        if (talkSource != null)
            talkSource.Stop();
    }

    AudioClip GetClip(string clip)
    {
        if (!Global_Data.Instance.isAcoustics || string.IsNullOrEmpty(clip))
            return null;
        AssetBundle ab = ResourcesMgr.GetInstance().MusicAb;
        if (ab == null)
            return null;
        return ab.LoadAsset<AudioClip>(clip);
    }

    // Taken at first use, so the AudioSource the root was given is the effect source.
    void InitSources()
    {
        if (effectSource != null)
            return;
        effectSource = GetComponent<AudioSource>();
        if (effectSource == null)
            effectSource = gameObject.AddComponent<AudioSource>();
        talkSource = gameObject.AddComponent<AudioSource>();
    }
}
